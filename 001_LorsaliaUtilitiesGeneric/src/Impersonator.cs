using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// Runs the current thread as another user (an interactive logon) until disposed.
    /// </summary>
    public class Impersonator : IDisposable
    {
        private IntPtr m_Token;
        private WindowsImpersonationContext m_Context;

        /// <param name="user">"domain\user", "user@domain" or a local user name</param>
        public Impersonator(string user, string password)
        {
            m_Token = ServiceControllerHelper.LogonUser(user, password, LOGON32_TYPE.LOGON32_LOGON_INTERACTIVE);
            try
            {
                m_Context = WindowsIdentity.Impersonate(m_Token);
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public void Dispose()
        {
            m_Context?.Undo();
            m_Context = null;
            if (m_Token != IntPtr.Zero)
            {
                NativeMethods.CloseHandle(m_Token);
                m_Token = IntPtr.Zero;
            }
        }
    }
}
