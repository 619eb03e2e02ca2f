/*
 * Finds every concrete SpacePropertySet subclass by reflection and checks two things. First, each
 * set's definition declares every key the set publishes, with a matching data type. Second, each
 * set survives a round trip through ToXml1 and ImportXml1 unchanged. After that, a RADIUS set with
 * explicit values and a system set holding a CcLogFilter are round-tripped, and their values are
 * read back.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Lorsalia.MegaConnect.Runtime.XapApi;
using Lorsalia.Utilities.Generic;
using Xunit;

namespace Tests.XapApi
{
    public class PropertySetTests
    {
        /// <summary>
        /// Scans the assembly once; both tests iterate the resulting array.
        /// </summary>
        private static readonly Type[] s_Sets = typeof(SpacePropertySet).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(SpacePropertySet)) && !t.IsAbstract).ToArray();

        [Fact]
        public void EverySetLoadsItsShippedDefinitionWithEveryKeyItDeclares()
        {
            // The count is pinned, so adding or removing a set fails here until the number is
            // updated.
            Assert.Equal(21, s_Sets.Length);
            foreach (var set in s_Sets)
            {
                // Each set must hold exactly one non-public static PropertySetDefinition field;
                // Single throws if there are none or several.
                var definition = (PropertySetDefinition)set.GetFields(BindingFlags.Static | BindingFlags.NonPublic)
                    .Single(f => f.FieldType == typeof(PropertySetDefinition)).GetValue(null);
                // CloudConnectBLServiceConfigurationProperties publishes no keys of its own here;
                // its keys are read from CloudConnectBLConfigurationProperties instead.
                var keyHolder = set == typeof(CloudConnectBLServiceConfigurationProperties) ? typeof(CloudConnectBLConfigurationProperties) : set;
                foreach (var key in keyHolder.GetFields(BindingFlags.Static | BindingFlags.Public).Where(f => typeof(PropertySetKey).IsAssignableFrom(f.FieldType)))
                {
                    // The indexer must find every published key, and the key field type's first
                    // generic argument must equal the definition's DataType. For example, a key
                    // field whose type has the generic argument int needs DataType int.
                    var def = definition[(PropertySetKey)key.GetValue(null)];
                    Assert.Equal(key.FieldType.GetGenericArguments()[0], def.DataType);
                }
            }
        }

        [Fact]
        public void ValuesSetOnASetAreExportedAndImportedBack()
        {
            // Every shipped set's own export, its defaults included, imports back into a new set of its type.
            foreach (var set in s_Sets)
            {
                // Every set is constructed through reflection with the same four arguments as the
                // explicit constructors below, so each type must accept them.
                SpacePropertySet New() => (SpacePropertySet)Activator.CreateInstance(set, SystemLevelPropertySetNames.SystemProperties, true, PropertySetContainerType.System, "sys");
                var export = New().ToXml1();
                var imported = New();
                imported.ImportXml1(export.Root);
                // The texts are compared rather than the values, so any default that is lost,
                // added or reformatted on import fails the test.
                Assert.Equal(export.ToString(), imported.ToXml1().ToString());
            }

            var radius = new RadiusConfigurationProperties(SystemLevelPropertySetNames.RadiusProperties, true, PropertySetContainerType.System, "sys");
            // Only port, host name and auth method are set; UseRadius stays unset, so its default
            // must come back after import.
            radius.SetValue(RadiusConfigurationProperties.RadiusPort, 1812);
            radius.SetValue(RadiusConfigurationProperties.RadiusHostname, "127.0.0.1");
            radius.SetValue(RadiusConfigurationProperties.RadiusAuthMethod, RadiusAuthenticationLayer.AuthMethod.PasscodeAndPassword);
            var xml = radius.ToXml1();

            var back = new RadiusConfigurationProperties(SystemLevelPropertySetNames.RadiusProperties, true, PropertySetContainerType.System, "sys");
            back.ImportXml1(xml.Root);
            Assert.Equal(1812, back.GetValue(RadiusConfigurationProperties.RadiusPort));
            Assert.Equal("127.0.0.1", back.GetValue(RadiusConfigurationProperties.RadiusHostname));
            Assert.Equal(RadiusAuthenticationLayer.AuthMethod.PasscodeAndPassword, back.GetValue(RadiusConfigurationProperties.RadiusAuthMethod));
            Assert.False(back.GetValue(RadiusConfigurationProperties.UseRadius));   // the type's default

            // A value of the runtime's own type (the logging filter) survives too.
            var system = new SystemConfigurationProperties(SystemLevelPropertySetNames.SystemProperties, true, PropertySetContainerType.System, "sys");
            // Error is the general threshold, with a Verbose entry for the end-user module. After
            // the round trip, Verbose is logged for that module while Warning for another module
            // is not, which shows that both the threshold and the per-module entry survived.
            var filter = new CcLogFilter(PriorityLevel.Error);
            filter.AddFilter(PriorityLevel.Verbose, LogModuleNames.EndUserLogModule);
            system.SetValue(SystemConfigurationProperties.LoggingConfiguration, filter);
            var systemBack = new SystemConfigurationProperties(SystemLevelPropertySetNames.SystemProperties, true, PropertySetContainerType.System, "sys");
            systemBack.ImportXml1(system.ToXml1().Root);
            var read = systemBack.GetValue(SystemConfigurationProperties.LoggingConfiguration);
            Assert.True(read.IsLogEventLogged(PriorityLevel.Verbose, LogModuleNames.EndUserLogModule));
            Assert.False(read.IsLogEventLogged(PriorityLevel.Warning, "other"));
        }
    }
}
