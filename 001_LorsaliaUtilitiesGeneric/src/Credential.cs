using System;
using System.Security;

namespace Lorsalia.Utilities.Generic
{
    public class Credential
    {
        public Credential()
        {
        }

        public string Username { get; set; }
        public string Password { get; set; }
        public SecureString SecurePassword { get; set; }
        public string Target { get; set; }
        public string Description { get; set; }
        public DateTime LastWriteTimeUtc { get; set; }
        public CredentialType Type { get; set; }
        public PersistanceType PersistanceType { get; set; }

        /// <summary>
        /// Reads the credential named by Target and Type from the Windows credential store. Returns
        /// false when CredRead fails, leaving every property unchanged.
        /// </summary>
        public bool Load()
        {
            nint credPtr;
            if (WinCredential.CredRead(Target, Type, 0, out credPtr))
            {
                try
                {
                    var credStruct =  (WinCredential)System.Runtime.InteropServices.Marshal.PtrToStructure(credPtr, typeof(WinCredential));
                    {
                        Username = credStruct.UserName;
                        // When the blob is empty, Password and SecurePassword keep whatever values
                        // they had before.
                        if (credStruct.CredentialBlobSize > 0)
                        {
                            // The size is in bytes and the blob is read as UTF-16, so halving
                            // gives characters: a 20-byte blob yields 10 characters.
                            Password = System.Runtime.InteropServices.Marshal.PtrToStringUni(
                                credStruct.CredentialBlob, credStruct.CredentialBlobSize / 2);
                            
                            SecurePassword = new SecureString();            
                            foreach (char c in Password)
                            {
                                SecurePassword.AppendChar(c);
                            }
                        }

                        Target = credStruct.TargetName;
                        Type = (CredentialType) credStruct.Type;
                        PersistanceType = (PersistanceType) credStruct.Persist;
                        Description = credStruct.Comment;
                        LastWriteTimeUtc = DateTime.FromFileTimeUtc(credStruct.LastWritten);

                        return true;
                    }
                }
                finally
                {
                    // The native buffer is freed even if marshalling throws. The strings have
                    // already been copied into managed memory by then.
                    WinCredential.CredFree(credPtr);
                }
            }

            return false;
        }
    }
}
