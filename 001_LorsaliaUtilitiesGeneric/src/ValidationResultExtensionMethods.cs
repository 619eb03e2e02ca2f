/*
 * Extension methods that add problem messages to a ValidationResult and drop non-error messages
 * when the flags contain ErrorsOnly. Every Add overload builds a ProblemMessage and funnels it
 * into the Add taking one, which is the only place the filter runs. The Validate overloads record
 * a message only when the predicate is false, and they return the predicate so that callers can
 * branch on it.
 */
namespace Lorsalia.Utilities.Generic
{
    public static class ValidationResultExtensionMethods
    {
        public static bool IncludeWarnings(this ValidationFlags flags)
        {
            // Only the ErrorsOnly flag turns warnings off; any other flag combination includes
            // them.
            return !flags.HasFlag(ValidationFlags.ErrorsOnly);
        }

        public static void Add(this ValidationResult validationResult, ValidationFlags flags, ProblemMessage msg)
        {
            // Errors are always kept, and other types only when warnings are included. Example:
            // with ErrorsOnly set, a Warning is silently dropped.
            if (msg.ProblemMessageErrorType == ProblemMessageErrorType.Error || flags.IncludeWarnings())
            {
                validationResult.Messages.Add(msg);
            }
        }

        /// <summary>
        /// A null key gives a message with a null property name instead of failing.
        /// </summary>
        public static void Add(this ValidationResult validationResult, ValidationFlags flags, ProblemMessageErrorType problemMessageErrorType, PropertySetKey propertySetKey, TranslatableMessage translatableMessage, SourceInfo info)
        {
            string name = null;
            if (propertySetKey != null)
            {
                name = propertySetKey.Name;
            }

            validationResult.Add(flags, new ProblemMessage(translatableMessage, problemMessageErrorType, name, info));
        }


        public static void Add(this ValidationResult validationResult, ValidationFlags flags, ProblemMessageErrorType problemMessageErrorType, string propertySetKeyName, TranslatableMessage translatableMessage, SourceInfo sourceInfo)
        {
            validationResult.Add(flags, new ProblemMessage(translatableMessage, problemMessageErrorType, propertySetKeyName, sourceInfo));
        }

        public static void Add(this ValidationResult validationResult, ValidationFlags flags, ProblemMessageErrorType problemMessageErrorType, TranslatableMessage translatableMessage, SourceInfo sourceInfo)
        {
            validationResult.Add(flags, new ProblemMessage(translatableMessage, problemMessageErrorType, null, sourceInfo));
        }

        /// <summary>
        /// The TranslatableMessage is created only on failure, and the predicate is returned
        /// unchanged either way.
        /// </summary>
        public static bool Validate(this ValidationResult validationResult, ValidationFlags flags, ProblemMessageErrorType problemMessageErrorType, bool predicate, PropertySetKey propertySetKey, LogMessageDescriptorNoArgs descriptor, SourceInfo sourceInfo)
        {
            if (!predicate)
            {
                validationResult.Add(flags, problemMessageErrorType, propertySetKey, TranslatableMessage.Create(descriptor), sourceInfo);
            }

            return predicate;
        }

        /// <summary>
        /// Same as the no-argument form, but the descriptor's parameters are captured into the
        /// message; the two- and three-parameter overloads below follow the same pattern.
        /// </summary>
        public static bool Validate<T>(this ValidationResult validationResult, ValidationFlags flags, ProblemMessageErrorType problemMessageErrorType, bool predicate, PropertySetKey propertySetKey, LogMessageDescriptor<T> descriptor, T param1, SourceInfo sourceInfo)
        {
            if (!predicate)
            {
                validationResult.Add(flags, problemMessageErrorType, propertySetKey, TranslatableMessage.Create(descriptor, param1), sourceInfo);
            }

            return predicate;
        }

        public static bool Validate<T1, T2>(this ValidationResult validationResult, ValidationFlags flags, ProblemMessageErrorType problemMessageErrorType, bool predicate, PropertySetKey propertySetKey, LogMessageDescriptor<T1, T2> descriptor, T1 param1, T2 param2, SourceInfo sourceInfo)
        {
            if (!predicate)
            {
                validationResult.Add(flags, problemMessageErrorType, propertySetKey, TranslatableMessage.Create(descriptor, param1, param2), sourceInfo);
            }

            return predicate;
        }

        public static bool Validate<T1, T2, T3>(this ValidationResult validationResult, ValidationFlags flags, ProblemMessageErrorType problemMessageErrorType, bool predicate, PropertySetKey propertySetKey, LogMessageDescriptor<T1, T2, T3> descriptor, T1 param1, T2 param2, T3 param3, SourceInfo sourceInfo)
        {
            if (!predicate)
            {
                validationResult.Add(flags, problemMessageErrorType, propertySetKey, TranslatableMessage.Create(descriptor, param1, param2, param3), sourceInfo);
            }

            return predicate;
        }

    }
}
