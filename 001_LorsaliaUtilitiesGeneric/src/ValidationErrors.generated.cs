/*
 * Holds one static descriptor per validation problem, each built once from its key when the class
 * is first used. The descriptor type shows how many values each message takes, from none (NoArgs)
 * up to three, and whether those values are object or string.
 */
namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// Problems that property validation reports. Each key is the class and field name joined by a dot.
    /// </summary>
    [LogMessageDescriptors]
    public static class ValidationErrors
    {
        /// <summary>
        /// No values, unlike ConditionalBlankNotAllowed below, which takes one.
        /// </summary>
        public static LogMessageDescriptorNoArgs BlankNotAllowed = new LogMessageDescriptorNoArgs("ValidationErrors.BlankNotAllowed");
        public static LogMessageDescriptor<object> ConditionalBlankNotAllowed = new LogMessageDescriptor<object>("ValidationErrors.ConditionalBlankNotAllowed");
        public static LogMessageDescriptor<object, object> FailsRegex = new LogMessageDescriptor<object, object>("ValidationErrors.FailsRegex");
        /// <summary>
        /// Three object values; IntOutOfRecommendedRange and NumberValuesOutOfRange have the same
        /// shape.
        /// </summary>
        public static LogMessageDescriptor<object, object, object> IntOutOfRange = new LogMessageDescriptor<object, object, object>("ValidationErrors.IntOutOfRange");
        public static LogMessageDescriptor<object, object, object> IntOutOfRecommendedRange = new LogMessageDescriptor<object, object, object>("ValidationErrors.IntOutOfRecommendedRange");
        public static LogMessageDescriptorNoArgs InvalidBase64String = new LogMessageDescriptorNoArgs("ValidationErrors.InvalidBase64String");
        public static LogMessageDescriptor<object> InvalidEmailAddress = new LogMessageDescriptor<object>("ValidationErrors.InvalidEmailAddress");
        public static LogMessageDescriptor<object> InvalidHostNotIP = new LogMessageDescriptor<object>("ValidationErrors.InvalidHostNotIP");
        public static LogMessageDescriptor<object> InvalidHostOrIP = new LogMessageDescriptor<object>("ValidationErrors.InvalidHostOrIP");
        public static LogMessageDescriptor<object> InvalidIPAddress = new LogMessageDescriptor<object>("ValidationErrors.InvalidIPAddress");
        /// <summary>
        /// Typed as string rather than object, like the IPv4 and IPv6 variants below, so callers of
        /// these three must pass text.
        /// </summary>
        public static LogMessageDescriptor<string> InvalidIPAddressRange = new LogMessageDescriptor<string>("ValidationErrors.InvalidIPAddressRange");
        public static LogMessageDescriptor<string> InvalidIPv4AddressRange = new LogMessageDescriptor<string>("ValidationErrors.InvalidIPv4AddressRange");
        public static LogMessageDescriptor<string> InvalidIPv6AddressRange = new LogMessageDescriptor<string>("ValidationErrors.InvalidIPv6AddressRange");
        public static LogMessageDescriptorNoArgs InvalidIcon = new LogMessageDescriptorNoArgs("ValidationErrors.InvalidIcon");
        /// <summary>
        /// Takes no values, so the message cannot name the rejected text; IpAddressSet.TryParse
        /// likewise reports only true or false, with no position or reason.
        /// </summary>
        public static LogMessageDescriptorNoArgs InvalidIpAddressSet = new LogMessageDescriptorNoArgs("ValidationErrors.InvalidIpAddressSet");
        public static LogMessageDescriptor<object> InvalidPathname = new LogMessageDescriptor<object>("ValidationErrors.InvalidPathname");
        public static LogMessageDescriptor<object> InvalidTcpPort = new LogMessageDescriptor<object>("ValidationErrors.InvalidTcpPort");
        public static LogMessageDescriptor<object> InvalidTrimmedString = new LogMessageDescriptor<object>("ValidationErrors.InvalidTrimmedString");
        public static LogMessageDescriptor<object> InvalidUrl = new LogMessageDescriptor<object>("ValidationErrors.InvalidUrl");
        public static LogMessageDescriptorNoArgs InvalidUserPrincipalName = new LogMessageDescriptorNoArgs("ValidationErrors.InvalidUserPrincipalName");
        public static LogMessageDescriptor<object, object, object> NumberValuesOutOfRange = new LogMessageDescriptor<object, object, object>("ValidationErrors.NumberValuesOutOfRange");
        public static LogMessageDescriptor<object> PropertyValueIntOutOfRange = new LogMessageDescriptor<object>("ValidationErrors.PropertyValueIntOutOfRange");
        /// <summary>
        /// Two object values, as does UndefinedVariableName below.
        /// </summary>
        public static LogMessageDescriptor<object, object> SyntaxErrorInFormula = new LogMessageDescriptor<object, object>("ValidationErrors.SyntaxErrorInFormula");
        /// <summary>
        /// Renaming a field here does not update its key string; change both together so each key
        /// stays the class name, a dot and the field name.
        /// </summary>
        public static LogMessageDescriptor<object, object> UndefinedVariableName = new LogMessageDescriptor<object, object>("ValidationErrors.UndefinedVariableName");
    }
}
