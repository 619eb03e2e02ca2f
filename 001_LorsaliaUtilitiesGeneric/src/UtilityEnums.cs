/*
 * Declares the shared enumerations used across the utilities library. They cover simulation
 * states, validation and command-line option flags, SQL Server error numbers, Win32 logon,
 * Kerberos and text-alignment constants, and the system-information item masks. Enums marked
 * [Flags] are bit masks meant to be combined with |, while the rest hold one value at a time.
 */
using System;
using System.ServiceProcess;


namespace Lorsalia.Utilities.Generic
{
    public enum SimulationTraceLevelOption
    {
        None,
        Terse,
        Verbose
    }

    /// <summary>
    /// None is 0, so an uninitialized status field reads as None.
    /// </summary>
    public enum SimulationObjectStatus
    {
        None,
        Running,
        Done,
        Aborted
    }

    public enum ImpactType
    {
        None,
        Restart
    }

    public enum IconSize
    {
        IconDefault = 0,
        IconSmall = 1,
        IconLarge = 2
    }

    /// <summary>
    /// Each member is a single bit, so masks combine freely, for example Validate | CheckVersion =
    /// 0x3.
    /// </summary>
    [Flags]
    public enum ValidationFlags
    {
        None = 0x0000,
        Validate = 0x0001,
        CheckVersion = 0x0002,
        Creating = 0x0004,
        DoNotValidate = 0x0008,
        EditingDefaults = 0x0010,
        Constructing = 0x0020,
        ErrorsOnly = 0x0040
    }

    public enum ReTokenType
    {
        Literal,
        Star,
        Single,
        Bol,
        Eol
    }
    public enum LogMessageDescriptorType
    {
        Unknown,
        Ui,
        Log,
        Validation,
        Exception,
    }
    public enum PropertyComputation
    {
        None,
        Literal,
        Inherit,
        Variable,
        Formula,
    }
    /// <summary>
    /// 2 and 3 are the Win32 LogonUser codes for interactive and network logons.
    /// </summary>
    public enum LOGON32_TYPE : int
    {
        LOGON32_LOGON_INTERACTIVE = 2,
        LOGON32_LOGON_NETWORK = 3,
    }

    public enum LOGON32_PROVIDER : int
    {
        LOGON32_PROVIDER_DEFAULT = 0
    }

    /// <summary>
    /// Define in a single place, what sql error codes resolve to what ODBC exceptions
    /// </summary>
    public enum SqlErrorCodes
    {
        /// <summary>
        /// Members are SQL Server error numbers, so a caught SqlException number can be cast to
        /// this enum and compared directly.
        /// </summary>
        PermissionDenied = 229,
        CannnotConnectToServer = 53,
        SqlServicePaused = 17142,
        InstanceSpecificError = 2,

        CannotInsertNull = 515,
        CannotOpenDatabase = 4060,

        LoginFailed = 18456,
        LoginFailedInSingleUserMode = 18461,
        LoginFailedAccountDisabled = 18470,
        LoginFailedAccountLockedOut =18486,
        LoginFailedPasswordExpired = 18487,
        LoginFailedPasswordMustBeChanged = 18488,

        UniqueConstraintViolation = 2627,
        UniqueIndexViolation = 2601,

        /// <summary>
        /// 8152 and 2628 are both the string-or-binary truncation error, so a truncation check has
        /// to test both values.
        /// </summary>
        StringOrBinaryDataWouldBeTruncated = 8152,
        StringOrBinaryDataWouldBeTruncated2 = 2628,
        LoginAlreadyHasAccountUnderDifferentUser = 15063,
        UserOrRoleDoesNotExist = 15410
    }

    public enum ProblemMessageErrorType
    {
        Error,
        Warning,
        Info
    }

    public enum TickByType
    {
        Items,
        Seconds
    }

    public enum RedirectionTarget : int
    {
        Out,
        Error,
        Both,
    }

