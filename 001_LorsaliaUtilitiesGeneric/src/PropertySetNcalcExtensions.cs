using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

using Lorsalia.Utilities.Generic;

using NCalc;

namespace Lorsalia.Utilities.Generic
{
    public static class PropertySetNcalcExtensions
    {
        /// <summary>
        /// Args drives only the static check; when it is null the function gets just a name check.
        /// Evaluator receives the function name, NCalc's call arguments and the parameter
        /// dictionary of the Evaluate call.
        /// </summary>
        internal class NCalcFunction
        {
            internal string Name { get; set; }
            internal ArgType[] Args { get; set; }
            internal Action<string, FunctionArgs, IDictionary<string, object>> Evaluator;
        }

        internal enum ArgType {
            ArgVarString,    //         [VAR       , string]
            ArgLitRegex,     //         [LIT       , regex]
            ArgLitString,    //         [LIT       , string]
            ArgVarStringList,//         [VAR       , List<string>]
            ArgListStringList,//        [LIST      , List<string>]
            ArgVarStringDict, //        [VAR       , Dictionary<string, string>]
            ArgAny
        };
        static NCalcFunction[] sm_OurFunctions = new NCalcFunction[] {
            // Function 'MemberOf'
            new NCalcFunction {
                Name = "MemberOf",
                //   Args order with 'LIT' being a string literal, 'VAR', a string variable or 'LIST', a comma-delimited list of strings as entered in parameters editors.
                //         ["VAR", "string", [LIT], [LIST]]
                Args = new[] { ArgType.ArgVarString, ArgType.ArgListStringList },
                //         bool MemberOf(string v1, string[] candidates) { foreach (var text in candidates) if (v1 == text) return true; return false; }
                Evaluator = (name, args, variables) =>
                {
                    // A non-string first argument becomes null and then matches only a candidate
                    // that also evaluates to null; the cast on each candidate throws if a
                    // candidate is not a string.
                    var v1 = args.Parameters[0].Evaluate() as string;
                    args.Result = false;
                    for (int i = 1; i < args.Parameters.Length; ++i)
                    {
                        if (((string)(args.Parameters[i].Evaluate())) == v1)
                        {
                            args.Result = true;
                            return;
                        }
                    }
                },
            }, 
            // Function 'RegexMatch' - returns whether a string matches a regex
            new NCalcFunction
            {
                Name = "RegexMatch",
                Args = new[] { ArgType.ArgVarString,ArgType.ArgLitRegex },
                Evaluator = (name, args, variables) =>
                {
                    var v1 = args.Parameters[0].Evaluate() as string;
                    var v2 = args.Parameters[1].Evaluate() as string;
                    Debugging.AlwaysAssert(UtilityError.RegexmatchExpectsTwoStrings, v1!=null && v2!=null);
                    // Matching ignores case, so RegexMatch(x,'^abc') is true for "ABCd".
                    args.Result = Regex.IsMatch(v1, v2, RegexOptions.IgnoreCase);
                },
            }, 
            // Function 'RegexMatchAny' - returns whether any element of a list matches a regex
            new NCalcFunction {
                Name = "RegexMatchAny",
                Args = new[] { ArgType.ArgVarStringList,ArgType.ArgLitRegex },
                Evaluator = (name, args, variables) =>
                {
                    var list = args.Parameters[0].Evaluate() as IEnumerable<string>;
                    var regexString = args.Parameters[1].Evaluate() as string;
                    Debugging.AlwaysAssert(UtilityError.RegexmatchExpectsAStringListAndString, list != null && regexString != null);

                    var regex = new Regex(regexString, RegexOptions.IgnoreCase);

                    // An empty list gives false here, while RegexMatchAll below gives true for the
                    // same empty list.
                    args.Result = list.Any(s => regex.IsMatch(s));
                },
            },
            // Function 'StartsWith'
            new NCalcFunction
            {
                Name = "StartsWith",
                //   Args order with 'LIT' being a string literal, 'VAR', a string variable or 'LIST', a comma-delimited list of strings as entered in parameters editors.
                //         ["VAR", "string", [LIT], [LIST]]
                Args = new[] { ArgType.ArgVarString, ArgType.ArgListStringList },
                Evaluator = (name, args, variables) =>
                {
                    var v1 = args.Parameters[0].Evaluate() as string;
                    args.Result = false;
                    for (int i = 1; i < args.Parameters.Length; ++i)
                    {
                        var candidate = (args.Parameters[i].Evaluate()).ToString();
                        // v1 must be non-null or this throws; an empty candidate string matches
                        // every value, since every string starts with "".
                        if (v1.StartsWith(candidate, StringComparison.InvariantCultureIgnoreCase))
                        {
                            args.Result = true;
                            return;
                        }
                    }
                },
            },
            // Function 'EqualsInsensitive' - case-insensitive equals
            new NCalcFunction {
                Name = "EqualsInsensitive",
                Args = new[] { ArgType.ArgAny, ArgType.ArgAny },
                Evaluator = (name, args, variables) =>
                {
                    var v1 = args.Parameters[0].Evaluate() as string;
                    var v2 = args.Parameters[1].Evaluate() as string;
                    args.Result = v1!=null && v2!=null && StringUtilities.EqualsInvariantIgnoreCase(v1,v2);
                },
            },
            // Function 'RegexMatchAll' - returns whether ALL elements of a list match a regex
            new NCalcFunction {
                Name = "RegexMatchAll",
                Args = new[] { ArgType.ArgVarStringList,ArgType.ArgLitRegex },
                Evaluator = (name, args, variables) =>
                {
                    var list = args.Parameters[0].Evaluate() as IEnumerable<string>;
                    var regexString = args.Parameters[1].Evaluate() as string;
                    Debugging.AlwaysAssert(UtilityError.RegexmatchExpectsAStringListAndString, list != null && regexString != null);

                    var regex = new Regex(regexString, RegexOptions.IgnoreCase);

                    args.Result = list.All(s => regex.IsMatch(s));
                },
            },
            // Function 'Contains' - returns whether a string list contains a string.
            new NCalcFunction {
                Name = "Contains",
                Args = new[] { ArgType.ArgVarStringList,ArgType.ArgLitString },
                Evaluator = (name, args, variables) =>
                {
                    var list = args.Parameters[0].Evaluate() as IEnumerable<string>;
                    var str = args.Parameters[1].Evaluate() as string;
                    Debugging.AlwaysAssert(UtilityError.RegexmatchExpectsAStringListAndString, list != null && str != null);

                    // This comparison is case-sensitive, unlike the regex and EqualsInsensitive
                    // functions.
                    args.Result = list.Contains(str);
                },
            },
            //    Function 'Lookup' - looks up a value from a dictionary.  Returns null if there is no such value
            new NCalcFunction {Name="Lookup",Args=new[]{ArgType.ArgVarStringDict,ArgType.ArgLitString},Evaluator=(name, args, variables)=>{
                    var dict = args.Parameters[0].Evaluate() as IDictionary<string, string>;
                    var key = args.Parameters[1].Evaluate() as string;
                    // A missing key yields null rather than throwing; a null dictionary or a null
                    // key still throws.
                    if (dict.ContainsKey(key))
                    {
                        args.Result = dict[key];
                    }
                    else
                    {
                        args.Result = null;
                    }
                    return;
                }            
            },
            new NCalcFunction {
                Name = "GetValue",
                Args = new[] {ArgType.ArgLitString},
                Evaluator = (name, args, variables) =>
                {
                    // Relies on the thread-local context set by Evaluate or CheckSyntax, so
                    // GetValue works only on a thread that is inside one of those calls.
                    var propertySet = CurrentEvaluationContext.Value.m_PropertySet;
                    DebuggingNoTranslate.AlwaysAssert(propertySet != null);
                    var key = args.Parameters[0].Evaluate() as string;
                    var res = propertySet.GetValue(key,CurrentEvaluationContext.Value.m_Variables, false);
                    args.Result = res;
                    return;
                }
            },
            // Function 'Format'
            new NCalcFunction {
                Name = "Format",
                //   Args order with 'LIT' being a string literal, 'VAR', a string variable or 'LIST', a comma-delimited list of strings as entered in parameters editors.
                //         Format, could be anything.
                //         ["VAR", "string", [LIT], [LIST]]
                //         string format(string format, object[] args) { return string.Format(format, args); }
                Evaluator = (name, args, variables) =>
                {
                    var input = (args.Parameters[0].Evaluate() as string);
                    var restArgs = args.Parameters.Skip(1).Select(p=>p.Evaluate()).ToArray();
                    args.Result = string.Format(input,restArgs);
                },
            }, 
            // Function 'CslSplit'
            new NCalcFunction {
                Name = "CslSplit",
                //   Args order with 'LIT' being a string literal, 'VAR', a string variable or 'LIST', a comma-delimited list of strings as entered in parameters editors.
                //         string[] CslSplit(string input) { return input.Split(','); }
                Evaluator = (name, args, variables) =>
                {
                    var input = (args.Parameters[0].Evaluate() as string);
                    var res = input.Split(',');
                    args.Result = res;
                    return;
                },
            },
            // Function 'NthMod' - Shift the set (regardless whether it's passed as a csl string or a list) based on first argument modulo number of elements in rest of args
            new NCalcFunction {
                Name = "NthMod",
                //         string[] NthMod(int i, params object[] list) { i = i % (list.Length-1); return list[i+1]; }
                Evaluator = (name, args, variables) =>
                {
                    // The first argument must evaluate to a boxed int; a double such as 2.0 makes
                    // .Value throw, so Int(...) may be needed around a computed index.
                    var input = (args.Parameters[0].Evaluate() as int?).Value;
                    var strs = args.Parameters[1].Evaluate() as string[];
                    if (strs != null)
                    {
                        // With a string array, the index wraps around the array: NthMod(5,
                        // CslSplit('a,b,c')) gives 5 % 3 = 2, which is "c".
                        input = input % (strs.Length);
                        args.Result = strs[input];
                    }
                    else
                    {
                        // Otherwise the remaining arguments form the set: NthMod(5,'a','b','c')
                        // gives 5 % 3 = 2, which is Parameters[3], "c". A negative index keeps its
                        // sign under %, and the lookup then goes out of range.
                        input = input % (args.Parameters.Length-1);
                        args.Result = args.Parameters[input + 1].Evaluate();
                    }
                    return;
                },
            },
            // Function 'Int' - returns int(value) where value is double.
            new NCalcFunction
            {
                Name = "Int",
                Evaluator = (name, args, variables) =>
                {
                    var input = (args.Parameters[0].Evaluate());
                    if (input is double)
                    {
                        // The cast truncates toward zero, so 2.7 becomes 2 and -2.7 becomes -2;
                        // values that are not double pass through unchanged.
                        input = (int)(double)input;
                    }
                    args.Result = input;
                },
            },
            // Function 'Replace' - returns (string)a.Replace(b,c) where a,b,c are all strings.
            new NCalcFunction
            {
                Name = "Replace",
                Evaluator = (name, args, variables) =>
                {
                    var v1 = args.Parameters[0].Evaluate() as string;
                    var v2 = args.Parameters[1].Evaluate() as string;
                    var v3 = args.Parameters[2].Evaluate() as string;
                    args.Result = v1?.Replace(v2, v3);
                },
            },
            // Function 'Random' - uses a random function -- seeded with current time -- to produce results.
            // Random(x) for some int x returns a random integer between 0 and x-1.  Otherwise 
            // Random() or Random([1,2,3]), single argument of type list returns a random element of the list.
            // Random(1,2,3) or Random('a','b','c'), with more than one argument, returns on of the arguments at random.
            new NCalcFunction
            {
                Name = "Random",
                Evaluator = (name, args, variables) =>
                {
                    int v;
                    var v1 = args.Parameters[0].Evaluate();
                    // A single int argument n yields 0..n-1; with several arguments, a leading int
                    // falls through to the last branch and picks one of the arguments instead.
                    if ((v1 is int) && (args.Parameters.Length == 1))
                    {
                        // System.Random is not thread-safe, so every draw from the shared instance
                        // is taken under this lock.
                        lock (s_Rand)
                        {
                            args.Result = s_Rand.Next((int)v1);
                        }
                    }
                    else if (v1 is IList)
                    {
                        var list = v1 as IList;
                        lock (s_Rand)
                        {
                            v = s_Rand.Next(list.Count);
                        }
                        args.Result = list[v];
                    }
                    else
                    {
                        lock (s_Rand)
                        {
                            // Picks an argument index from 0 to Length-1. The chosen argument is
                            // evaluated again, so a nested Random call inside that argument draws
                            // afresh.
                            v = s_Rand.Next(args.Parameters.Length);
                        }
                        args.Result = args.Parameters[v].Evaluate();
                    }
                    return;
                },
            },
            // AdRule LIT STRING, LIT STRING, LIT STRING: true if
            // the first AdRule string is "All" (any case),
            // the first AdRule string is "AllInDomain" and the second string equals the current DNS domain name (case insensitive compare),
            // the first AdRule string is "Group", the second string equals the current DNS domain name and the third string is one of the current group names,
            // the first AdRule string is "User", the second string equals the current DNS domain name and the third string equals the current UPN.
            new NCalcFunction {
                        Name = "AdRule",
                        Args = new[] { ArgType.ArgLitString, ArgType.ArgLitString, ArgType.ArgLitString },
                        Evaluator = (name, args, variables) => {
                            var whatToCheck = args.Parameters[0].Evaluate() as string;
                            var operand = args.Parameters[1].Evaluate() as string;
                            var userOrGroupFromRule = args.Parameters[2].Evaluate() as string;
                            // The parameter dictionary must contain DnsDomainName, UPN and
                            // GroupNames, with GroupNames a List<string>; a missing key throws
                            // KeyNotFoundException.
                            var dnsDomainName = variables["DnsDomainName"] as string;
                            var upn = variables["UPN"] as string;
                            var groupNames = (List<string>)variables["GroupNames"];

                            if (whatToCheck.EqualsInvariantIgnoreCase("All"))
                            {
                                args.Result = true;
                            }
                            else if (whatToCheck.EqualsInvariantIgnoreCase("AllInDomain"))
                            {
                                args.Result = operand.EqualsInvariantIgnoreCase(dnsDomainName);
                            }
                            else if (whatToCheck.EqualsInvariantIgnoreCase("Group"))
                            {
                                args.Result = (operand.EqualsInvariantIgnoreCase(dnsDomainName))
                                                && (groupNames.Any(gn=> gn.EqualsInvariantIgnoreCase(userOrGroupFromRule)));
                            }
                            else if (whatToCheck.EqualsInvariantIgnoreCase("User"))
                            {
                                args.Result = (operand.EqualsInvariantIgnoreCase(dnsDomainName)) && (userOrGroupFromRule.EqualsInvariantIgnoreCase(upn));
                            }
                            else
                            {
                                // An unrecognised rule kind is treated as no match rather than
                                // raising an error.
                                args.Result = false;
                            }
                        }, 
            },
        };
        private static Random s_Rand = new Random();

