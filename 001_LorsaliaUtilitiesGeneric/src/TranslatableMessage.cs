/*
 * Builds language-neutral messages: a typed descriptor named "Class.Field" creates a
 * TranslatableMessage that holds its name and up to three boxed arguments. The message stays
 * serializable and comparable until it is rendered in a language. The exception types carry such a
 * message through binary serialization. The attributes mark descriptor tables, enums shown to
 * users, and types whose serialized form must stay compatible.
 */
using System;
using System.Runtime.Serialization;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// Names a translatable message; the name is "Class.Field" of the descriptor table that declares it.
    /// </summary>
    [Serializable]
    public abstract class LogMessageDescriptor
    {
        /// <summary>
        /// Only derived descriptors are constructed; each adds a Create whose parameter list fixes
        /// how many arguments the message takes and of which types.
        /// </summary>
        protected LogMessageDescriptor(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString() => Name;
    }

    [Serializable]
    public class LogMessageDescriptorNoArgs : LogMessageDescriptor
    {
        public LogMessageDescriptorNoArgs(string name) : base(name) { }

        public TranslatableMessage Create() => TranslatableMessage.Create(this);
    }

    [Serializable]
    public class LogMessageDescriptor<T> : LogMessageDescriptor
    {
        public LogMessageDescriptor(string name) : base(name) { }

        /// <summary>
        /// The generic parameters type-check the arguments at the call; the message itself stores
        /// them only as object in M1 to M3.
        /// </summary>
        public TranslatableMessage Create(T p1) => TranslatableMessage.Create(this, p1);
    }

    [Serializable]
    public class LogMessageDescriptor<T1, T2> : LogMessageDescriptor
    {
        public LogMessageDescriptor(string name) : base(name) { }

        public TranslatableMessage Create(T1 p1, T2 p2) => TranslatableMessage.Create(this, p1, p2);
    }

    [Serializable]
    public class LogMessageDescriptor<T1, T2, T3> : LogMessageDescriptor
    {
        public LogMessageDescriptor(string name) : base(name) { }

        public TranslatableMessage Create(T1 p1, T2 p2, T3 p3) => TranslatableMessage.Create(this, p1, p2, p3);
    }

    /// <summary>
    /// Marks a static class whose fields are message descriptors.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class LogMessageDescriptorsAttribute : Attribute { }

    /// <summary>
    /// Marks a type whose serialized form must stay readable by other versions.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface)]
    public sealed class RequiresBackwardCompatibilityAttribute : Attribute
    {
        /// <summary>
        /// With no arguments, the attribute marks the type as required and leaves IsCppAlso false.
        /// </summary>
        public RequiresBackwardCompatibilityAttribute(bool required = true, bool isCppAlso = false)
        {
            Required = required;
            IsCppAlso = isCppAlso;
        }

        public bool Required { get; }

        public bool IsCppAlso { get; }
    }

    /// <summary>
    /// Marks an enum whose member names are shown to users and so need translation.
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum)]
    public sealed class NeedsTranslationAttribute : Attribute { }

    /// <summary>
    /// A message descriptor name with up to three arguments, rendered later in a language by <see cref="TranslationDatabase"/>.
    /// </summary>
    [Serializable]
    public class TranslatableMessage
    {
        public string LogMessageDescriptorName { get; set; }

        /// <summary>
        /// The arguments in descriptor order; unused slots stay null.
        /// </summary>
        public object M1 { get; set; }

        public object M2 { get; set; }

        public object M3 { get; set; }

        public static TranslatableMessage Create(LogMessageDescriptorNoArgs descriptor)
        {
            return new TranslatableMessage { LogMessageDescriptorName = descriptor.Name };
        }

        public static TranslatableMessage Create<T>(LogMessageDescriptor<T> descriptor, T p1)
        {
            return new TranslatableMessage { LogMessageDescriptorName = descriptor.Name, M1 = p1 };
        }

        public static TranslatableMessage Create<T1, T2>(LogMessageDescriptor<T1, T2> descriptor, T1 p1, T2 p2)
        {
            return new TranslatableMessage { LogMessageDescriptorName = descriptor.Name, M1 = p1, M2 = p2 };
        }

        public static TranslatableMessage Create<T1, T2, T3>(LogMessageDescriptor<T1, T2, T3> descriptor, T1 p1, T2 p2, T3 p3)
        {
            return new TranslatableMessage { LogMessageDescriptorName = descriptor.Name, M1 = p1, M2 = p2, M3 = p3 };
        }

        public override bool Equals(object obj)
        {
            // The static object.Equals handles null and calls the arguments' own Equals, so boxed
            // values compare by value, e.g. two messages with M1 = 5 are equal.
            return obj is TranslatableMessage m && m.LogMessageDescriptorName == LogMessageDescriptorName
                && Equals(m.M1, M1) && Equals(m.M2, M2) && Equals(m.M3, M3);
        }

        public override int GetHashCode()
        {
            // Hashes only the name, which Equals also requires to match, so equal messages always
            // hash alike; a null name hashes as the empty string.
            return (LogMessageDescriptorName ?? "").GetHashCode();
        }

        public override string ToString()
        {
            // Null arguments print as nothing and TrimEnd drops the spaces they leave at the end,
            // e.g. name "A.B" with only M1 = 5 gives "A.B 5".
            return $"{LogMessageDescriptorName} {M1} {M2} {M3}".TrimEnd();
        }
    }

    public interface ISupportsTranslatableMessage
    {
        TranslatableMessage TranslatableMessage { get; }
    }

    /// <summary>
    /// An exception that carries a translatable message.
    /// </summary>
    [Serializable]
    public class TranslationException : ApplicationException, ISupportsTranslatableMessage
    {
        /// <summary>
        /// The message's ToString becomes the base Message, so untranslated logs still show the
        /// name and arguments; a null message leaves the base default text.
        /// </summary>
        public TranslationException(TranslatableMessage message, Exception innerException = null)
            : base(message?.ToString(), innerException)
        {
            MessageTranslated = message;
        }

        protected TranslationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Reads the entry that GetObjectData writes under the same key; the two must change
            // together for a serialized exception to round-trip.
            MessageTranslated = (TranslatableMessage)info.GetValue(nameof(MessageTranslated), typeof(TranslatableMessage));
        }

        public TranslatableMessage MessageTranslated { get; }

        /// <summary>
        /// Satisfies ISupportsTranslatableMessage, so callers can take the message from any
        /// exception that implements it.
        /// </summary>
        public TranslatableMessage TranslatableMessage => MessageTranslated;

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(nameof(MessageTranslated), MessageTranslated);
        }
    }

    /// <summary>
    /// A translatable failure whose stack trace is not shown to the user.
    /// </summary>
    [Serializable]
    public class ApplicationExceptionNoStack : TranslationException
    {
        public ApplicationExceptionNoStack(TranslatableMessage message, Exception innerException = null) : base(message, innerException) { }

        /// <summary>
        /// A serializable subclass needs this protected constructor to be deserialized; it adds no
        /// state, so it only forwards to the base.
        /// </summary>
        protected ApplicationExceptionNoStack(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// An error caused by the user's input, not by the program.
    /// </summary>
    [Serializable]
    public class NonCriticalUserError : ApplicationExceptionNoStack
    {
        public NonCriticalUserError(TranslatableMessage message, Exception innerException = null) : base(message, innerException) { }

        protected NonCriticalUserError(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// A plain-text failure whose stack trace is not shown to the user.
    /// </summary>
    [Serializable]
    public class ApplicationExceptionNoTranslateNoStack : ApplicationException
    {
        /// <summary>
        /// Takes plain text rather than a TranslatableMessage, so it derives from
        /// ApplicationException directly and offers no translatable message.
        /// </summary>
        public ApplicationExceptionNoTranslateNoStack(string message, Exception innerException = null) : base(message, innerException) { }

        protected ApplicationExceptionNoTranslateNoStack(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
