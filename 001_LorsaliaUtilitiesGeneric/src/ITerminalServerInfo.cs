using System;
using System.Collections.Generic;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// Raised with the server, the kind of change and the session it concerns.
    /// </summary>
    public delegate void SessionChangedDelegate(ITerminalServerInfo server, SessionChangeEvents ev, int sessionId);


    /// <summary>
    /// Disposable because a running notifier holds native resources; call StopNotifier or Dispose
    /// before dropping it.
    /// </summary>
    public interface ITerminalServerInfo : IDisposable
    {
        string Server { get; }

        /// <summary>
        /// Only raised between StartNotifier and StopNotifier.
        /// </summary>
        event SessionChangedDelegate SessionChanged;

        void StartNotifier();

        void StopNotifier();

        /// <summary>
        /// Returns false instead of throwing when the session id is not present.
        /// </summary>
        bool TryGetSession(int sessionId, out RdpSessionInfo sessionInfo);

        /// <summary>
        /// Returns the connection status of the session.
        /// 
        /// 1) Lorsalia (RDP) sessions
        /// ACTIVE,          // An RDP session is doing something right now
        /// DISCONNECTED,    // An RDP session is open, but currently logged off.
        /// 
        ///  2) Physical console sessions
        /// Active,          // User logged in (could be logging in or out here)
        /// Connected,       // User connected to console  (could be just sitting at login page or at shutdown)
        /// Disconnected,    // Power is off. (server shutting down)
        /// 
        ///  3) All other sessions 
        /// Active,          // user has logged in to the session
        /// Connected,       // session is connected to the client
        /// ConnectQuery,    // session is in the process of connecting to the client
        /// Shadow,          // session is shadowing another session
        /// Disconnected,    // session is active, but the client has disconnected from it
        /// Idle,            // session is waiting for client to connect
        /// Listen,          // session is listening for connections
        /// Reset,           // session is being reset
        /// Down,            // session is down due to an error
        /// Initializing     // session is initializing
        /// 
        /// </summary>
        WTS_CONNECTSTATE_CLASS GetSessionStatus(int sessionId); // ACTIVE, DISCONNECTED

        /// <summary>
        /// The console session is counted only when countConsoleSession is true.
        /// </summary>
        int GetSessionCount(bool countConsoleSession);

        Dictionary<int, RdpSessionInfo> GetSessions();

        /// <summary>
        /// With wait true the call blocks until the operation completes; with throwIfError false
        /// failures come back as false instead of an exception.
        /// </summary>
        bool LogoffSession(int sessionId, bool wait, bool throwIfError = true);

        bool DisconnectSession(int sessionId, bool wait, bool throwIfError = true);

        bool ResetSession(int sessionId, bool wait, bool throwIfError = true);

        /// <summary>
        /// timeout is in seconds as the session message API expects; zero waits indefinitely.
        /// </summary>
        bool SendMessage(int sessionId, string title, string message, int timeout, bool wait, bool throwIfError = true);
    }



}
