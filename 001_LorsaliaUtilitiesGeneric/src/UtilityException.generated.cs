/*
 * Holds one static descriptor per error message of the generic utilities, each created once from
 * its key when the class is first used. The type arguments of each descriptor show how many values
 * its message takes, from none for the NoArgs type up to three.
 */
namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// Exceptions that the utilities throw. Each key is the class and field name joined by a dot.
    /// </summary>
    [LogMessageDescriptors]
    public static class UtilityException
    {
        /// <summary>
        /// One object value; most descriptors here share this shape.
        /// </summary>
        public static LogMessageDescriptor<object> ActiveDirectoryBadPassword = new LogMessageDescriptor<object>("UtilityException.ActiveDirectoryBadPassword");
        public static LogMessageDescriptor<object> CannotGetIconFrom = new LogMessageDescriptor<object>("UtilityException.CannotGetIconFrom");
        public static LogMessageDescriptor<object> CannotParseFeatureOfTypeThis = new LogMessageDescriptor<object>("UtilityException.CannotParseFeatureOfTypeThis");
        public static LogMessageDescriptor<object, object> DNSBackTranslationTestFailedConvertingTo = new LogMessageDescriptor<object, object>("UtilityException.DNSBackTranslationTestFailedConvertingTo");
        /// <summary>
        /// The only descriptor here with three object values; the shorter
        /// DNSBackTranslationTestFailedConvertingTo takes two, so a caller has to pick the variant
        /// that matches the values it holds.
        /// </summary>
        public static LogMessageDescriptor<object, object, object> DNSBackTranslationTestFailedConvertingViaTo = new LogMessageDescriptor<object, object, object>("UtilityException.DNSBackTranslationTestFailedConvertingViaTo");
        public static LogMessageDescriptor<object> DoesNotExist = new LogMessageDescriptor<object>("UtilityException.DoesNotExist");
        /// <summary>
        /// A NoArgs descriptor, so the caller passes no values.
        /// </summary>
        public static LogMessageDescriptorNoArgs ExtensionMustBeEitherCsvXlsOrXlsx = new LogMessageDescriptorNoArgs("UtilityException.ExtensionMustBeEitherCsvXlsOrXlsx");
        public static LogMessageDescriptor<object> FailedToGetTheDNSHostNameOf = new LogMessageDescriptor<object>("UtilityException.FailedToGetTheDNSHostNameOf");
        public static LogMessageDescriptor<object, object> FailedToGetTheDNSHostNameOfFromTheIPAddress = new LogMessageDescriptor<object, object>("UtilityException.FailedToGetTheDNSHostNameOfFromTheIPAddress");
        public static LogMessageDescriptor<object> UnexpectedOptionValue = new LogMessageDescriptor<object>("UtilityException.UnexpectedOptionValue");
        public static LogMessageDescriptor<object> UnsupportedOptionType = new LogMessageDescriptor<object>("UtilityException.UnsupportedOptionType");
        /// <summary>
        /// Keys are plain strings, so renaming a field does not change its key; both must change
        /// together to keep the class-dot-field rule.
        /// </summary>
        public static LogMessageDescriptor<object, object> WhileGettingValueOfTheVariableIsNotDefined = new LogMessageDescriptor<object, object>("UtilityException.WhileGettingValueOfTheVariableIsNotDefined");
    }
}
