namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// Win32 CRED_TYPE_* values of the credential store.
    /// </summary>
    public enum CredentialType : uint
    {
    }

    /// <summary>
    /// Win32 KERB_PROTOCOL_MESSAGE_TYPE, the requests LsaCallAuthenticationPackage takes for Kerberos.
    /// </summary>
    public enum KERB_PROTOCOL_MESSAGE_TYPE : uint
    {
    }
}
