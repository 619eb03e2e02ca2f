/*
 * Two NCalc visitors walk a compiled expression tree and check it before it is evaluated.
 * ExpressionStaticAnalyzer.Analyze compiles a string and asserts that each identifier is one of
 * the given variable names and each called function is in a fixed builtin list.
 * PropertySetFormulaStaticAnalyzer must first be given Parameters and a function table. It then
 * checks identifiers against the parameter keys and function names against the builtins or the
 * table. For table entries that declare Args, it also checks the argument count and what kind of
 * value each argument is. Both recurse through unary, binary and ternary nodes and through
 * function arguments, and literal values need no check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Lorsalia.Utilities.Generic;

using NCalc;
using NCalc.Domain;

namespace Lorsalia.Utilities.Generic
{
    // This takes an ncalc expression and checks that every identifier is one of the literal arguments in allowableVariables
    // and that every function called is one of the ncalc builtin functions.
    internal class ExpressionStaticAnalyzer : LogicalExpressionVisitor
    {
        /// <summary>
        /// Names an identifier may use; Contains compares them by exact, case-sensitive string
        /// equality.
        /// </summary>
        string[] m_AllowableVariables;

        /// <summary>
        /// Names accepted for calls; matching is case-sensitive, so "if" and "in" must stay
        /// lowercase and "abs" would fail.
        /// </summary>
        private static string[] sm_builtin = new string[] { "Abs", "Acos", "Asin", "Atan", "Ceiling", "Cos", "Exp", "Floor", "IEEERemainder", "Log", "Log10", "Pow", "Round", "Sign", "Sin", "Sqrt", "Tan", "Truncate", "Max", "Min", "if", "in" };

        public static void Analyze(string expression, string[] allowableVariables)
        {
            // Parses the text into a tree, so a syntax error comes from NCalc here before any
            // visiting starts.
            LogicalExpression expr = Expression.Compile(expression, true);
            ExpressionStaticAnalyzer analyzer = new ExpressionStaticAnalyzer(allowableVariables);
            // Every check runs during this one call, as Accept dispatches into the Visit overloads
            // below.
            expr.Accept(analyzer);
        }

        internal ExpressionStaticAnalyzer(string[] allowableVariables) : base()
        {
            m_AllowableVariables = allowableVariables;
        }

        public override void Visit(Identifier identifier)
        {
            Debugging.AlwaysAssert(UtilityError.IsNotADefinedVariable, m_AllowableVariables.Contains(identifier.Name), identifier.Name);
        }

        public override void Visit(Function function)
        {
            string name = function.Identifier.Name;
            // Builtin calls get only a name check; their argument counts are left to NCalc.
            if (!(sm_builtin.Contains(name)))
            {
                Debugging.AlwaysAssert(UtilityError.UndefinedFunction, false, name);
            }
            // Arguments are visited after the name check, so identifiers nested in calls such as
            // Max(a, b) are still checked.
            for (int i = 0; i < function.Expressions.Length; ++i)
            {
                function.Expressions[i].Accept(this);
            }
        }

        public override void Visit(ValueExpression expression)
        {
        }

        public override void Visit(UnaryExpression expression)
        {
            expression.Expression.Accept(this);
        }

        public override void Visit(BinaryExpression expression)
        {
            expression.LeftExpression.Accept(this);
            expression.RightExpression.Accept(this);
        }

        public override void Visit(TernaryExpression expression)
        {
            expression.LeftExpression.Accept(this);
            expression.MiddleExpression.Accept(this);
            expression.RightExpression.Accept(this);
        }

        /// <summary>
        /// Reached only for a node kind that has no overload of its own, and such a node is
        /// rejected.
        /// </summary>
        public override void Visit(LogicalExpression expression)
        {
            throw new NotSupportedException();
        }
    }

    // This is the ncalc analyzer for PropertySetNcalcExtensions, which runs at "warning time" (or test time)
    // as it can't check a bunch of things known at "evaluate time".
    internal class PropertySetFormulaStaticAnalyzer : LogicalExpressionVisitor
    {
        /// <summary>
        /// Keys are the identifiers a formula may reference; values are inspected to classify
        /// variable arguments. Callers may replace the default empty dictionary.
        /// </summary>
        internal IDictionary<string, object> Parameters { get; set; }
        /// <summary>
        /// Must be assigned before visiting, because Visit(Function) searches it by exact name for
        /// every call.
        /// </summary>
        internal PropertySetNcalcExtensions.NCalcFunction[] UserDefinedFunctions { get; set; }

        internal PropertySetFormulaStaticAnalyzer() : base()
        {
            Parameters = new Dictionary<string, object>();
        }

        public override void Visit(Identifier identifier)
        {
            if (!Parameters.ContainsKey(identifier.Name))
            {
                // The keys are sorted so that the message lists the defined names alphabetically.
                Debugging.AlwaysAssert(UtilityError.UndefinedVariableEx, false, identifier.Name, Parameters.Keys.OrderBy(x => x).CslString());
            }
        }

        private static bool IsValidRegex(string pattern)
        {
            // A null or empty pattern counts as an invalid regex.
            if (string.IsNullOrEmpty(pattern))
            {
                return false;
            }

            try
            {
                // Only building the pattern matters: Regex throws ArgumentException for a
                // malformed pattern, so "a(" fails while "^a.*" passes.
                Regex.Match("", pattern);
            }
            catch (ArgumentException)
            {
                return false;
            }

            return true;
        }

        public override void Visit(Function function)
        {
            string funcName = function.Identifier.Name;
            var udfn = UserDefinedFunctions.FirstOrDefault(fn => fn.Name == funcName);
            if (!sm_builtin.Contains(funcName) && udfn == null)
            {
                Debugging.AlwaysAssert(UtilityError.UndefinedFunction, false, funcName);
            }
            // Arguments are visited before the type checks, so an identifier argument missing from
            // Parameters fails the undefined-variable assertion before the dictionary lookup
            // below.
            for (int i = 0; i < function.Expressions.Length; ++i)
            {
                function.Expressions[i].Accept(this);
            }
            // Functions registered without Args get only the name check and the nested checks.
            if (udfn != null && udfn.Args != null)
            {
                // A trailing ArgListStringList marks a variadic tail: with Args {ArgVarString,
                // ArgListStringList}, MemberOf(x, 'a', 'b') passes because 3 >= 2, while every
                // other shape needs an exact count.
                if (udfn.Args[udfn.Args.Length-1] == PropertySetNcalcExtensions.ArgType.ArgListStringList)
                {
                    Debugging.AlwaysAssert(UtilityError.ExpectsAtLeastArgumentsButHas, udfn.Args.Length <= function.Expressions.Length, funcName, udfn.Args.Length, function.Expressions.Length);
                }
                else
                {
                    Debugging.AlwaysAssert(UtilityError.ExpectsAtLeastArgumentsButHas, udfn.Args.Length == function.Expressions.Length, funcName, udfn.Args.Length, function.Expressions.Length);
                }
                for (int i = 0; i < function.Expressions.Length; ++i)
                {
                    LogicalExpression exp = function.Expressions[i];
                    // Arguments past the declared list default to a string literal, so with the
                    // two-entry Args above, index 2 gets ArgLitString.
                    PropertySetNcalcExtensions.ArgType argType = PropertySetNcalcExtensions.ArgType.ArgLitString;
                    if (i < udfn.Args.Length)
                    {
                        argType = udfn.Args[i];
                    }
                    // Each element of the variadic tail is itself checked as a string literal.
                    if (argType == PropertySetNcalcExtensions.ArgType.ArgListStringList)
                    {
                        argType = PropertySetNcalcExtensions.ArgType.ArgLitString;
                    }
                    object expVal = null;
                    object expStr = null;
                    // Only a bare identifier yields expVal and only a literal yields expStr; any
                    // other expression leaves both null, so every kind except ArgAny then fails
                    // its assertion.
                    if (exp is Identifier)
                    {
                        expVal = Parameters[(exp as Identifier).Name];
                    }
                    else if (exp is ValueExpression)
                    {
                        expStr = (exp as ValueExpression).Value;
                    }
                    switch (argType)
                    {
                        case PropertySetNcalcExtensions.ArgType.ArgAny:
                            break;
                        case PropertySetNcalcExtensions.ArgType.ArgVarString:
                            // Checks the runtime type of the parameter's value, so a variable
                            // holding a number fails.
                            Debugging.AlwaysAssert(UtilityError.ExpectsParameterToBeAStringVariable, expVal != null && expVal is string, funcName, i);
                            break;
                        case PropertySetNcalcExtensions.ArgType.ArgLitRegex:
                            // A regex has to be a literal so that its pattern can be validated
                            // before evaluation.
                            Debugging.AlwaysAssert(UtilityError.ExpectsParameterToBeAStringLiteral, expStr != null && expStr is string, funcName, i);
                            Debugging.AlwaysAssert(UtilityError.ParameterIsNotAValidRegex, IsValidRegex(expStr as string), funcName, i);
                            break;
                        case PropertySetNcalcExtensions.ArgType.ArgLitString:
                            Debugging.AlwaysAssert(UtilityError.ExpectParameterToBeAStringLiteral, expStr != null && expStr is string, funcName, i);
                            break;
                        case PropertySetNcalcExtensions.ArgType.ArgVarStringList:
                            // Any IEnumerable<string> value qualifies, for example List<string> or
                            // string[].
                            Debugging.AlwaysAssert(UtilityError.ExpectParameterToBeAStringList, expVal != null && expVal is IEnumerable<string>, funcName, i);
                            break;
                        case PropertySetNcalcExtensions.ArgType.ArgVarStringDict:
                            Debugging.AlwaysAssert(UtilityError.ExpectParameterToBeADictionary, expVal != null && expVal is IDictionary<string, string>, funcName, i);
                            break;
                        default:
                            // An ArgType without a case here fails, so a new enum member needs its
                            // own case.
                            Debugging.AlwaysAssert(UtilityError.UnknownArgtype, false, argType);
                            break;
                    }
                }
            }
        }

        public override void Visit(ValueExpression expression)
        {
        }

        public override void Visit(UnaryExpression expression)
        {
            expression.Expression.Accept(this);
        }

        public override void Visit(BinaryExpression expression)
        {
            expression.LeftExpression.Accept(this);
            expression.RightExpression.Accept(this);
        }

        public override void Visit(TernaryExpression expression)
        {
            expression.LeftExpression.Accept(this);
            expression.MiddleExpression.Accept(this);
            expression.RightExpression.Accept(this);
        }

        public override void Visit(LogicalExpression expression)
        {
            // Rejects any node kind that has no overload of its own.
            throw new NotSupportedException();
        }

        /// <summary>
        /// This list is separate from the one in ExpressionStaticAnalyzer, so the two must be
        /// changed together to stay consistent.
        /// </summary>
        private static string[] sm_builtin = new string[] { "Abs", "Acos", "Asin", "Atan", "Ceiling", "Cos", "Exp", "Floor", "IEEERemainder", "Log", "Log10", "Pow", "Round", "Sign", "Sin", "Sqrt", "Tan", "Truncate", "Max", "Min", "if", "in" };
    }
}
