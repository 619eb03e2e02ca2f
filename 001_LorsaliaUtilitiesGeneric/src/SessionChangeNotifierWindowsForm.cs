using System;
using System.Threading;
using System.Windows.Forms;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// A hidden form whose window lives on its own STA thread, so that WM_WTSSESSION_CHANGE
    /// messages reach WndProc.
    /// </summary>
    internal class SessionChangeNotifierWindowsForm : Form
    {
        const int WM_WTSSESSION_CHANGE = 0x02B1;
        const int WM_CREATE            = 0x0001;
        
        protected ManualResetEvent m_creationEvent;
        protected TerminalServerInfoWindows m_ts;
        internal Exception m_RegistrationException = null;

        bool m_Registered = false;

        Thread m_NotifierThread;

        /// <summary>
        /// Invoke runs Close on the notifier thread and waits for it. The thread then gets up to 1
        /// second to leave its message loop.
        /// </summary>
        internal void Shutdown()
        {
            this.Invoke(new MethodInvoker(
                () =>
                    {
                        Close();
                    })
                );

            if (m_NotifierThread != null)
            {
                m_NotifierThread.Join(1000);
            }

            Debugging.DebugMessage(TerminalServerInfoClassFactory.DebugTerminalServerInfo, "sinfo: SessionChangeNotifierWindowsForm Shutdown complete");
        }

        internal SessionChangeNotifierWindowsForm(TerminalServerInfoWindows tsi)
        {
            m_creationEvent = new ManualResetEvent(false);
            m_ts = tsi;
            m_NotifierThread = new Thread(() =>
                {
                    try
                    {
                        Debugging.DebugMessage(TerminalServerInfoClassFactory.DebugTerminalServerInfo, "sinfo: SessionChangeNotifierWindowsForm Starting notifier thread");
                        Application.Run(this);
                        Debugging.DebugMessage(TerminalServerInfoClassFactory.DebugTerminalServerInfo, "sinfo: SessionChangeNotifierWindowsForm Exiting notifier thread");
                    }
                    catch (Exception ex)
                    {
                        CriticalMessageLog.ProcessLogRegistered("Error on notifier thread: {0}", ex);
                    }
                });
            m_NotifierThread.SetApartmentState(ApartmentState.STA);
            m_NotifierThread.Name = "SessionChangeNotifierWindowsFormNotifierThread";
            m_NotifierThread.IsBackground = true;
            m_NotifierThread.Start();
            // Waits up to 10 seconds for WM_CREATE handling, which sets the event whether
            // registration worked or not.
            if (!m_creationEvent.WaitOne(10000))
            {
                Debugging.AlwaysAssert(UtilityError.DidNotGetCreationEventInTime, false);
            }
            // On a registration failure, the message loop is stopped first and the error is then
            // rethrown on the caller's thread.
            if (m_RegistrationException != null)
            {
                var e = m_RegistrationException;
                Shutdown();
                throw e;
            }
        }

        /// <summary>
        /// Application.Run would show the form; this creates the handle but keeps the window
        /// hidden.
        /// </summary>
        protected override void SetVisibleCore(bool value)
        {
            CreateHandle();
            base.SetVisibleCore(false);
        }
        protected override void WndProc(ref Message m)
        {
            // Registration happens here, on the notifier thread, because this is the first point
            // at which the window handle exists.
            if (m.Msg == WM_CREATE)
            {
                try
                {
                    Debugging.DebugMessage(TerminalServerInfoClassFactory.DebugTerminalServerInfo, "sinfo: SessionChangeNotifierWindowsForm WndProc sWTSRegisterSessionNotificationEx");
                    m_ts.WTSRegisterSessionNotificationEx(this.Handle);
                    m_Registered = true;
                }
                catch (Exception ex)
                {
                    m_RegistrationException = ex;
                }
                m_creationEvent.Set();
            }
            else if (m.Msg == WM_WTSSESSION_CHANGE)
            {
                Debugging.DebugMessage(TerminalServerInfoClassFactory.DebugTerminalServerInfo, "sinfo: SessionChangeNotifierWindowsForm WndProc session changed {0} {1}", (SessionChangeEvents)(int)m.WParam, m.LParam);
                // WParam carries the change event code and LParam the session id.
                m_ts.OnNotify((SessionChangeEvents)(int)m.WParam, m.LParam.ToInt32());
            }
            base.WndProc(ref m);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_creationEvent != null)
                {
                    m_creationEvent.Dispose();
                    m_creationEvent = null;
                }
            }
            if (m_Registered)
            {
                Debugging.DebugMessage(TerminalServerInfoClassFactory.DebugTerminalServerInfo, "sinfo: SessionChangeNotifierWindowsForm Dispose {0}. WTSUnRegisterSessionNotificationEx", disposing);
                try
                {
                    // The flag is cleared first so that a failed unregister is not tried again by
                    // a later Dispose.
                    m_Registered = false;
                    m_ts.WTSUnRegisterSessionNotificationEx(this.Handle);
                }
                catch (Exception ex)
                {
                    CriticalMessageLog.ProcessLogRegistered("Error in WTSUnRegisterSessionNotificationEx: {0}", ex);
                }
            }
            base.Dispose(disposing);
        }
    }
}
