/*
 * Authenticates users against a RADIUS server through RadiusClient and carries multi-step logins
 * between calls as an encrypted state key. Authenticate either answers the first step of a
 * two-secret method locally with a Pending result, or hands off to TryAuthenticate.
 * TryAuthenticate recovers the user, the first secret and the RADIUS State from the key, builds
 * the secret to send, and maps the reply to Succeeded, Pending or Failed. A process-wide running
 * mode set by SetRunningMode decides whether replies come from the network or from recordings, and
 * whether exchanges are recorded. Static Validate checks a configuration step by step, can run a
 * trial login, and collects readable errors through TryValidate.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using System.Security.Cryptography;
using System.IO;
using System.Reflection;
using System.Net.Radius;
using System.Collections.Generic;

namespace Lorsalia.Utilities.Generic
{
	public class RadiusAuthenticationLayer
	{
		/// <summary>
		/// Separates user, first secret and State value inside a state key, so GenerateKey and
		/// ParseKey must agree on it.
		/// </summary>
		private	const char		keySeperator	= '\x1B';
		/// <summary>
		/// Both flags are passed to Enpass and to Depass, so a key can only be read back with the
		/// same pair of settings.
		/// </summary>
		private const bool      use_hashing     = true;
        private const bool      use_prefix      = false;

        /// <summary>
        /// Password sends the secret alone, and Passcode sends the second-step secret alone. The
        /// two combined methods concatenate the stored first secret and the current one in the
        /// named order.
        /// </summary>
        [NeedsTranslation]
        public enum AuthMethod
        {
            Password = 0,
            Passcode = 1,
            PasswordAndPasscode = 2,
            PasscodeAndPassword = 3,
        }

        #region Public State

        /// <summary>
        /// Production talks to the server, ProductionDebug also stores every exchange, and UnitTest
        /// replays stored exchanges instead of using the network.
        /// </summary>
        [NeedsTranslation]
        public enum Mode
        {
            Production,
            ProductionDebug,
            UnitTest,
        }

        /// <summary>
        /// Static, so one running mode applies to every instance in the process.
        /// </summary>
        private static Mode st_Mode = Mode.Production;
        public static Mode RunningMode { get { return st_Mode; } }

        private static string st_LorsaliaUserName = Environment.UserName;
        public static string LorsaliaUserName { get { return st_LorsaliaUserName; } }

        /// <summary>
        /// Changes process-wide state: the mode, the reported user name and the recorder folder all
        /// affect later calls on every instance.
        /// </summary>
        public static void SetRunningMode(Mode mode, string LorsaliaUserName, string recordingFolder)
        {
            DebuggingNoTranslate.AlwaysAssert(!StringUtilities.IsNullOrWhiteSpace(LorsaliaUserName));

            st_Mode = mode;

            // The name is replaced only when it is non-blank, so a blank argument keeps the
            // previous name even if the assert does not stop execution.
            if (!StringUtilities.IsNullOrWhiteSpace(LorsaliaUserName))
                st_LorsaliaUserName = LorsaliaUserName;

            RadiusAuthenticationRecorder.Folder = recordingFolder;
        }

        #endregion

        #region Private State

        private        readonly RadiusClient radiusClient;
        private        readonly AuthMethod m_authMethod;
        private        readonly uint m_retries;
        private        readonly string m_defaultDomain;
        private        readonly bool m_sendUserDomain;

		/// <summary>
		/// Defaults to false, which makes TestConnectivity return at once and every connectivity
		/// check pass.
		/// </summary>
		public  static bool			   CanTestConnectivity = false;
        #endregion

        #region Public Interface

        public RadiusAuthenticationLayer(string hostname, ushort port, string sharedSecret, 
            AuthMethod authMethod, uint sockTimeoutSeconds, uint retries, string defaultDomain, bool sendUserDomain,
            RadiusAttributeType sendClientIpAttribute, RadiusAttributeType sendServerIpAttribute, string sendServerIpOverride)
		{
            // The host is trimmed before EncDecKey is built, so the key and the client both use
            // the same host text.
            if (hostname != null)
                hostname = hostname.Trim();

            // State keys are encrypted with the host and shared secret, so a key issued by one
            // layer only decodes in a layer configured with the same pair.
            EncDecKey = hostname + "\n" + "\x01" + "\n" + sharedSecret;

            Debugging.AlwaysAssert(UtilityError.MissingHostname, !StringUtilities.IsNullOrWhiteSpace(hostname));
			Debugging.AlwaysAssert(UtilityError.MissingSharedSecret, !StringUtilities.IsNullOrWhiteSpace(sharedSecret));

            // The socket timeout is converted from seconds to milliseconds here, for example 5
            // becomes 5000.
            radiusClient = new RadiusClient(hostname, port, 0, sharedSecret, (int)sockTimeoutSeconds * 1000, sendClientIpAttribute, sendServerIpAttribute, sendServerIpOverride);

            m_authMethod = authMethod;
            m_retries = retries;
            m_defaultDomain = defaultDomain;
            m_sendUserDomain = sendUserDomain;
        }

		private static string GenerateKey(string user, string password, object state, string encdec_key)
		{
			DebuggingNoTranslate.AlwaysAssert(!StringUtilities.IsNullOrWhiteSpace(user));
			DebuggingNoTranslate.AlwaysAssert(password != null);

			string stateValue = (state == null) ? "" : ((RadiusAttribute)state).Value;
			string s = user + keySeperator + password + keySeperator + stateValue;
			return StringUtilities.Enpass(s, encdec_key, use_hashing, use_prefix);
		}
		public static void ParseKey(string key, out string user, out string password, out RadiusAttribute state, string encdec_key)
		{
			Debugging.AlwaysAssert(UtilityError.EmptyKey, !StringUtilities.IsNullOrWhiteSpace(key));			
			key = StringUtilities.Depass(key, encdec_key, use_hashing, use_prefix);

            string[] arr = key.Split(keySeperator);
            user = arr[0];
			password = arr[1];
			string stateValue = (StringUtilities.IsNullOrWhiteSpace(arr[2])) ? null : arr[2];
			state = (StringUtilities.IsNullOrWhiteSpace(stateValue)) ? null : RadiusAttribute.NewStateAttribute(stateValue);
            
			Debugging.AlwaysAssert(UtilityError.MissingUsername, !StringUtilities.IsNullOrWhiteSpace(user));
			Debugging.AlwaysAssert(UtilityError.MissingPassword, password != null);
        }

        public AuthenticationResult Authenticate(string user, string passwordOrPasscode, string clientIp, string stateKey, bool skipAuthentication)
		{
			Debugging.AlwaysAssert(UtilityError.MissingUsername, !StringUtilities.IsNullOrWhiteSpace(user));
			// With skipAuthentication the secret may be null, because the Pending branch then
			// builds no key from it.
			if (!skipAuthentication)
				Debugging.AlwaysAssert(UtilityError.MissingPasswordOrPasscode, passwordOrPasscode != null);

            AuthenticationResult result = null;

			if (m_authMethod == AuthMethod.Password || stateKey != null)	// after first iteration it keyes shoud be different and stateKey must not be null
			{
				try
				{
                    result = TryAuthenticate(user, passwordOrPasscode, clientIp, stateKey);
				}
                catch (RadiusAuthenticationRecorder.FileNotFoundException e) // only RadiusAuthenticationLayer.Mode.UnitTest
                {
                    DebuggingNoTranslate.AlwaysAssert(st_Mode == Mode.UnitTest);
                    result = new AuthenticationResult()
                    {
                        Status = AuthenticationStatus.Failed,
                        ErrorId = AuthenticationErrorId.RadiusRecordingFileNotFound,
                        ErrorText = e.Message,
                        Exception = e,
                        LayerName = "RADIUS",
                        StepName = "RADIUS_LOGIN"
                    };
                }
                catch (Exception e)
                {
                    result = new AuthenticationResult()
                    {
                        Status = AuthenticationStatus.Failed,
                        ErrorId = AuthenticationErrorId.RadiusAnyOtherRejectReason,
                        ErrorText = e.Message,
                        Exception = e,
                        LayerName = "RADIUS",
                        StepName = "RADIUS_LOGIN"
                    };
                }
            }
			else
			{
				// First step of Passcode or a combined method: nothing is sent yet. The user and
				// this first secret are packed into a state key with no State attribute, and the
				// caller returns the key with the next secret.
				result = new AuthenticationResult()
				{
					Status = AuthenticationStatus.Pending,
					ErrorId = AuthenticationErrorId.NoError,
					LayerName = "RADIUS",
                    StepName = "RADIUS_LOGIN",
                    StateKey = skipAuthentication ? null : GenerateKey(user, passwordOrPasscode, null, EncDecKey)
                };
            }

			// Only logs; a status outside these three is returned without a trace.
			switch (result.Status)
			{
				case AuthenticationStatus.Succeeded:
				Log.TraceVerbose("RADIUS", "Authentication of user '{0}' passed.", user);
					break;
				case AuthenticationStatus.Pending:
				Log.TraceVerbose("RADIUS", "Authentication of user '{0}' pending. {1}", user, result.ErrorText);
					break;
				case AuthenticationStatus.Failed:
				Log.TraceVerbose("RADIUS", "Authentication of user '{0}' failed.{1}", user, result.ErrorText);
					break;
			}

			return result;
		}
		private AuthenticationResult TryAuthenticate(string user, string passwordOrPasscode, string clientIp, string stateKey /*could be null*/)
		{
			// With a state key, user1 and password are overwritten from the key, so password holds
			// the first-step secret rather than this call's value.
			string user1 = user; // could change if stateKey != null
			string password = passwordOrPasscode;	// could change if stateKey != null
			RadiusAttribute state = null;

			if (stateKey != null)
            {
                ParseKey(stateKey, out user1, out password, out state, EncDecKey);
				Debugging.AlwaysAssert(UtilityError.UserNameDoesNotMatch, user == user1);
            }

            // Worked example for PasswordAndPasscode: step one stores "pw", step two passes
            // "123456", and "pw123456" is sent. Password and Passcode send this call's value
            // unchanged.
            string s = passwordOrPasscode;
			switch (m_authMethod)
			{
				case AuthMethod.PasswordAndPasscode:
					s = password + s;
					break;
				case AuthMethod.PasscodeAndPassword:
					s = s + password;
					break;
			}

            // The name actually sent may differ from the caller's name depending on the domain
            // settings; the original name is still what goes into state keys.
            string userToSend = GetUserNameToSend(user);

			Stopwatch stopwatch = Stopwatch.StartNew();
			stopwatch.Start();

            // Stays "????" when a challenge carries no Reply-Message, and that is the text the
            // caller and the recording then see.
            string errorString = "????";

			RadiusPacket received;
            RadiusPacket sent;

            if (st_Mode != Mode.UnitTest)
            {
                received = radiusClient.AuthenticateUser(userToSend, s, clientIp, state, m_retries, out sent);
            }
			else // RadiusAuthenticationLayer.Mode.UnitTest
			{
                TimeSpan elapsed; string user2; string message; AuthMethod method; string defaultDomain; bool sendUserDomain;
                // In UnitTest mode the recording is looked up by the combined secret s, and the
                // other loaded values are discarded.
                RadiusAuthenticationRecorder.Load(s, out sent, out received, out elapsed, out user2, out message, out method, out defaultDomain, out sendUserDomain);
			}

			try
			{
				if (received.Type == RadiusPacketType.ACCESS_CHALLENGE)
				{
					// If several Reply-Message attributes arrive, the last one wins; NUL
					// characters are stripped. Without a new State attribute, the previous state
					// is reused.
					foreach (RadiusAttribute attribute in received.Attributes)
					{
						if (attribute.Type == RadiusAttributeType.REPLY_MESSAGE)
						{
							errorString = attribute.Value.Trim();
							errorString = errorString.Replace("\0", "");
						}
						if (attribute.Type == RadiusAttributeType.STATE)
							state = attribute;
					}

					return new AuthenticationResult()
					{
						Status = AuthenticationStatus.Pending,
						ErrorId = AuthenticationErrorId.RadiusAccessChallenge,
						ErrorText = errorString,
						LayerName = "RADIUS",
                        StepName = "RADIUS_LOGIN",
						StateKey = GenerateKey(user1, password, state, EncDecKey)
					};
				}
				else if (received.Type != RadiusPacketType.ACCESS_ACCEPT)
				{
					errorString = "RADIUS authentication failed: " + received.Type;
					AuthenticationErrorId errorId = AuthenticationErrorId.RadiusAnyOtherRejectReason;
					// Only reject and password-reject get their own error ids; any other
					// non-accept type maps to RadiusAnyOtherRejectReason.
					switch (received.Type)
					{
						case RadiusPacketType.ACCESS_REJECT:
							errorId = AuthenticationErrorId.RadiusAccessRejected;
							break;
						case RadiusPacketType.PASSWORD_REJECT:
							errorId = AuthenticationErrorId.RadiusPasswordRejected;
							break;
					}

					return new AuthenticationResult()
					{
						Status = AuthenticationStatus.Failed,
						ErrorId = errorId,
						ErrorText = errorString,
						LayerName = "RADIUS",
                        StepName = "RADIUS_LOGIN",
					};
				}
				else // received.Type == RadiusPacketType.ACCESS_ACCEPT
				{
					errorString = null;
					return new AuthenticationResult()
					{
						Status = AuthenticationStatus.Succeeded,
						ErrorId = AuthenticationErrorId.NoError,
						LayerName = "RADIUS",
                        StepName = "RADIUS_LOGIN",
					};
				}
			}
			finally
			{
                    // Runs on every outcome, including exceptions thrown while reading the reply,
                    // so ProductionDebug records each exchange that produced a packet.
                    if (st_Mode == Mode.ProductionDebug)
                        RadiusAuthenticationRecorder.Store(sent, received, stopwatch.Elapsed, userToSend, errorString, m_authMethod, m_defaultDomain,m_sendUserDomain);
			}
		}
        private string GetUserNameToSend(string userAndDomain)
        {
            string userWithoutSuffix = ActiveDirectoryHelper.GetUserName(userAndDomain);
            if (m_sendUserDomain)
            {
                if (userWithoutSuffix == userAndDomain)
                {
                    if (StringUtilities.IsNullOrWhiteSpace(m_defaultDomain))
                        return userWithoutSuffix;

                    if (m_defaultDomain.StartsWith("@"))
                        return userWithoutSuffix + m_defaultDomain;

                    return (m_defaultDomain.EndsWith("\\")) ? m_defaultDomain + userWithoutSuffix : m_defaultDomain + "\\" + userWithoutSuffix;
                }
            }
            else return userWithoutSuffix;

            return userAndDomain;
        }

		 /// <summary>
		 /// Set in the constructor before the asserts, and passed to GenerateKey and ParseKey so
		 /// both use the same secret.
		 /// </summary>
		 public string EncDecKey { get; private set; }
        #endregion

        #region Validation
        public enum ValidationError
        {
            HostNameMissing,
            UnknownHostNameType,
            NoSuchOfHost,
            CannotConnectToHost,
            SharedSecretMissing,
            PasscodeMissing,
            AccessRejected,
            PasswordRejected,
            Other,
        }

        /// <summary>
        /// Returns null on success or an error text; the ref parameter lets each check choose its
        /// error category before any exception it may throw.
        /// </summary>
        private delegate string Validator(ref ValidationError error);

        /// <summary>
        /// Returns the DNS or connectivity exception instead of throwing, or null when both succeed
        /// or the check is turned off.
        /// </summary>
        public static Exception TryTcpConnection(string hostName, ushort port, uint sockTimeoutSeconds, out IPHostEntry iPHostEntry)
        {
            iPHostEntry = null;

            try
            {
                iPHostEntry = NetworkUtilities.DnsGetHostEntry(hostName, true);
                TestConnectivity(iPHostEntry, port, sockTimeoutSeconds);
            }
            catch (Exception e)
            {
                return e;
            }

            return null;
        }

        private static void TestTcpConnectivity(IPHostEntry iPHostEntry, ushort port, uint sockTimeoutSeconds)
        {
            // Only the first resolved address is tried. A port of 0 falls back to 1812 and a
            // timeout of 0 falls back to 6 seconds.
            IPAddress ipAddress = iPHostEntry.AddressList[0];
            if (port == 0)
                port = 1812;
            if (sockTimeoutSeconds == 0)
                sockTimeoutSeconds = 6;
            using (TcpClient tcpClient = new TcpClient())
            {
                tcpClient.ReceiveTimeout = (int)sockTimeoutSeconds * 1000;
                tcpClient.SendTimeout = (int)sockTimeoutSeconds * 1000;
                tcpClient.Connect(ipAddress, port);
            }
        }
        private static void TestConnectivity(IPHostEntry iPHostEntry, ushort port, uint sockTimeoutSeconds)
        {
            if (!CanTestConnectivity)
                return;

            try
            {
                TestTcpConnectivity(iPHostEntry, port, sockTimeoutSeconds);
            }
            catch (Exception)
            {
                // The TCP attempt failed, so a small datagram is sent over UDP and a reply is
                // awaited; any exception here reaches the caller as a connectivity failure.
                using (RadiusUdpClient UdpMessaging = new RadiusUdpClient())
                {
                    int timeout = (int)sockTimeoutSeconds * 1000;
                    UdpMessaging.SetTimeout(timeout);
                    UdpMessaging.Connect(iPHostEntry.HostName, (port == 0) ? (ushort)1812 : port);
                    byte[] message = { 1, 2, 3, 4 };
                    int length = message.Length;
                    UdpMessaging.Send(message, length);
                    IPEndPoint endpoint = null;
                    var reply = UdpMessaging.Receive(ref endpoint);
                }
            }

        }

        public static Tuple<string, ValidationError>[] Validate(string hostName, ushort port, string sharedSecret, AuthMethod authMethod, uint sockTimeoutSeconds, uint retries, string defaultDomain, bool sendUserDomain, string username, string passcode, string clientIp = null, bool stopOnFirstError = true, bool test = true)
		{
			// True exactly when a username is supplied; it gates both the passcode check and the
			// trial login.
			bool skipAuthentication = !StringUtilities.IsNullOrWhiteSpace(username);

			List<Tuple<string, ValidationError>> retval = new List<Tuple<string, ValidationError>>();
			
			bool valid = true;
			
            IPHostEntry iPHostEntry = null;
			string attributeName = "HostName";
            if (hostName != null)
                hostName = hostName.Trim();
			object attributeVal = hostName;
            if (!(valid = TryValidate(attributeName, attributeVal, retval, ValidationError.HostNameMissing, delegate(ref ValidationError error) { error = ValidationError.HostNameMissing; return (StringUtilities.IsNullOrWhiteSpace(hostName)) ? "Missing RADIUS host name" : null; })) && stopOnFirstError)
				return retval.ToArray();
			
			// valid only tracks the host checks, so with stopOnFirstError false a failed host
			// check skips the later host checks, the connectivity test and the trial login, but
			// not the secret or passcode checks.
			if (valid)
			{
                if (!(valid = TryValidate(attributeName, attributeVal, retval, ValidationError.UnknownHostNameType, delegate(ref ValidationError error) { error = ValidationError.UnknownHostNameType; return (Uri.CheckHostName(hostName) == UriHostNameType.Unknown) ? "Unknown RADIUS host name type" : null; })) && stopOnFirstError)
					return retval.ToArray();
			}
			
			if (valid && test)
			{
                // The entry resolved here is reused by the connectivity test; when test is false
                // neither step runs.
                if (!(valid = TryValidate(attributeName, attributeVal, retval, ValidationError.NoSuchOfHost, delegate(ref ValidationError error) { error = ValidationError.NoSuchOfHost; iPHostEntry = NetworkUtilities.DnsGetHostEntry(hostName, true); return null; })) && stopOnFirstError)
					return retval.ToArray();
			}
			
			attributeName = "SharedSecret";
			attributeVal = sharedSecret;
            if (!TryValidate(attributeName, attributeVal, retval, ValidationError.SharedSecretMissing, delegate(ref ValidationError error) { error = ValidationError.SharedSecretMissing; return (StringUtilities.IsNullOrWhiteSpace(sharedSecret)) ? "Missing RADIUS SharedSecret" : null; }) && stopOnFirstError)
				return retval.ToArray();

			attributeName = "Passcode";
			attributeVal = passcode;
            if (skipAuthentication && !TryValidate(attributeName, attributeVal, retval, ValidationError.PasscodeMissing, delegate(ref ValidationError error) { error = ValidationError.PasscodeMissing; return (StringUtilities.IsNullOrWhiteSpace(passcode) && skipAuthentication) ? "Missing RADIUS passcode" : null; }) && stopOnFirstError)
				return retval.ToArray();

			attributeName = "HostName:Port";
			// Shown with the default port, for example host "radius1" with port 0 appears as
			// "radius1:1812".
			attributeVal = string.Format("{0}:{1}", hostName, (port == 0) ? 1812 : port);

            // The defaulted timeout also reaches the trial login below.
            if (sockTimeoutSeconds == 0)
                sockTimeoutSeconds = 6;

            if (valid && test)
            {
                if (!(valid = TryValidate(attributeName, attributeVal, retval, ValidationError.CannotConnectToHost, delegate(ref ValidationError error) { error = ValidationError.CannotConnectToHost; TestConnectivity(iPHostEntry, port, sockTimeoutSeconds); return null; })) && stopOnFirstError)
                    return retval.ToArray();
            }
			attributeName = "Authentication";
			attributeVal = string.Format("user={0}, passcode={1}", username, passcode);

			// The trial login stores an empty first secret and then sends the passcode with the
			// returned state key, so it exercises the two-step path; with Password the passcode is
			// sent alone. Any non-failed result counts as valid.
			if (valid && test && skipAuthentication && !TryValidate(attributeName, attributeVal, retval, ValidationError.CannotConnectToHost, delegate (ref ValidationError error)
		{
            // Built with the same settings being validated and without client or server IP
            // attributes, so the trial exercises exactly this configuration.
            RadiusAuthenticationLayer radiusLayer = new RadiusAuthenticationLayer(hostName, port, sharedSecret, authMethod, sockTimeoutSeconds, retries, defaultDomain, sendUserDomain, RadiusAttributeType.NONE, RadiusAttributeType.NONE, null);
				AuthenticationResult authStatus = authMethod == AuthMethod.Password ? null : radiusLayer.Authenticate(username, "", clientIp, null, false);

				authStatus = radiusLayer.Authenticate(username, passcode, clientIp, authStatus?.StateKey, false);
				if (authStatus.Status != AuthenticationStatus.Failed)
					return null;

				// The validation category follows the RADIUS failure: reject and password-reject
				// keep their own categories, and anything else, including exceptions caught by
				// Authenticate, becomes Other.
				switch (authStatus.ErrorId)
				{
					case AuthenticationErrorId.RadiusAccessRejected:
						error = Lorsalia.Utilities.Generic.RadiusAuthenticationLayer.ValidationError.AccessRejected;
						break;
					case AuthenticationErrorId.RadiusPasswordRejected:
						error = Lorsalia.Utilities.Generic.RadiusAuthenticationLayer.ValidationError.PasswordRejected;
						break;
					default:
						error = Lorsalia.Utilities.Generic.RadiusAuthenticationLayer.ValidationError.Other;
						break;
				}

				return authStatus.ErrorText;
			}))
				return retval.ToArray();

			// Returns null, not an empty array, when every check passed.
			return (retval.Count == 0) ? null : retval.ToArray();

		}
		/// <summary>
		/// The error passed in is only the default category; the validator may overwrite it through
		/// ref, and it keeps that value even if it then throws. An exception's message is used as
		/// the error text.
		/// </summary>
		private static bool TryValidate<T>(string attributeName, T attributeValue, List<Tuple<string, ValidationError>> retval, ValidationError error, Validator validator)
		{
			string errorText = null;
            try { errorText = validator(ref error); }
            catch (Exception exp) { errorText = exp.Message; }

			if (errorText != null)
			{
				// Example: "Missing RADIUS host name" for hostName null becomes "Failed to
				// validate the HostName attribute having the value '<null>': Missing RADIUS host
				// name."
				if (errorText[errorText.Length - 1] != '.')
					errorText += ".";
				errorText = string.Format("Failed to validate the {0} attribute having the value '{1}': {2}", attributeName, (attributeValue == null) ? "<null>" : attributeValue.ToString(), errorText);
				retval.Add(new Tuple<string, ValidationError>(errorText, error));
				return false;
			}

			return true;
		}
        #endregion
    }
}