        public static List<string> CustomFunctionNames => sm_OurFunctions.Select(f => f.Name).OrderBy(f => f).ToList();

        internal class EvaluationContext
        {
            internal IPropertySet m_PropertySet;
            internal IDictionary<string, object> m_Variables;
        }

        internal static ThreadLocal<EvaluationContext> CurrentEvaluationContext = new ThreadLocal<EvaluationContext>();

        public static object Evaluate(this IPropertySet propertySet, string expr, IDictionary<string, object> parameters)
        {
            // A nested call on the same thread, for example through GetValue, must use the same
            // property set, so the context that GetValue reads stays consistent.
            Debugging.AlwaysAssert(UtilityError.CannotChangePropertySetInRecursiveCallToEvaluate, CurrentEvaluationContext.Value==null || CurrentEvaluationContext.Value.m_PropertySet==propertySet);
            // Only the outermost call owns the context, so only that call clears it; nested calls
            // leave it for their caller.
            bool setValueHere = CurrentEvaluationContext.Value==null;
            try
            {
                if (setValueHere)
                {
                    CurrentEvaluationContext.Value = new EvaluationContext() {m_PropertySet = propertySet, m_Variables = parameters };
                }
                var e = new NCalc.Expression(expr) { Parameters = parameters == null ? null : new Dictionary<string, object>(parameters) };
                e.EvaluateFunction += (name, args) =>
                {
                    var udfn = sm_OurFunctions.FirstOrDefault(f => f.Name == name);
                    if (udfn != null)
                    {
                        // Names not found in sm_OurFunctions leave args unchanged, so NCalc falls
                        // back to its own builtin functions.
                        udfn.Evaluator(name, args, parameters);
                    }
                    return;
                };

                return e.Evaluate();
            }
            finally
            {
                if (setValueHere)
                {
                    CurrentEvaluationContext.Value = null;
                }
            }
        }