    public enum ProcessEventNotificationMode
    {
        Sync,
        Async,
        AsyncLocalSyncRemote,
        PreferAsync,
    }

    /// <summary>
    /// Values 1 to 3 are the Windows credential persistence codes, the same numbers
    /// WinCredential.Persist holds.
    /// </summary>
    public enum PersistanceType : uint
    {
        Session = 1,
        LocalComputer = 2,
        Enterprise = 3
    }

    public enum KERB_EYTPE : uint
    {
        KERB_ETYPE_NULL = 0,
        KERB_ETYPE_DES_CBC_CRC = 1,
        KERB_ETYPE_DES_CBC_MD4 = 2,
        KERB_ETYPE_DES_CBC_MD5 = 3,
        KERB_ETYPE_RC4_HMAC_NT = 23,
        /// <summary>
        /// As a uint this is 4294967168, which is -128 when read as a signed 32-bit int.
        /// </summary>
        KERB_ETYPE_RC4_MD4     = 0xFFFFFF80
    }

    /// <summary>
    /// Options are single bits and can be combined, for example USE_CACHE_ONLY | CACHE_TICKET =
    /// 0x22.
    /// </summary>
    [Flags]
    public enum KERB_CACHE_OPTIONS : uint
    {
        KERB_RETRIEVE_TICKET_DONT_USE_CACHE         = 0x1,
        KERB_RETRIEVE_TICKET_USE_CACHE_ONLY         = 0x2,
        KERB_RETRIEVE_TICKET_USE_CREDHANDLE         = 0x4,
        KERB_RETRIEVE_TICKET_AS_KERB_CRED           = 0x8,
        KERB_RETRIEVE_TICKET_WITH_SEC_CRED          = 0x10,
        KERB_RETRIEVE_TICKET_CACHE_TICKET           = 0x20,
        KERB_RETRIEVE_TICKET_MAX_LIFETIME           = 0x40
    }

    [Flags]
    public enum KerberosTicketFlags : uint
    {
        /// <summary>
        /// Ticket flags are numbered from the high bit, so flag 0 is 0x80000000 and flag 1,
        /// Forwardable, is 0x40000000.
        /// </summary>
        Reserved = 0x80000000,

        Forwardable = 0x40000000, // TIcket can be forwarded
        Forwarded   = 0x20000000, // Ticket has been forwarded
        Proxiable   = 0x10000000, // Ticket can be proxied
        Proxy       = 0x08000000, // Ticket is a proxy ticket

        MayPostdate = 0x04000000,
        Postdated   = 0x02000000, // Ticket has been postdated
        Invalid     = 0x01000000, // Ticket is invalid
        Renewable   = 0x00800000, // Ticket can be renewed. Expiration date is don't care

        Initial     = 0x00400000, // Ticket is an initial (TGT) ticket
        PreAuthent  = 0x00200000, // Pre-authentication was done during authentication
        HwAuthent   = 0x00100000, // Hardware PA was used to obtain ticket

        NameCanonicalize = 0x00010000, 

        OkAsDelegate = 0x00040000, // ticket considered reliable for delegation
        EncPaRep     = 0x00010000,

        Reserved1    = 0x00000001
    }

    /// <summary>
    /// Values count up from 1: Catalog is 2, Blob 3, Signer 4, and Cert 5.
    /// </summary>
    internal enum UnionChoice
    {
        File = 1,
        Catalog,
        Blob,
        Signer,
        Cert
    }

    /// <summary>
    /// Several members are 0 (TA_NOUPDATECP, TA_LEFT, TA_TOP), and TA_CENTER (6) contains the
    /// TA_RIGHT bit (2). So a horizontal alignment must be read as (value &amp; 6) and compared,
    /// because value &amp; TA_RIGHT is nonzero for centered text too.
    /// </summary>
    [Flags]
    public enum TextAlignmentMode : uint
    {
        TA_NOUPDATECP = 0,
        TA_UPDATECP = 1,

        TA_LEFT = 0,
        TA_RIGHT = 2,
        TA_CENTER = 6,

