/*
 * Loads a property-set definition from XML and tests the PropertySet built on it. It covers
 * qualified names, defaults, inheritance from a parent set, and variable and formula values. It
 * also covers the literal rules, XML and flattened-JSON round trips, validation messages, and
 * static analysis of formulas. Typed PropertySetKey fields name the properties, and Definition()
 * gives each test its own freshly parsed definition.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Lorsalia.Utilities.Generic;
using Newtonsoft.Json;
using Xunit;

namespace Tests.PropertySets
{
    // A small definition: a root section, a prefixed section "Net" and an unprefixed named section "Misc".
    public class PropertySetTests
    {
        /// <summary>
        /// These UI attributes are the same on every property definition, so they are written once
        /// and inserted into each one.
        /// </summary>
        private const string Flags = "readonlyInUI=\"false\" visibleInUI=\"true\" visibleInCommonUI=\"true\" multiline=\"false\" impact=\"None\"";
        /// <summary>
        /// Host can be computed from the ServerName variable. Port is limited to 1..65535. Allowed
        /// is a string list with default "a,b". Greeting's default is a formula over Net$Host, and
        /// it is read-only when Mode is 'Basic'.
        /// </summary>
        private static readonly string DefinitionXml =
            "<PropertySetDefinition version=\"3\" partial=\"false\" access=\"public\" class=\"TestSettings\">" +
            " <Section name=\"\" useSectionNamePrefix=\"false\" visibleInUI=\"true\">" +
            "  <Section name=\"Net\" useSectionNamePrefix=\"true\" visibleInUI=\"true\">" +
            $"   <PropertyDefinition name=\"Host\" type=\"string\" {Flags} computationMethods=\"Literal Inherit Variable Formula\" default=\"localhost\" validation=\"hostnameOrIpAddress\" blankAllowed=\"false\">" +
            "     <Variables><Variable name=\"ServerName\" /></Variables></PropertyDefinition>" +
            $"   <PropertyDefinition name=\"Port\" type=\"int\" {Flags} computationMethods=\"Literal Inherit Formula\" default=\"80\" minInclusive=\"1\" maxInclusive=\"65535\" />" +
            $"   <PropertyDefinition name=\"Allowed\" type=\"list(string)\" {Flags} computationMethods=\"Literal Inherit\" default=\"a,b\" />" +
            "  </Section>" +
            "  <Section name=\"Misc\" useSectionNamePrefix=\"false\" visibleInUI=\"true\">" +
            $"   <PropertyDefinition name=\"Enabled\" type=\"bool\" {Flags} computationMethods=\"Literal Inherit\" default=\"true\" />" +
            $"   <PropertyDefinition name=\"Greeting\" type=\"string\" {Flags} computationMethods=\"Literal Inherit Formula\" defaultComputation=\"Formula\"" +
            "     default=\"Format('Hi {0}', GetValue('Net$Host'))\" isReadOnly=\"Mode == 'Basic'\" />" +
            "  </Section>" +
            " </Section>" +
            "</PropertySetDefinition>";

        /// <summary>
        /// Properties in the prefixed Net section are named "Net$…". Those in the unprefixed Misc
        /// section use their bare names.
        /// </summary>
        private static readonly PropertySetKey<string> Host = PropertySetKey<string>.Create("Net$Host");
        private static readonly PropertySetKey<int> Port = PropertySetKey<int>.Create("Net$Port");
        private static readonly PropertySetKey<List<string>> Allowed = PropertySetKey<List<string>>.Create("Net$Allowed");
        private static readonly PropertySetKey<bool> Enabled = PropertySetKey<bool>.Create("Enabled");
        private static readonly PropertySetKey<string> Greeting = PropertySetKey<string>.Create("Greeting");

        /// <summary>
        /// The definition constructor reads from a path, so the XML is written to a temporary file
        /// that is deleted afterwards. Mode is given as "", so Greeting's isReadOnly expression is
        /// false by default.
        /// </summary>
        internal static PropertySetDefinition Definition()
        {
            string file = Path.Combine(Path.GetTempPath(), "ps-test-" + Guid.NewGuid() + ".xml");
            File.WriteAllText(file, DefinitionXml);
            try
            {
                return new PropertySetDefinition(file, new Dictionary<string, object> { { "Mode", "" } });
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Gets the descriptor name from any exception that carries a translatable message.
        /// </summary>
        private static string Descriptor(Exception e) => ((ISupportsTranslatableMessage)e).TranslatableMessage.LogMessageDescriptorName;

        [Fact]
        public void DefinitionGivesQualifiedNamesDefaultsAndTypedValuesThatInherit()
        {
            var def = Definition();
            // Qualified names keep the declaration order and apply the section prefix only for
            // Net.
            Assert.Equal(new[] { "Net$Host", "Net$Port", "Net$Allowed", "Enabled", "Greeting" }, def.PropertyDefinitions.Select(p => p.QualifiedName));
            Assert.True(def["Greeting"].EvaluateIsReadOnly(new Dictionary<string, object> { { "Mode", "Basic" } }));

            var parent = new PropertySet(def, "parent");
            var child = new PropertySet(def, "child", parent);
            Assert.Equal(80, child.GetValue(Port));
            Assert.Equal(new List<string> { "a", "b" }, child.GetValue(Allowed));
            // With no local values, the child falls back to the defaults. Greeting's formula gives
            // Format('Hi {0}', 'localhost').
            Assert.Equal("Hi localhost", child.GetValue(Greeting));

            parent.SetValue(Port, 8080);
            child.SetValue(Host, "child.example");
            // Port is not set on the child, so the lookup goes to the parent, and foundIn reports
            // the set that supplied 8080.
            Assert.Equal(8080, child.GetValue(Port, out IPropertySet foundIn));
            Assert.Same(parent, foundIn);
            Assert.Equal(PropertyComputation.Inherit, child.GetLocalPropertyValue(Port).ComputeBy);
            // Greeting's formula runs in the child, so it reads the child's own Host and not the
            // parent's.
            Assert.Equal("Hi child.example", child.GetValue(Greeting));
            Assert.Equal("localhost", parent.GetValue(Host));
        }

        [Fact]
        public void VariableAndFormulaValuesAreEvaluatedWithCustomFunctions()
        {
            var ps = new PropertySet(Definition(), "ps");
            var vars = new Dictionary<string, object> { { "ServerName", "srv1" }, { "Role", "edge" } };
            // Variable computation stores only the name. The value is looked up in the dictionary
            // passed to GetValue.
            ps.SetValueVariable(Host, "ServerName");
            Assert.Equal("srv1", ps.GetValue(Host, vars));

            // Trace: Role 'edge' is one of the listed values, so Replace('srv1', 'srv', 'gw')
            // gives 'gw1'.
            ps.SetValueFormula(Host, "if(MemberOf(Role, 'gateway', 'edge'), Replace(ServerName, 'srv', 'gw'), 'none')");
            Assert.Equal("gw1", ps.GetValue(Host, vars));
            // Trace: Pow(2, 3) is 8, and Int then times 1000 gives 8000. The assertion shows that
            // NthMod(4, 1, 2, 3) adds 2, for 8002.
            ps.SetValueFormula(Port, "Int(Pow(2, 3)) * 1000 + NthMod(4, 1, 2, 3)");
            Assert.Equal(8002, ps.GetValue(Port));
        }

        [Fact]
        public void UndefinedVariableIsATranslatedError()
        {
            var ps = new PropertySet(Definition(), "ps");
            ps.SetValueVariable(Host, "ServerName");
            // The dictionary is empty, so ServerName cannot be resolved, and the failure is
            // reported as a translated exception.
            var e = Assert.Throws<TranslationException>(() => ps.GetValue(Host, new Dictionary<string, object>()));
            Assert.Equal("UtilityException.WhileGettingValueOfTheVariableIsNotDefined", Descriptor(e));
        }

        [Fact]
        public void LiteralIsRefusedWhereTheKeyOrDefinitionDoesNotAllowIt()
        {
            var ps = new PropertySet(Definition(), "ps");
            // A key created with only Inherit allowed refuses a literal, even though the
            // definition allows Literal for Port.
            var inheritOnly = PropertySetKey<int>.Create("Net$Port", AllowablePropertyComputation.Inherit);
            Assert.Equal("UtilityError.DoesNotSupportLiteral", Descriptor(Assert.ThrowsAny<Exception>(() => ps.SetValue(inheritOnly, 1))));
            // Allowed's definition does not list Formula, so asking for it is an argument error.
            Assert.Throws<ArgumentException>(() => ps.SetValue("Net$Allowed", "x", PropertyComputation.Formula));
        }

        [Fact]
        public void XmlExportImportsBackInBothReaders()
        {
            var def = Definition();
            var ps = new PropertySet(def, "saved");
            ps.SetValue(Port, 8080);
            ps.SetValue(Enabled, false);
            ps.SetValue(Allowed, new List<string> { "x", "y" });
            ps.SetValueFormula(Host, "'h' + '1'");
            // The export carries literal and formula values. Both ways of reading it back must
            // give a set that DeepCompare finds equal.
            XDocument doc = ps.ToXml();

            var loaded = new PropertySet(def, doc);
            Assert.True(ps.DeepCompare(loaded));

            var imported = new PropertySet(def, "saved");
            imported.ImportXml(doc.Root);
            Assert.True(ps.DeepCompare(imported));
            // The imported formula is stored, not a value computed from it, and it still evaluates
            // to "h1".
            Assert.Equal("h1", imported.GetValue(Host));
            Assert.False(imported.GetValue(Enabled));
        }

        [Fact]
        public void AnEmptyListIsRenderedAndParsedBackEmpty()
        {
            // An empty list renders as "", and "" parses back to an empty list rather than a list
            // with one blank item.
            var type = PropertySetTypeInfo.PropertyTypeRegistration("list(int)", null);
            Assert.Equal("", type.Render(new List<int>()));
            Assert.Empty((List<int>)type.Parse(""));
            Assert.Equal(new List<int> { 1, 2 }, type.Parse(type.Render(new List<int> { 1, 2 })));
        }

        [Fact]
        public void FlattenedJsonViewCarriesValuesBackToASet()
        {
            var def = Definition();
            var parent = new PropertySet(def, "parent");
            parent.SetValue(Port, 8443);
            var ps = new PropertySet(def, "ps", parent);
            ps.SetValue(Allowed, new List<string> { "x" });
            ps.SetValue(Enabled, false);

            // The flattened view records where each value came from. Port is set only on the
            // parent, so it names "parent".
            var flat = new PropertySetFlattened(ps, "en-us");
            Assert.Equal("parent", flat.PropertyValues["Net$Port"].InheritedFrom);
            var json = JsonConvert.SerializeObject(flat);
            // The definition is needed to turn the JSON values back into their property types.
            var back = PropertySetFlattened.DeserializeJson(json, def);
            Assert.True(flat.DeepCompare(back));

            var target = new PropertySet(def, "target", parent);
            PropertySetExtensions.SetNewPropertyValues(target, back);
            Assert.Equal(new List<string> { "x" }, target.GetValue(Allowed));
            Assert.False(target.GetValue(Enabled));
            // Only values held locally are carried over. Port still comes from target's own
            // parent.
            Assert.Equal(8443, target.GetValue(Port));
        }

        [Fact]
        public void ValidationReportsBadValuesVariablesAndFormulas()
        {
            var ps = new PropertySet(Definition(), "ps");
            // Variables are supplied per property definition. Every property here gets ServerName.
            Func<PropertyDefinition, IDictionary<string, object>> vars = pd => new Dictionary<string, object> { { "ServerName", "srv1" } };
            // The defaults of a freshly created set pass validation with no messages.
            Assert.False(ps.Validate(ValidationFlags.Validate, vars).HasErrorsOrWarning);

            ps.SetValue(Port, 0);
            ps.SetValue(Host, "bad host!");
            var result = ps.Validate(ValidationFlags.Validate, vars);
            // Messages follow definition order. "bad host!" fails the hostname-or-IP check, and 0
            // is below Port's minInclusive of 1.
            Assert.Equal(new[] { "ValidationErrors.InvalidHostOrIP", "ValidationErrors.IntOutOfRange" },
                result.Messages.Select(m => m.TranslatableMessage.LogMessageDescriptorName));
            Assert.Equal("Net$Port", result.Messages[1].PropertySetKeyName);

            // Host allows no blank values, so " " fails. "1 +" is reported as a formula syntax
            // error during validation and not thrown.
            ps.SetValue(Host, " ");
            ps.SetValueFormula(Port, "1 +");
            Assert.Equal(new[] { "ValidationErrors.BlankNotAllowed", "ValidationErrors.SyntaxErrorInFormula" },
                ps.Validate(ValidationFlags.Validate, vars).Messages.Select(m => m.TranslatableMessage.LogMessageDescriptorName));
            ps.SetValue(Greeting, "hi");
            // NoSuchVariable is not in the supplied dictionary, so the first message is
            // UndefinedVariableName.
            ps.SetValueVariable(Host, "NoSuchVariable");
            Assert.Equal("ValidationErrors.UndefinedVariableName", ps.Validate(ValidationFlags.Validate, vars).Messages[0].TranslatableMessage.LogMessageDescriptorName);
        }

        /// <summary>
        /// Each case pairs a formula with the descriptor that semantic checking should report. Null
        /// means no problem is found.
        /// </summary>
        [Theory]
        [InlineData("MemberOf(Role, 'a', 'b') && RegexMatch(Role, '^e')", null)]
        [InlineData("1 +", "ValidationErrors.SyntaxErrorInFormula")]
        [InlineData("Nope(Role)", "UtilityError.UndefinedFunction")]
        [InlineData("Missing == 1", "UtilityError.UndefinedVariableEx")]
        [InlineData("MemberOf(Role)", "UtilityError.ExpectsAtLeastArgumentsButHas")]
        [InlineData("RegexMatch(Role, '[')", "UtilityError.ParameterIsNotAValidRegex")]
        [InlineData("Contains(Role, 'x')", "UtilityError.ExpectParameterToBeAStringList")]
        public void StaticAnalysisChecksFunctionsAndArgumentsBeforeRunning(string formula, string expected)
        {
            var ps = new PropertySet(Definition(), "ps");
            // Semantics mode checks function names, argument counts, regex patterns and argument
            // types against the given variables without running the formula. Contains fails
            // because Role is a single string and not a string list.
            var message = ps.CheckSyntax(formula, CheckSyntaxMode.Semantics, new Dictionary<string, object> { { "Role", "edge" } });
            Assert.Equal(expected, message?.LogMessageDescriptorName);
        }
    }
}