        public static TranslatableMessage CheckSyntax(this IPropertySet propertySet, string expr, CheckSyntaxMode mode, IDictionary<string, object> parameters)
        {
            NCalc.Domain.LogicalExpression e;
            try
            {
                // Parse errors are returned as a message rather than thrown, so callers receive
                // null on success and a message on failure.
                e = NCalc.Expression.Compile(expr,true);
            }
            catch (Exception ex)
            {
                return TranslatableMessage.Create(ValidationErrors.SyntaxErrorInFormula, expr, ex.Message);
            }
            Debugging.AlwaysAssert(UtilityError.CannotChangePropertySetInRecursiveCallToCheckSyntax, CurrentEvaluationContext.Value==null || CurrentEvaluationContext.Value.m_PropertySet==propertySet);
            bool setValueHere = CurrentEvaluationContext.Value==null;
            try
            {
                if(setValueHere)
                {
                    // The context is set even for RegularCheck, so this method keeps the same
                    // nesting rule as Evaluate.
                    CurrentEvaluationContext.Value = new EvaluationContext() {m_PropertySet = propertySet, m_Variables = parameters };
                }
                // RegularCheck stops at parsing; every other mode also runs the name and
                // argument-type analysis.
                if (mode != CheckSyntaxMode.RegularCheck)
                {
                    var analyzer = new PropertySetFormulaStaticAnalyzer();
                    analyzer.UserDefinedFunctions = sm_OurFunctions;
                    analyzer.Parameters = parameters;
                    // Failed asserts from the analyzer arrive as TranslationException and are
                    // returned with their own translated text; any other exception is wrapped as a
                    // syntax error.
                    e.Accept(analyzer);
                }
                return null;
            }
            catch (TranslationException ex)
            {
                return ex.MessageTranslated;
            }
            catch (Exception ex)
            {
                return TranslatableMessage.Create(ValidationErrors.SyntaxErrorInFormula, expr, ex.Message);
            }
            finally
            {
                if (setValueHere)
                {
                    CurrentEvaluationContext.Value = null;
                }
            }
        }
    }



    [Serializable]
    [RequiresBackwardCompatibility]
    public class SelectionItem
    {
        public object Key { get; set; }
        public string LangId { get; set; }
        public int DisplayOrder { get; set; }

        public override string ToString()
        {
            return $"<SelectionItem Key '{Key}', LangId '{LangId}'>";
        }

    }
}
