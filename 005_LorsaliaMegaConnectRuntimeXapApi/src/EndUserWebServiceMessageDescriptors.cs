/*
 * Declares a fixed list of log message descriptors as public static fields of one static class.
 * Each descriptor is created once, when the class's static fields are initialized, and other code
 * reaches it through the field name. Every key is the class name, a dot and the field name,
 * produced by nameof at compile time, so the key text always tracks the identifiers. Most
 * descriptors use the no-argument type, while a few are typed with string or int, which fixes the
 * type of the value declared for that message. The class holds no other state and has no methods.
 */
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [LogMessageDescriptors]
    public static class EndUserWebServiceMessageDescriptors
    {
        /// <summary>
        /// The key here is "EndUserWebServiceMessageDescriptors.InternalError". Because nameof
        /// returns the bare identifier, renaming the class or this field changes the key text with
        /// no other visible change, and anything matched on the old text stops matching.
        /// </summary>
        public static LogMessageDescriptorNoArgs InternalError =
        new LogMessageDescriptorNoArgs(nameof(EndUserWebServiceMessageDescriptors) + "." + nameof(InternalError));

        /// <summary>
        /// When copying this pattern for a new entry, the nameof argument must name the new field.
        /// If it still pointed at another field, two descriptors would carry the same key.
        /// </summary>
        public static LogMessageDescriptorNoArgs CannotLaunchApplication =
        new LogMessageDescriptorNoArgs(nameof(EndUserWebServiceMessageDescriptors) + "." + nameof(CannotLaunchApplication));

        public static LogMessageDescriptorNoArgs LoginFailedInternalError =
        new LogMessageDescriptorNoArgs(nameof(EndUserWebServiceMessageDescriptors) + "." + nameof(LoginFailedInternalError));

        public static LogMessageDescriptorNoArgs LoginFailedAuthenticationRejected =
        new LogMessageDescriptorNoArgs(nameof(EndUserWebServiceMessageDescriptors) + "." + nameof(LoginFailedAuthenticationRejected));

        public static LogMessageDescriptorNoArgs LoginFailedInvalidCredentials =
        new LogMessageDescriptorNoArgs(nameof(EndUserWebServiceMessageDescriptors) + "." + nameof(LoginFailedInvalidCredentials));

        public static LogMessageDescriptorNoArgs LoginFailedLockedout =
        new LogMessageDescriptorNoArgs(nameof(EndUserWebServiceMessageDescriptors) + "." + nameof(LoginFailedLockedout));

        public static LogMessageDescriptorNoArgs LoginFailedRadiusPasswordRejected =
        new LogMessageDescriptorNoArgs(nameof(EndUserWebServiceMessageDescriptors) + "." + nameof(LoginFailedRadiusPasswordRejected));

        public static LogMessageDescriptorNoArgs LoginFailedRadiusAccessRejected =
        new LogMessageDescriptorNoArgs(nameof(EndUserWebServiceMessageDescriptors) + "." + nameof(LoginFailedRadiusAccessRejected));

        public static LogMessageDescriptorNoArgs CannotChangeTenant =
        new LogMessageDescriptorNoArgs(nameof(EndUserWebServiceMessageDescriptors) + "." + nameof(CannotChangeTenant));

        /// <summary>
        /// Typed with string, unlike the entries above. The argument type is not part of the key,
        /// which still comes only from the class and field names.
        /// </summary>
        public static LogMessageDescriptor<string> AccessPadOutOfDate =
        new LogMessageDescriptor<string>(nameof(EndUserWebServiceMessageDescriptors) + "." + nameof(AccessPadOutOfDate));

        public static LogMessageDescriptor<string> AccessToGoOutOfDate =
        new LogMessageDescriptor<string>(nameof(EndUserWebServiceMessageDescriptors) + "." + nameof(AccessToGoOutOfDate));

        public static LogMessageDescriptorNoArgs LoginFailedLicenseError =
        new LogMessageDescriptorNoArgs(nameof(EndUserWebServiceMessageDescriptors) + "." + nameof(LoginFailedLicenseError));

        public static LogMessageDescriptorNoArgs PasswordExpired =
        new LogMessageDescriptorNoArgs(nameof(EndUserWebServiceMessageDescriptors) + "." + nameof(PasswordExpired));

        public static LogMessageDescriptorNoArgs PasswordWillExpireToday =
        new LogMessageDescriptorNoArgs(nameof(EndUserWebServiceMessageDescriptors) + "." + nameof(PasswordWillExpireToday));

        public static LogMessageDescriptorNoArgs PasswordWillExpireTomorrow =
        new LogMessageDescriptorNoArgs(nameof(EndUserWebServiceMessageDescriptors) + "." + nameof(PasswordWillExpireTomorrow));

        /// <summary>
        /// Typed with int, where PasswordWillExpireToday and PasswordWillExpireTomorrow use the
        /// no-argument type, so the value this message carries is a number, such as 5, rather than
        /// text.
        /// </summary>
        public static LogMessageDescriptor<int> PasswordIsAboutToExpireInXDays =
        new LogMessageDescriptor<int>(nameof(EndUserWebServiceMessageDescriptors) + "." + nameof(PasswordIsAboutToExpireInXDays));

        public static LogMessageDescriptorNoArgs PasswordMustBeChangedNextLogin =
        new LogMessageDescriptorNoArgs(nameof(EndUserWebServiceMessageDescriptors) + "." + nameof(PasswordMustBeChangedNextLogin));

        public static LogMessageDescriptorNoArgs ConfirmPasswordDoesNotMatch =
        new LogMessageDescriptorNoArgs(nameof(EndUserWebServiceMessageDescriptors) + "." + nameof(ConfirmPasswordDoesNotMatch));

        public static LogMessageDescriptorNoArgs InvalidPassword =
        new LogMessageDescriptorNoArgs(nameof(EndUserWebServiceMessageDescriptors) + "." + nameof(InvalidPassword));

        public static LogMessageDescriptorNoArgs FailedToChangePassword =
        new LogMessageDescriptorNoArgs(nameof(EndUserWebServiceMessageDescriptors) + "." + nameof(FailedToChangePassword));

        /// <summary>
        /// A separate descriptor from FailedToChangePassword, with its own key and a string type
        /// argument. Nothing in the code links the two beyond the shared name prefix.
        /// </summary>
        public static LogMessageDescriptor<string> FailedToChangePasswordUnknownReason =
        new LogMessageDescriptor<string>(nameof(EndUserWebServiceMessageDescriptors) + "." + nameof(FailedToChangePasswordUnknownReason));

        public static LogMessageDescriptorNoArgs FailedToChangePasswordConstraintViolation =
        new LogMessageDescriptorNoArgs(nameof(EndUserWebServiceMessageDescriptors) + "." + nameof(FailedToChangePasswordConstraintViolation));

        public static LogMessageDescriptorNoArgs FailedToChangePasswordUserCannotChangePassword =
        new LogMessageDescriptorNoArgs(nameof(EndUserWebServiceMessageDescriptors) + "." + nameof(FailedToChangePasswordUserCannotChangePassword));

        public static LogMessageDescriptorNoArgs EndUserSessionNoLongerValid =
        new LogMessageDescriptorNoArgs(nameof(EndUserWebServiceMessageDescriptors) + "." + nameof(EndUserSessionNoLongerValid));

        /// <summary>
        /// Typed with string, like AccessPadOutOfDate and FailedToChangePasswordUnknownReason.
        /// </summary>
        public static LogMessageDescriptor<string> CantGetEndUserAccountInfo =
        new LogMessageDescriptor<string>(nameof(EndUserWebServiceMessageDescriptors) + "." + nameof(CantGetEndUserAccountInfo));

        /// <summary>
        /// OldPassword through RadiusAuthentication are built exactly like the error entries above,
        /// with no argument, and nothing in the code sets them apart from those.
        /// </summary>
        public static LogMessageDescriptorNoArgs OldPassword =
        new LogMessageDescriptorNoArgs(nameof(EndUserWebServiceMessageDescriptors) + "." + nameof(OldPassword));

        public static LogMessageDescriptorNoArgs NewPassword =
        new LogMessageDescriptorNoArgs(nameof(EndUserWebServiceMessageDescriptors) + "." + nameof(NewPassword));

        public static LogMessageDescriptorNoArgs ConfirmPassword =
        new LogMessageDescriptorNoArgs(nameof(EndUserWebServiceMessageDescriptors) + "." + nameof(ConfirmPassword));

        public static LogMessageDescriptorNoArgs Passcode =
        new LogMessageDescriptorNoArgs(nameof(EndUserWebServiceMessageDescriptors) + "." + nameof(Passcode));

        public static LogMessageDescriptorNoArgs ChangeNetworkPassword =
        new LogMessageDescriptorNoArgs(nameof(EndUserWebServiceMessageDescriptors) + "." + nameof(ChangeNetworkPassword));

        public static LogMessageDescriptorNoArgs RadiusAuthentication =
        new LogMessageDescriptorNoArgs(nameof(EndUserWebServiceMessageDescriptors) + "." + nameof(RadiusAuthentication));

        /// <summary>
        /// Final entry, keyed
        /// "EndUserWebServiceMessageDescriptors.UnableToCompleteSsoAuthentication". New entries
        /// follow the same two-line pattern.
        /// </summary>
        public static LogMessageDescriptorNoArgs UnableToCompleteSsoAuthentication =
        new LogMessageDescriptorNoArgs(nameof(EndUserWebServiceMessageDescriptors) + "." + nameof(UnableToCompleteSsoAuthentication));
    }
}
