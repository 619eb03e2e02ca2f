/*
 * Declares blittable structs that mirror Windows native layouts for logon tokens, Kerberos ticket
 * retrieval and the credential store, plus delegate types for status and debug-output callbacks.
 * The structs are passed to and from native calls by layout, so field order and types must match
 * the native definitions exactly. WinCredential also carries the CredRead and CredFree imports
 * that read a stored credential.
 */
using System;
using System.ServiceProcess;
using System.Runtime.InteropServices;
using System.Runtime.Caching;
using System.Management;
using Newtonsoft.Json;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.Win32;
using System.Windows.Forms;
using Formatting = Newtonsoft.Json.Formatting;
using Label = System.Windows.Controls.Label;

namespace Lorsalia.Utilities.Generic
{
    public delegate void StatusMessageHandlerFunction(String message);

    /// <summary>
    /// The fields are private, so from managed code this struct can only be passed to or received
    /// from native calls. UIntPtr makes the pool and working-set fields pointer-sized, so the
    /// struct size differs between 32-bit and 64-bit processes.
    /// </summary>
    public struct QUOTA_LIMITS
    {
        UIntPtr PagedPoolLimit;
        UIntPtr NonPagedPoolLimit;
        UIntPtr MinimumWorkingSetSize;
        UIntPtr MaximumWorkingSetSize;
        UIntPtr PagefileLimit;
        Int64 TimeLimit;
    }

    /// <summary>
    /// A 64-bit locally unique identifier split into an unsigned low half and a signed high half.
    /// </summary>
    public struct LUID
    {
        public uint lowPart;
        public int highPart;
    }

    /// <summary>
    /// length and maximumLength count bytes, not characters, so "ab" has length 4, and buffer need
    /// not end in a null character.
    /// </summary>
    public struct UNICODE_STRING
    {
        public ushort length;
        public ushort maximumLength;
        public IntPtr buffer;
    }

    public struct SecHandle
    {
        public IntPtr dwLower;
        public IntPtr dwUpper;
    }

    public struct SID_AND_ATTRIBUTES
    {
        public IntPtr Sid;
        public uint Attributes;
    }

    /// <summary>
    /// SizeConst = 1 marshals only the first group, so the remaining GroupCount - 1 entries must be
    /// read from unmanaged memory past it.
    /// </summary>
    public struct TOKEN_GROUPS
    {
        public uint GroupCount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public SID_AND_ATTRIBUTES[] Groups;
    }

    public enum TOKEN_TYPE
    {
        TokenPrimary = 1,
        TokenImpersonation = 2
    }

    public enum SecurityImpersonationLevel
    {
        SecurityAnonymous = 0,
        SecurityIdentification = 1,
        SecurityImpersonation = 2,
        SecurityDelegation = 3
    }

    internal struct KERB_CRYPTO_KEY
    {
        public int keyType;
        public int length;
        public IntPtr value;
    }

    internal struct KERB_EXTERNAL_NAME
    {
        public short nameType;
        public ushort nameCount;
        public UNICODE_STRING name;
    }

    internal struct KERB_EXTERNAL_TICKET
    {
        /// <summary>
        /// serviceName, targetName and clientName point to native KERB_EXTERNAL_NAME structures
        /// that must be marshaled separately.
        /// </summary>
        public IntPtr serviceName;
        public IntPtr targetName;
        public IntPtr clientName;
        public UNICODE_STRING domainName;
        public UNICODE_STRING targetDomainName;
        public UNICODE_STRING altTargetDomainName;
        public KERB_CRYPTO_KEY sessionKey;
        public KerberosTicketFlags ticketFlags;
        public uint flags;
        public long keyExpirationTime;
        public long startTime;
        public long endTime;
        public long renewUntil;
        public long timeSkew;
        public int encodedTicketSize;
        public IntPtr encodedTicket;
    }

    /// <summary>
    /// The UNICODE_STRING buffer in targetName must stay valid in unmanaged memory for the whole
    /// native call.
    /// </summary>
    public struct KERB_RETRIEVE_TKT_REQUEST
    {
        public KERB_PROTOCOL_MESSAGE_TYPE messageType;
        public LUID logonId;
        public UNICODE_STRING targetName;
        public KerberosTicketFlags ticketFlags;
        public KERB_CACHE_OPTIONS cacheOptions;
        public KERB_EYTPE encryptionType;
        public SecHandle credentialsHandle;
    }

    /// <summary>
    /// Matches the native CREDENTIALW layout, in which CredentialBlob points to CredentialBlobSize
    /// bytes of secret data.
    /// </summary>
    internal struct WinCredential
    {
        internal int Flags;
        internal int Type;
        [MarshalAs(UnmanagedType.LPWStr)]
        internal string TargetName;
        [MarshalAs(UnmanagedType.LPWStr)]
        internal string Comment;
        internal long LastWritten;
        internal int CredentialBlobSize;
        internal IntPtr CredentialBlob;
        internal int Persist;
        internal int AttributeCount;
        internal IntPtr Attributes;
        [MarshalAs(UnmanagedType.LPWStr)]
        internal string TargetAlias;
        [MarshalAs(UnmanagedType.LPWStr)]
        internal string UserName;

        /// <summary>
        /// On success, CredentialPtr points to a buffer owned by the credential API. It must be
        /// copied with Marshal.PtrToStructure and then released with CredFree. Because SetLastError
        /// is true, the failure reason comes from Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("Advapi32.dll", EntryPoint = "CredReadW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool CredRead(string target, CredentialType type, int reservedFlag, out IntPtr CredentialPtr);

        [DllImport("Advapi32.dll", EntryPoint = "CredFree", SetLastError = true)]
        internal static extern bool CredFree([In] IntPtr cred);
    }

    /// <summary>
    /// Receives the process id and the text of a debug-output string.
    /// </summary>
    public delegate void OnOutputDebugStringHandler(int pid, string text);
}