        TA_TOP = 0,
        TA_BOTTOM = 8,
        TA_BASELINE = 24,

        TA_RTLREADING = 256,
        /// <summary>
        /// 24 + 6 + 1 + 256 = 287, which covers every alignment bit.
        /// </summary>
        TA_MASK = TA_BASELINE + TA_CENTER + TA_UPDATECP + TA_RTLREADING,

        //exclude TA_RTLREADING for vertical versions
        VTA_BASELINE = TA_BASELINE,
        /// <summary>
        /// The vertical names reuse the horizontal bits rotated, so VTA_LEFT is 8, VTA_BOTTOM is 2
        /// and VTA_TOP is 0.
        /// </summary>
        VTA_LEFT = TA_BOTTOM,
        VTA_RIGHT = TA_TOP,
        VTA_CENTER = TA_CENTER,
        VTA_BOTTOM = TA_RIGHT,
        VTA_TOP = TA_LEFT
    }

    internal enum UIContext
    {
        Execute = 0,
        Install = 1
    }


    /// <summary>
    /// Values start at 1: NoUI is 2, NoBad 3, and NoGood 4.
    /// </summary>
    internal enum UiChoice
    {
        All = 1,
        NoUI,
        NoBad,
        NoGood
    }

    internal enum StateAction
    {
        Ignore = (int)0x00000000,
        Verify = (int)0x00000001,
        Close = (int)0x00000002,
        AutoCache = (int)0x00000003,
        AutoCacheFlush = (int)0x00000004,
    }

    internal enum RevocationCheckFlags
    {
        None = (int)0x00000000,
        WholeChain = (int)0x00000001,
    }

    /// <summary>
    /// An NTSTATUS value whose top two bits are 11, as in 0xC000006E, is an error, and 0 is
    /// success.
    /// </summary>
    public enum WinStatusCodes : uint
    {
        STATUS_SUCCESS             = 0x00000000,
        STATUS_ACCOUNT_RESTRICTION = 0xC000006E,
    }

    public enum UrlSchemeRegistration
    {
        None,
        RegisterAllUsers,
        RegisterCurrentUser,
        UnregisterAllUsers,
        UnregisterCurrentUser,
    }

    /// <summary>
    /// A long-backed mask whose defined bits all fit in the low 32 bits, so All is 0xFFFFFFFF and
    /// stays positive.
    /// </summary>
    [Flags]
    public enum SystemInfoItem : long
    {
        None                       = 0x00000000,
        Basic                      = 0x00000001,
        Network                    = 0x00000002,
        Drives                     = 0x00000004,
        Memory                     = 0x00000008,
        RemoteSessionCount         = 0x00000010,
        DrainMode                  = 0x00000020,
        IdlePercent                = 0x00000040,
        DiskAvailableTimePercent   = 0x00000080,
        All                        = 0xFFFFFFFF,
        /// <summary>
        /// 0xFFFFFFFF with 0x10, 0x40 and 0x80 cleared gives 0xFFFFFF2F, so Default keeps Basic,
        /// Network, Drives, Memory and DrainMode.
        /// </summary>
        Default = All & ~RemoteSessionCount & ~IdlePercent & ~DiskAvailableTimePercent,
    }

    [Flags]
    public enum SystemInfoOption : long
    {
        None = 0,
        IdleViaPerformanceCounter = 0x00000001,

        /// <summary>
        /// Default equals None, so idle data is not read through a performance counter unless asked
        /// for.
        /// </summary>
        Default = None,
    }

    /// <summary>
    /// How the command-line parser treats an option.
    /// </summary>
    [Flags]
    public enum CommandOptionFlag
    {
        /// <summary>
        /// Flags combine, for example Required | CannotBeBlank = 3 for an option that must be
        /// present and non-empty.
        /// </summary>
        None = 0,
        Required = 1,
        CannotBeBlank = 2,
        HideInUsage = 4,
    }
}
