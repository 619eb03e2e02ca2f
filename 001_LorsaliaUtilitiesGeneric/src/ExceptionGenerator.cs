/*
 * Injects synthetic exceptions for testing. Each generator holds an ExceptionAt point, a
 * caller-name regex, a probability, and an exception type with its constructor arguments.
 * MaybeThrow throws only when the point matches, the calling member's name matches, and a random
 * draw falls below the probability. AssertOk checks the stored settings, including building one
 * exception, and should run before use. GenerateException finds the constructor from the runtime
 * types of the arguments and caches it in a field excluded from serialization. ConditionalThrow is
 * a separate switch driven by the EC_EXCEPTION_TEST environment variable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace Lorsalia.Utilities.Generic
{
    [System.Serializable, RequiresBackwardCompatibility]
    public class ExceptionGenerator
    {
        public ExceptionAt At { get; private set; }
        /// <summary>
        /// Pass the full type name of the exception you want to be thrown: System.DivideByZeroException
        /// </summary>
        public string TypeName { get; private set; }
        public string Regexp { get; private set; }
        public object[] ConstructorArgs { get; private set; }
        public double Probability { get; private set; }

        /// <summary>
        /// Filled lazily by GenerateException and left out of serialization, so after
        /// deserialization it is null and the lookup runs again on first use.
        /// </summary>
        [NonSerialized]
        private ConstructorInfo m_Constructor = null;

        /// <summary>
        /// Shared by every instance; MaybeThrow locks it because Random is not thread-safe.
        /// </summary>
        static private Random s_Random = new Random();


        public ExceptionGenerator(ExceptionAt at, Type type, string regex, double probability, params object[] constructorArgs)
        {
            this.At = at;
            // Storing the assembly-qualified name lets Type.GetType find the type outside the
            // calling assembly, while the string overload stores whatever name it is given.
            this.TypeName = type.AssemblyQualifiedName;
            this.Regexp = regex;
            this.Probability = probability;
            this.ConstructorArgs = constructorArgs;
        }

        public ExceptionGenerator(ExceptionAt at, string type, string regex, double probability, params object[] constructorArgs)
        {
            this.At = at;
            this.TypeName = type;
            this.Regexp = regex;
            this.Probability = probability;
            this.ConstructorArgs = constructorArgs;
        }
        
        /// <summary>
        /// The things we don't test in the constructor because they are not serializable: TypeName, ConstructorArgs, Regex
        /// </summary>
        public void AssertOk()
        {
            Type t = Type.GetType(TypeName, false/*throwOnError*/);
            Debugging.AlwaysAssert(UtilityError.CannotFind, t != null, TypeName);
            // The constructor is chosen from each argument's runtime type, so a null argument
            // throws a NullReferenceException here rather than an assertion.
            ConstructorInfo ci = t.GetConstructor(ConstructorArgs.Select(x=>x.GetType()).ToArray());
            Debugging.AlwaysAssert(UtilityError.CannotFindConstructorForWithArgs, ci != null, TypeName, ConstructorArgs.Select(x => x.GetType().Name).CslString());
            // An instance is actually built, so that failing constructors and non-exception types
            // show up during validation rather than at throw time.
            object exc = ci.Invoke(ConstructorArgs);
            Debugging.AlwaysAssert(UtilityError.IsNotAnExceptionClass, exc is Exception, TypeName);
            Debugging.AlwaysAssert(UtilityError.ProbabilityMustBeInRange01Not, 0 <= Probability && Probability <= 1, Probability);
            Debugging.AlwaysAssert(UtilityError.RegexpMustBeNonNullAndNonBlank, !(string.IsNullOrWhiteSpace(Regexp)));
            // The Regex is built only to see whether the pattern compiles; an invalid pattern
            // raises ArgumentException, which is turned into an assertion.
            try { Regex x = new Regex(Regexp); }
            catch (ArgumentException) { Debugging.AlwaysAssert(UtilityError.InvalidRegularExpression, false, Regexp); }
        }

        public Exception GenerateException()
        {
            if (m_Constructor == null)
            {
                Type t = Type.GetType(TypeName, false/*throwException*/);
                m_Constructor = t.GetConstructor(ConstructorArgs.Select(x => x.GetType()).ToArray());
            }

            // If TypeName does not name an exception type, the cast throws InvalidCastException;
            // AssertOk catches that case ahead of time.
            Exception exc = (Exception)m_Constructor.Invoke(ConstructorArgs);
            return exc;
        }

        /// <param name="caller">Don't pass anything.  This is automatically filled in by the compiler to be the name of the calling method, eg AGssoLogin</param>
        public void MaybeThrow(ExceptionAt now, [CallerMemberName] string caller = null)
        {
            if (now == this.At)
            {
                // IsMatch is unanchored, so a pattern such as Login matches any member name that
                // contains it.
                if (Regex.IsMatch(caller, this.Regexp))
                {
                    lock (s_Random)
                    {
                        // With Probability 0.25, a draw of 0.1 throws and a draw of 0.3 does not;
                        // 0 never throws, and 1 always does because NextDouble stays below 1.
                        if (s_Random.NextDouble() < this.Probability)
                        {
                            throw this.GenerateException();
                        }
                    }
                }
            }
        }

        public static void MaybeThrow(List<ExceptionGenerator> exceptions, ExceptionAt at, [CallerMemberName] string caller = null)
        {
            if (exceptions != null)
            {
                // The first generator that fires ends the loop by throwing, so later generators in
                // the list are not tried.
                foreach (var exc in exceptions)
                {
                    exc.MaybeThrow(at, caller);
                }
            }
        }

        public static void ConditionalThrow(string pattern, [CallerFilePath] string file = null, [CallerLineNumber] int line = 0)
        {
            // The pattern is matched against the variable's value, and the compiler-supplied file
            // and line put the call site into the message.
            var x = EnvironmentVariableUtils.GetSystemEnvironmentVariable("EC_EXCEPTION_TEST", "", true);
            if (Regex.IsMatch(x, pattern))
            {
                throw new ApplicationException(String.Format("Synthetic exception for {0} {1} {2} ", pattern, file, line));
            }
        }
    }
}
