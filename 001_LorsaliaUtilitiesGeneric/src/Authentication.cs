/*
 * Holds plain data for authentication, with no logic of its own. AuthenticationResult bundles a
 * status, an error reason and text, an optional exception and, for a signed-in user, an
 * ActiveDirectoryUser. That user carries its names, nullable password details, a group list and a
 * dictionary of extra attributes.
 */
using System;
using System.Collections.Generic;

namespace Lorsalia.Utilities.Generic
{
    [RequiresBackwardCompatibility]
    public enum AuthenticationStatus
    {
        /// <summary>
        /// Members take implicit values from 0 in order, so Succeeded is 0 and is what an unset
        /// Status reads. Inserting a member before another renumbers every later one.
        /// </summary>
        Succeeded,
        Failed,
        Pending,
        Error,
    }

    [Flags]
    public enum AuthenticationOptions
    {
        None = 0,
        /// <summary>
        /// A bit flag: test it with (options &amp; ValidateOnly) != 0 so that other bits set
        /// alongside it don't hide it.
        /// </summary>
        ValidateOnly = 1,
    }

    /// <summary>
    /// Why an authentication step did not succeed.
    /// </summary>
    [RequiresBackwardCompatibility]
    public enum AuthenticationErrorId
    {
        /// <summary>
        /// NoError is 0, the value an AuthenticationResult's ErrorId holds until assigned.
        /// </summary>
        NoError,
        InternalError,
        UsernameNotSpecified,
        MissingDomainQualifier,
        MissingUserPrincipalName,
        AmbiguousDomain,
        DuplicateDomain,
        NoSuchDomain,
        DomainNotOperational,
        NoSuchUser,
        InvalidPassword,
        StrongAuthRequired,
        UserAccountDisabled,
        UserAccountExpired,
        UserAccountLockedout,
        PasswordExpired,
        PasswordMustBeChangedNextLogin,
        UserCannotChangePassword,
        FailedToChangePassword,
        FailedToChangePasswordConstraintViolation,
        FailedToChangePasswordUnknownReason,
        UnknownUserAuthenticationFailureReason,
        RadiusAccessRejected,
        RadiusPasswordRejected,
        RadiusAccessChallenge,
        RadiusAnyOtherRejectReason,
        RadiusRecordingFileNotFound,
    }

    /// <summary>
    /// The outcome of one authentication layer's step; a Pending result names the next step and carries a state key.
    /// </summary>
    [Serializable]
    public class AuthenticationResult
    {
        public AuthenticationStatus Status { get; set; }

        public AuthenticationErrorId ErrorId { get; set; }

        public string ErrorText { get; set; }

        public string StateKey { get; set; }

        public string LayerName { get; set; }

        public string StepName { get; set; }

        public int MinimumPasswordLength { get; set; }

        public ActiveDirectoryUser User { get; set; }

        public Exception Exception { get; set; }
    }

    /// <summary>
    /// An authenticated Active Directory user, with its names, password state and groups.
    /// </summary>
    [Serializable]
    public class ActiveDirectoryUser
    {
        public string DownLevelLogonName { get; set; }

        public string DnsDomainName { get; set; }

        public string NetBiosDomainName { get; set; }

        public string AccountName { get; set; }

        public string UserPrincipalName { get; set; }

        public string PersonName { get; set; }

        public string DistinguishedUserName { get; set; }

        public string CanonicalName { get; set; }

        /// <summary>
        /// Nullable: null is a third state, apart from false or 0, as it is for PasswordDaysLeft
        /// and PasswordExpiration, so check HasValue before use.
        /// </summary>
        public bool? CanChangePassword { get; set; }

        public int? PasswordDaysLeft { get; set; }

        public DateTime? PasswordExpiration { get; set; }

        /// <summary>
        /// With no initializer, Groups and AdAttributesOfInterest stay null until assigned.
        /// </summary>
        public List<ActiveDirectoryGroup> Groups { get; set; }

        public Dictionary<string, string> AdAttributesOfInterest { get; set; }
    }
}
