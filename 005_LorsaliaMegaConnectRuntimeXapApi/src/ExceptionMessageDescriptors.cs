/*
 * Holds descriptors for error conditions as public static fields of a static class. Each field is
 * built once by its field initializer when the type is initialized. Each is named by a key made of
 * the class name, a dot and the field name. The generic type arguments fix how many values, from
 * none to three, and of which types, each descriptor is declared with. There are no methods; other
 * code reads these fields.
 */
using Lorsalia.Utilities.Generic;
namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [LogMessageDescriptors]
    public static class ExceptionMessageDescriptors
    {
        /// <summary>
        /// Every key string here follows the same rule: class name, a dot, then the field name, so
        /// this one ends in InternalError. The string is a literal, so renaming the field leaves
        /// the key unchanged unless the string is edited too.
        /// </summary>
        public static LogMessageDescriptor<string, string, string> InternalError = new LogMessageDescriptor<string, string, string>("ExceptionMessageDescriptors.InternalError");
        public static LogMessageDescriptor<string> InternalErrorWithMessageLog = new LogMessageDescriptor<string>("ExceptionMessageDescriptors.InternalErrorWithMessageLog");
        public static LogMessageDescriptor<string, string> OtherServerSideInternalErrorWithMessageLog = new LogMessageDescriptor<string, string>("ExceptionMessageDescriptors.OtherServerSideInternalErrorWithMessageLog");
        public static LogMessageDescriptor<string> AdminInvalidSessionId = new LogMessageDescriptor<string>("ExceptionMessageDescriptors.AdminInvalidSessionId");
        /// <summary>
        /// NoArgs descriptors are a separate non-generic type built from the key alone, with no
        /// type arguments.
        /// </summary>
        public static LogMessageDescriptorNoArgs AdminPermissionDenied = new LogMessageDescriptorNoArgs("ExceptionMessageDescriptors.AdminPermissionDenied");
        public static LogMessageDescriptor<string, string> EndUserNotFound = new LogMessageDescriptor<string, string>("ExceptionMessageDescriptors.EndUserNotFound");
        /// <summary>
        /// Declared with a CcSystemState argument rather than a string, so a value of that type,
        /// not its text, matches this descriptor's signature.
        /// </summary>
        public static LogMessageDescriptor<CcSystemState> NotWaitingForBootstrapData = new LogMessageDescriptor<CcSystemState>("ExceptionMessageDescriptors.NotWaitingForBootstrapData");
        public static LogMessageDescriptor<string, string> CannotAuthenticateAdminUser = new LogMessageDescriptor<string, string>("ExceptionMessageDescriptors.CannotAuthenticateAdminUser");
        public static LogMessageDescriptor<CcSystemState> SystemNotRunning = new LogMessageDescriptor<CcSystemState>("ExceptionMessageDescriptors.SystemNotRunning");
        public static LogMessageDescriptor<CcProcessingUnitState> ProcessingUnitNotRunning = new LogMessageDescriptor<CcProcessingUnitState>("ExceptionMessageDescriptors.ProcessingUnitNotRunning");
        public static LogMessageDescriptor<string> GenericError = new LogMessageDescriptor<string>("ExceptionMessageDescriptors.GenericError");
        /// <summary>
        /// Both arguments are CcSystemMode, so the types cannot tell the two apart and their order
        /// rests with whoever supplies them.
        /// </summary>
        public static LogMessageDescriptor<CcSystemMode, CcSystemMode> SystemNotInTheExpectedMode = new LogMessageDescriptor<CcSystemMode, CcSystemMode>("ExceptionMessageDescriptors.SystemNotInTheExpectedMode");
        public static LogMessageDescriptor<string, string> InvalidEndUserSessionId = new LogMessageDescriptor<string, string>("ExceptionMessageDescriptors.InvalidEndUserSessionId");
        public static LogMessageDescriptor<string> NewRdpSessionNoCorrespondingRequest = new LogMessageDescriptor<string>("ExceptionMessageDescriptors.NewRdpSessionNoCorrespondingRequest");
        public static LogMessageDescriptor<string> LicenseError = new LogMessageDescriptor<string>("ExceptionMessageDescriptors.LicenseError");
        public static LogMessageDescriptorNoArgs LicenseLimitExceeded = new LogMessageDescriptorNoArgs("ExceptionMessageDescriptors.LicenseLimitExceeded");
        /// <summary>
        /// Same three-string shape as InternalError, but a distinct key keeps the two descriptors
        /// separate.
        /// </summary>
        public static LogMessageDescriptor<string, string, string> DatabaseError = new LogMessageDescriptor<string, string, string>("ExceptionMessageDescriptors.DatabaseError");
        public static LogMessageDescriptor<string> UnableToPrepareQuery = new LogMessageDescriptor<string>("ExceptionMessageDescriptors.UnableToPrepareQuery");
        public static LogMessageDescriptorNoArgs DatabaseNotAvailable = new LogMessageDescriptorNoArgs("ExceptionMessageDescriptors.DatabaseNotAvailable");
        public static LogMessageDescriptorNoArgs TenantNotFound = new LogMessageDescriptorNoArgs("ExceptionMessageDescriptors.TenantNotFound");
        public static LogMessageDescriptorNoArgs EditionRestriction = new LogMessageDescriptorNoArgs("ExceptionMessageDescriptors.EditionRestriction");
        public static LogMessageDescriptor<string> RemoteSessionNotFound = new LogMessageDescriptor<string>("ExceptionMessageDescriptors.RemoteSessionNotFound");
        /// <summary>
        /// This and the next two session-shadowing descriptors are all NoArgs, so each is told
        /// apart only by its key.
        /// </summary>
        public static LogMessageDescriptorNoArgs SessionShadowingFeatureNotAvailableLicenseEditionRestriction = new LogMessageDescriptorNoArgs("ExceptionMessageDescriptors.SessionShadowingFeatureNotAvailableLicenseEditionRestriction");
        public static LogMessageDescriptorNoArgs SessionShadowingNotSupportedForThisOperatingSystem = new LogMessageDescriptorNoArgs("ExceptionMessageDescriptors.SessionShadowingNotSupportedForThisOperatingSystem");
        public static LogMessageDescriptorNoArgs SessionShadowingNoTerminalServerAvailableToPerformTheOperation = new LogMessageDescriptorNoArgs("ExceptionMessageDescriptors.SessionShadowingNoTerminalServerAvailableToPerformTheOperation");
        public static LogMessageDescriptor<string> AlternateShellTooLarge = new LogMessageDescriptor<string>("ExceptionMessageDescriptors.AlternateShellTooLarge");
    }
}
