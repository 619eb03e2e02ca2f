using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Security.Principal;
using static Lorsalia.Utilities.Generic.ActiveDirectorySet;

namespace Lorsalia.Utilities.Generic
{
	public partial class ActiveDirectorySet
	{
		/// <summary>
		/// Pooled helper bound to one Pool. Dispose returns it to the pool instead of freeing the
		/// PrincipalContext; only ReleaseContext or Dispose(false) frees that.
		/// </summary>
		private class Helper : ActiveDirectoryHelper
		{
			private bool m_EnhancedDebug;
			private const int HRESULT_PASSWORD_COMPLEXITY = -2147022651;
			private const int HRESULT_INCORRECT_PASSWORD = -2147024810;
			private const int HRESULT_CANNOT_CHANGE_PASSWORD = -2147024891;
			private const int HRESULT_CONSTRAINT_VIOLATION = -2147016657;
			public ActiveDirectorySet.Pool OwnerPool { get; private set; }
			public DateTime PushedBackTime { get; private set; }
			public Helper(Pool owner_pool) : base(owner_pool.FullInfo.DnsNameLc, null, owner_pool.UserName, owner_pool.Password, owner_pool.ContextType, owner_pool.ValidationContextOptions, owner_pool.FullInfo.UseDomainController)
			{
				DebuggingNoTranslate.AlwaysAssert(owner_pool != null);
				OwnerPool = owner_pool;
				m_Disposed = false;
			}

			/// <summary>
			/// Called by Pool.Get on a helper taken from the free list, which must be in the
			/// disposed state at that point.
			/// </summary>
			public void Reserve()
			{
				DebuggingNoTranslate.AlwaysAssert(m_Disposed);
				m_Disposed = false;
			}

			public override DirectoryEntry GetDirectoryEntry()
			{
				return OwnerPool.GetDirectoryEntry();
			}

			public void ReleaseContext()
			{
				if (m_PrincipalContext != null)
				{
					m_PrincipalContext.Dispose();
					m_PrincipalContext = null;
				}
			}

			public bool Released
			{
				get
				{
					return m_PrincipalContext == null;
				}
			}

			public override void Dispose()
			{
				Dispose(true);
			}

			/// <summary>
			/// Each Get must be paired with exactly one Dispose. A second Dispose asserts and does
			/// nothing.
			/// </summary>
			protected override void Dispose(bool disposing)
			{
				if (disposing) // dispose managed resourcs
				{
					// Do not dispose PrincipalContext. Reuse the same instance - push it to Pool
					if (m_Disposed)
					{
						// Every Get() a Dispose()
						DebuggingNoTranslate.AlwaysAssert(false);
						return;
					}
					m_Disposed = true;
					OwnerPool.PushBack(this);
				}
				else // dispose unmanaged resources
				{
					ReleaseContext();
					m_Disposed = true;
				}
			}

			/// <summary>
			/// Recomputed through the owning set's lookup. Machine pools never use a UPN suffix.
			/// The lookup may resolve to no pool, but must not resolve to a different one.
			/// </summary>
			private bool UpnSuffixUsed(string username)
			{
				DebuggingNoTranslate.AlwaysAssert(OwnerPool != null);
				if (OwnerPool.ContextType != ContextType.Domain)
				{
					return false;
				}
				else
				{
					var pool = OwnerPool.Owner.LookupForPool(username, out bool upnSuffixUsed, forUserAccess : true);
					DebuggingNoTranslate.AlwaysAssert((pool == null) || (pool == OwnerPool));
					return upnSuffixUsed;
				}
			}
			public override List<ActiveDirectoryGroup> GetGroups(string username)
			{
				return OwnerPool.GetGroups(GetUserPrincipal(username, true));
			}

			public override List<ActiveDirectoryGroup> GetGroups(UserPrincipal user)
			{
				DebuggingNoTranslate.AlwaysAssert(OwnerPool != null);
				DebuggingNoTranslate.AlwaysAssert(user != null);
				return OwnerPool.GetGroups(user);
			}

			public override UserPrincipal LookupUser(string username, bool allowImplicitPrincipalName = false)
			{
				var upn = UpnSuffixUsed(username);
				return ActiveDirectorySet.LookupUser(this, username, upn, allowImplicitPrincipalName);
			}

			public override void AuthenticateUser(string user, string password, bool allowImplicitPrincipalName)
			{
				Authenticate(user, password, false, out UserPrincipal up, allowImplicitPrincipalName, debugStream: null);
				up?.Dispose();
			}

			public override List<ActiveDirectoryGroup> AuthenticateUserAndGetGroups(string user, string password, bool allowImplicitPrincipalName = false)
			{
				return Authenticate(user, password, true, out UserPrincipal up, allowImplicitPrincipalName, debugStream: null);
			}

			protected override UserPrincipal GetUserPrincipal(string user, bool allowImplicitPrincipalName)
			{
				return GetUserPrincipal(user, out bool upnSuffixUsed, allowImplicitPrincipalName);
			}

			protected UserPrincipal GetUserPrincipal(string user, out bool upnSuffixUsed, bool allowImplicitPrincipalName)
			{
				upnSuffixUsed = UpnSuffixUsed(user);
				using (Timed.Block("Authenticate.GetUserPrincipal"))
				{
					return ActiveDirectorySet.GetUserPrincipal(this, user, upnSuffixUsed, allowImplicitPrincipalName: allowImplicitPrincipalName);
				}
			}

			protected UserPrincipal GetUserPrincipal(string user, bool upnSuffixUsed, bool allowImplicitPrincipalName)
			{
				using (Timed.Block("Authenticate.GetUserPrincipal"))
				{
					return ActiveDirectorySet.GetUserPrincipal(this, user, upnSuffixUsed, allowImplicitPrincipalName: allowImplicitPrincipalName);
				}
			}

			private void DebugMessage(string format, params object[] args)
			{
				if (OwnerPool.Owner.DebugStream != null)
				{
					ActiveDirectoryHelper.AdDebugMessage(OwnerPool.Owner.DebugStream != null, OwnerPool.Owner.DebugStream, format, args);
				}
			}

			private TimeSpan? FindGrainedMaxPasswordAge(UserPrincipal p)
			{
				return GetFindGrainedAge(p, "msDS-MaximumPasswordAge");
			}

			private TimeSpan? FindGrainedMinPasswordAge(UserPrincipal p)
			{
				return GetFindGrainedAge(p, "msDS-MinimumPasswordAge");
			}

			/// <summary>
			/// Reads msDS-ResultantPSO from the user's entry. Without one, or on any error, returns
			/// null, and the caller then falls back to the domain-wide values.
			/// </summary>
			private TimeSpan? GetFindGrainedAge(UserPrincipal p, string property)
			{
				using (Timed.Block("GetFindGrainedAge"))
				{
					try
					{
						using (var searcher = new DirectorySearcher(p.GetUnderlyingObject() as DirectoryEntry))
						{
							var propertyDescriptor = "msDS-ResultantPSO";
							searcher.PropertiesToLoad.Add(propertyDescriptor);
							using (var queryResult = searcher.FindAll())
							if (queryResult.Count >= 1 && queryResult[0].Properties[propertyDescriptor].Count > 0)
							{
								var dnPso = queryResult[0].Properties[propertyDescriptor][0].ToString();
								// The PSO is bound with the pool's directory credentials when they
								// are set, otherwise with the process identity.
								using (var entryPso = new DirectoryEntry(OwnerPool.FullInfo.LdapPath + "/" + dnPso))
								{
									if (!string.IsNullOrEmpty(OwnerPool.FullInfo.UserWithDirectoryEntryAccess))
									{
										entryPso.Username = OwnerPool.FullInfo.UserWithDirectoryEntryAccess;
										entryPso.Password = OwnerPool.FullInfo.PasswordForDirectoryEntryAccess;
									}
									using (var searcherPso = new DirectorySearcher(entryPso))
									{
										searcherPso.Filter = "(objectClass=msDS-PasswordSettings)";
										searcherPso.SearchScope = SearchScope.Subtree;
										searcherPso.PropertiesToLoad.AddRange(new[] { property });

										// The attribute holds a negative count of 100-nanosecond
										// ticks; Math.Abs and division by 10,000,000 give whole
										// seconds. Example: -36,288,000,000,000 becomes 3,628,800
										// seconds, which is 42 days.
										using (var resultPso = searcherPso.FindAll())
										{
											return TimeSpan.FromSeconds(Math.Abs((long)resultPso[0].Properties[property][0]) / 10000000);
										}
									}
								}
							}
							else
								return null;
						}
					}
					catch (Exception exc)
					{
						ActiveDirectoryHelper.AdDebugMessage(true, null, "Cannot get fine-grained password policy information for {0}: {1} {2}",
							p.UserPrincipalName, exc.GetType(), exc.Message);
						return null;
					}
				}
			}

			/// <summary>
			/// MaxValue means no expiry. MinValue means the password was never set, and
			/// PasswordHasExpired reports that as expired. Otherwise the result is LastPasswordSet
			/// plus the maximum age, in UTC.
			/// </summary>
			private DateTime PasswordExpirationDate(UserPrincipal userPrincipal)
			{
				// In testing mode the fine-grained values are fetched before the early returns, so
				// that lookup runs even for accounts that return early.
				var maxPwdAge = ActiveDirectorySet.AlwaysGetFineGrainedForTesting ? FindGrainedMaxPasswordAge(userPrincipal) : null;
				var minPwdAge = ActiveDirectorySet.AlwaysGetFineGrainedForTesting ? FindGrainedMinPasswordAge(userPrincipal) : null;

				var LastPasswordSet = userPrincipal.LastPasswordSet;

				if (userPrincipal.PasswordNeverExpires)
				{
					DebugMessage("Password never expires");
					return DateTime.MaxValue;
				}

				if (!LastPasswordSet.HasValue)
				{
					DebugMessage("LastPasswordSet is null");
					return DateTime.MinValue;
				}

				maxPwdAge = ActiveDirectorySet.AlwaysGetFineGrainedForTesting ? maxPwdAge : FindGrainedMaxPasswordAge(userPrincipal);
				minPwdAge = ActiveDirectorySet.AlwaysGetFineGrainedForTesting ? minPwdAge : FindGrainedMinPasswordAge(userPrincipal);

				DebugMessage($"LastPasswordSet = {LastPasswordSet}");
				DebugMessage($"MaxPasswordAgeDays (AD) = {OwnerPool.FullInfo.MaxPasswordAgeDays}");
				DebugMessage($"MaxPasswordAgeDays (Fine) = {maxPwdAge?.TotalDays.ToString() ?? "n/a"}");
				DebugMessage($"MinPasswordAgeDays (AD) = {OwnerPool.FullInfo.MinPasswordAgeDays}");
				DebugMessage($"MinPasswordAgeDays (Fine) = {minPwdAge?.TotalDays.ToString() ?? "n/a"}");

				// A fine-grained age, when present, overrides the domain age. An age of 0 or less,
				// or of 7300 days or more, counts as no expiry. Example: a password set on day D
				// with a 42-day age expires on D+42.
				double maxPwdAgeDays = maxPwdAge == null ? OwnerPool.FullInfo.MaxPasswordAgeDays : maxPwdAge.Value.TotalDays;
				if (0 < maxPwdAgeDays && maxPwdAgeDays < 7300)
				{
					var PasswordExpirationDate = ((DateTime)LastPasswordSet).AddDays(maxPwdAgeDays).ToUniversalTime();

					DebugMessage("PasswordExpirationDate: {0}", PasswordExpirationDate);
					return PasswordExpirationDate;
				}
				else
				{
					DebugMessage("Expires far in the future");
					return DateTime.MaxValue;
				}
			}

			/// <summary>
			/// Compares against UTC, matching the UTC value that PasswordExpirationDate returns.
			/// </summary>
			private bool PasswordHasExpired(UserPrincipal userPrincipal, DateTime expirationDate)
			{
				return DateTime.UtcNow > expirationDate;
			}

			protected override List<ActiveDirectoryGroup> Authenticate(string user, string password, bool returnGroups, out UserPrincipal upOut, bool allowImplicitPrincipalName, System.IO.TextWriter debugStream = null)
			{
				return Authenticate(user, password, returnGroups, out upOut, allowImplicitPrincipalName, out DateTime _, debugStream);
			}

			protected override List<ActiveDirectoryGroup> Authenticate(string user, string password, bool returnGroups, out UserPrincipal upOut, bool allowImplicitPrincipalName, out DateTime passwordExpiration, System.IO.TextWriter debugStream = null)
			{
				return AuthenticateValidateLast(user, password, returnGroups, out upOut, allowImplicitPrincipalName, out passwordExpiration, debugStream);
			}

			private void EnhancedDebugMsg(System.IO.TextWriter wr, string fmt, params object[] args)
			{
				ActiveDirectoryHelper.AdDebugMessage(m_EnhancedDebug, wr ?? Console.Out, fmt, args);
			}

			/// <summary>
			/// Checks run in this order. Account expiry comes first, then an expired password that
			/// cannot be changed, then credential validation. Only after a failed validation is the
			/// refreshed account checked for lockout, bad password, disabled, must-change and
			/// expired, in that order. Anything else is reported as unknown.
			/// AuthenticationOptions.ValidateOnly turns all these checks off and reports no expiry.
			/// </summary>
			private List<ActiveDirectoryGroup> AuthenticateValidateLast(string user, string password, bool returnGroups, out UserPrincipal upOut, bool allowImplicitPrincipalName, out DateTime passwordExpiration, System.IO.TextWriter debugStream = null)
			{
				ExceptionGenerator.ConditionalThrow("AuthenticateValidateLast1");
				m_EnhancedDebug = ActiveDirectorySet.EnhancedDebug || ActiveDirectorySet.AuthenticationDebugEnabled || (debugStream != null);
				using (Timed.Block("AuthenticateValidateLast"))
				{
					EnhancedDebugMsg(debugStream, "Attempt to authenticate " + user + " in domain " + OwnerPool.FullInfo.DnsName);

					List<ActiveDirectoryGroup> groups = null;
					passwordExpiration = DateTime.MaxValue;
					try
					{
						// The password-change failures below pass pwdEx (false), where all other
						// failures pass actLocked (true).
						bool pwdEx = false;
						bool actLocked = true;
						ExceptionGenerator.ConditionalThrow("AuthenticateValidateLast2");
						bool upnSuffixUsed = false;
						using (Timed.Block("AuthenticateValidateLast.GetUserPrincipal"))
						{
							try
							{
								ExceptionGenerator.ConditionalThrow("AuthenticateValidateLast3");
								upOut = GetUserPrincipal(user, out upnSuffixUsed, allowImplicitPrincipalName);
							}
							catch (Exception excp)
							{
								EnhancedDebugMsg(debugStream, "Cannot find: {0}; {1}; {2}", user, upnSuffixUsed, excp.Message);
								throw;
							}
						}
						var userPrincipal = upOut;

						using (Timed.Block("AuthenticateValidateLast.PasswordExpirationDate"))
						{
							passwordExpiration = PasswordExpirationDate(userPrincipal);
						}

						if (m_EnhancedDebug)
						{
							EnhancedDebugMsg(debugStream, "AuthenticationOptions: {0}", OwnerPool.AuthenticationProcessesOptions);
							EnhancedDebugMsg(debugStream, "Authenticate: {0}", user);
							EnhancedDebugMsg(debugStream, "AccountExpirationDate: {0}", userPrincipal.AccountExpirationDate);
							EnhancedDebugMsg(debugStream, "PasswordExpiration: {0}", passwordExpiration);
							EnhancedDebugMsg(debugStream, "PasswordHasExpired: {0}", PasswordHasExpired(userPrincipal, passwordExpiration));
							EnhancedDebugMsg(debugStream, "PasswordNeverExpires: {0}", userPrincipal.PasswordNeverExpires);
							EnhancedDebugMsg(debugStream, "LastPasswordSet: {0}", userPrincipal.LastPasswordSet);
							EnhancedDebugMsg(debugStream, "LastBadPasswordAttempt: {0}", userPrincipal.LastBadPasswordAttempt);
							EnhancedDebugMsg(debugStream, "IsAccountLockedOut: {0}", userPrincipal.IsAccountLockedOut());
							EnhancedDebugMsg(debugStream, "AccountLockoutTime {0}", userPrincipal.AccountLockoutTime);
							EnhancedDebugMsg(debugStream, "MaxPasswordAgeDays: {0}", OwnerPool.FullInfo.MaxPasswordAgeDays);
							EnhancedDebugMsg(debugStream, "MinPasswordAgeDays: {0}", OwnerPool.FullInfo.MinPasswordAgeDays);
							EnhancedDebugMsg(debugStream, "Enabled {0}", userPrincipal.Enabled);
						}

						var tryCredentialsFirst = OwnerPool.AuthenticationProcessesOptions.HasFlag(AuthenticationOptions.ValidateOnly);

						bool doPreValidateOnlyChecksAccExp = !tryCredentialsFirst;
						bool doPreValidateOnlyChecksPasCan = !tryCredentialsFirst;
						bool doPreValidateOnlyChecksPasMus = !tryCredentialsFirst;
						bool doPreValidateOnlyChecksLock = !tryCredentialsFirst;
						bool doPreValidateOnlyChecksBadPw = !tryCredentialsFirst;
						bool doPostValidateOnlyChecksDisab = !tryCredentialsFirst;
						bool doPostValidateOnlyChecksPasExp = !tryCredentialsFirst;

						if (tryCredentialsFirst)
						{
							// In ValidateOnly mode no expiry is reported, whatever
							// PasswordExpirationDate computed.
							passwordExpiration = DateTime.MaxValue;
						}

						if (doPreValidateOnlyChecksAccExp)
						{
							using (Timed.Block("AuthenticateValidateLast.AccountExpirationDate"))
							{
								if (userPrincipal.AccountExpirationDate != null)
								{
									DateTime now = DateTime.UtcNow;

									DateTime? expDate = userPrincipal.AccountExpirationDate;
									if (now > expDate)
									{
										EnhancedDebugMsg(debugStream, "Do not authenticate because account is expired");
										throw new AuthenticationException($"The account '{user}' is expired.", actLocked, AuthenticationErrorId.UserAccountExpired);
									}
								}
							}
						}
						if (doPreValidateOnlyChecksPasCan && PasswordHasExpired(userPrincipal, passwordExpiration) && userPrincipal.UserCannotChangePassword)
						{
							EnhancedDebugMsg(debugStream, "Do not authenticate because password expired and cannot be changed");
							throw new AuthenticationException($"The password of the user '{user}' cannot be changed.", actLocked, AuthenticationErrorId.UserCannotChangePassword);
						}
						// The test password skips credential validation entirely.
						if (password == ActiveDirectorySet.DUMMY_PASSWORD_FOR_AUTHENTICATION_TESTING)
						{
							return returnGroups ? OwnerPool.GetGroups(userPrincipal) : null;
						}
						else if (string.IsNullOrEmpty(password))
						{
							// An empty password is refused here and never reaches
							// ValidateCredentials.
							EnhancedDebugMsg(debugStream, "Validate credentials failed - Invalid password (empty string) ");
							throw new AuthenticationException($"Invalid password.", actLocked, AuthenticationErrorId.InvalidPassword);
						}
						else
						{
							bool validated;
							using (Timed.Block("AuthenticateValidateLast.ValidateCredentials"))
							{
								try
								{
									// Uses the pool's context options. A
									// DirectoryOperationException becomes StrongAuthRequired only
									// when its message contains "Strong authentication"; all other
									// exceptions reach the outer handlers.
									validated = ValidateCredentials(userPrincipal, password, OwnerPool.ValidationContextOptions, m_EnhancedDebug, debugStream);
								}
								catch (System.DirectoryServices.Protocols.DirectoryOperationException exc) when (exc.Message.Contains("Strong authentication"))
								{
									// ValidateCredentials fails with a DirectoryOperationException if strong stuff needed
									throw new AuthenticationException($"Strong authentication required.", actLocked, AuthenticationErrorId.StrongAuthRequired, exc);
								}
								if (validated)
								{
									EnhancedDebugMsg(debugStream, "AuthenticateValidateLast: ValidateCredentials succeeded");
									// Even a successful validation is refused when LastPasswordSet
									// is null and the password can expire.
									if (doPreValidateOnlyChecksPasMus && !userPrincipal.PasswordNeverExpires)
									{
										var lastPasswordSet = userPrincipal.LastPasswordSet;
										if (lastPasswordSet == null)
										{
											EnhancedDebugMsg(debugStream, "ValidateCredentials succeeded but password must be changed");
											throw new AuthenticationException($"The password of the user '{user}' must be changed next login.", pwdEx, AuthenticationErrorId.PasswordMustBeChangedNextLogin);
										}
									}
									if (returnGroups)
									{
										groups = OwnerPool.GetGroups(userPrincipal);
									}
									// A successful validation overrides an expiry date in the
									// past, so callers see no expiry.
									if (passwordExpiration < DateTime.UtcNow)
									{
										EnhancedDebugMsg(debugStream, "**** password seems to have expired ... but ... authentication succeeded");
										passwordExpiration = DateTime.MaxValue;
									}
									return groups;
								}
							}
						}
						EnhancedDebugMsg(debugStream, "Validate credentials failed");
						// The principal is fetched again so that lockout and bad-password data
						// reflect the failed attempt. The caller receives this refreshed copy
						// through upOut.
						var refreshed = GetUserPrincipal(user, upnSuffixUsed, allowImplicitPrincipalName);
						// We return refreshed so that the called can look at refreshed.BadPasswordAttempt etc.
						upOut = refreshed;
						if (m_EnhancedDebug)
						{
							EnhancedDebugMsg(debugStream, "Updates to the user after the failed authentication");
							EnhancedDebugMsg(debugStream, "LastPasswordSet: {0}", refreshed.LastPasswordSet);
							EnhancedDebugMsg(debugStream, "LastBadPasswordAttempt: {0}", refreshed.LastBadPasswordAttempt);
							EnhancedDebugMsg(debugStream, "IsAccountLockedOut: {0}", refreshed.IsAccountLockedOut());
							EnhancedDebugMsg(debugStream, "AccountLockoutTime: {0}", refreshed.AccountLockoutTime);
						}
						if (doPreValidateOnlyChecksLock && refreshed.IsAccountLockedOut())
						{
							EnhancedDebugMsg(debugStream, "Validate credentials failed - AccountLockoutTime");
							throw new AuthenticationException($"The account '{user}' is locked out.", actLocked, AuthenticationErrorId.UserAccountLockedout);
						}
						if (doPreValidateOnlyChecksBadPw)
						{
							// A change in LastBadPasswordAttempt between the two reads shows that
							// this attempt counted as a bad password.
							var badPasswordAttempt = userPrincipal.LastBadPasswordAttempt;
							var refreshedBadPasswordAttempt = refreshed.LastBadPasswordAttempt;
							if (badPasswordAttempt != refreshedBadPasswordAttempt)
							{
								EnhancedDebugMsg(debugStream, "Validate credentials failed - Invalid password");
								throw new AuthenticationException($"Invalid password.", actLocked, AuthenticationErrorId.InvalidPassword);
							}
						}
						// The disabled state is read from the principal fetched before validation.
						var isEnabled = userPrincipal.Enabled;
						if (doPostValidateOnlyChecksDisab && isEnabled != null)
						{
							if (isEnabled == false)
							{
								EnhancedDebugMsg(debugStream, "Validate credentials failed - Disabled");
								throw new AuthenticationException($"The account '{user}' is disabled.", actLocked, AuthenticationErrorId.UserAccountDisabled);
							}
						}
						if (doPreValidateOnlyChecksPasMus)
						{
							var lastPasswordSet = userPrincipal.LastPasswordSet;
							if (lastPasswordSet == null)
							{
								EnhancedDebugMsg(debugStream, "Validate credentials failed - must be changed next login");
								// The semantics of "expired with changeable password are too different from "must be changed
								throw new AuthenticationException($"The password of the user '{user}' must be changed next login.", pwdEx, AuthenticationErrorId.PasswordMustBeChangedNextLogin);
							}
						}
						using (Timed.Block("AuthenticateValidateLast.PasswordHasExpired"))
						{
							EnhancedDebugMsg(debugStream, "Validate credentials failed - expired");
							if (doPostValidateOnlyChecksPasExp)
							{
								var lastPasswordSet = userPrincipal.LastPasswordSet;
								if (lastPasswordSet != null && PasswordHasExpired(userPrincipal, passwordExpiration))
								{
									throw new AuthenticationException($"The password of the user '{user}' is expired.", pwdEx, AuthenticationErrorId.PasswordExpired);
								}
							}
						}
						EnhancedDebugMsg(debugStream, "Validate credentials failed - don't know why");
						// Reached only when no specific reason matched.
						throw new AuthenticationException($"User '{user}' not authenticated due to an account restriction (e.g. Permitted Hours). Alternatively there are insufficient permissions to perform the authentication or different Context options must be used.", actLocked, AuthenticationErrorId.UnknownUserAuthenticationFailureReason);
					}
					catch (AuthenticationException exc)
					{
						Log.TraceWarning(AD_TRACE, "User '{0}' authentication failed. {1}", user, exc.Message);
						throw;
					}
					catch (Exception exc)
					{
						Log.TraceWarning(AD_TRACE, "Unable to authenticate user '{0}'. {1}", user, exc.Message);
						// Anything other than AuthenticationException is wrapped, and the original
						// is kept as the inner exception.
						throw new AuthenticationException($"Unable to authenticate user '{user}'.", exc);
					}
				}
			}

			/// <summary>
			/// Returns only the first value of a multi-valued attribute, and null when the
			/// attribute is missing.
			/// </summary>
			private string GetProperty(UserPrincipal up, string sPropertyName)
			{
				var de = up.GetUnderlyingObject() as DirectoryEntry;
				if (de.Properties.Contains(sPropertyName))
				{
					return de.Properties[sPropertyName][0].ToString();
				}
				return null;
			}

			/// <summary>
			/// With a null password, the user is only looked up, not authenticated. Authentication
			/// failures come back as a result, not an exception: Failed when NoNextStepAvailable is
			/// set, otherwise Pending with a fresh StateKey. Other exceptions propagate.
			/// </summary>
			public override AuthenticationResult GetUserAuthenticationInformation(string user, string password, bool getGroupsToo, List<string> adAttributesOfInterest, bool allowImplicitPrincipalName, bool skipChangePassword, System.IO.TextWriter debugStream = null)
			{
				AuthenticationResult result = null;
				using (Timed.Block("GetUserAuthenticationInformation"))
				{
					try
					{
						UserPrincipal foundUser;
						List<ActiveDirectoryGroup> groups = null;
						DateTime passwordExpirationDate = DateTime.MaxValue;
						if (password != null)
						{
							groups = Authenticate(user, password, returnGroups: getGroupsToo, out foundUser, allowImplicitPrincipalName, out passwordExpirationDate, debugStream: debugStream);
						}
						else
						{
							// Without a password, groups are always loaded, whatever getGroupsToo
							// says.
							foundUser = GetUserPrincipal(user, allowImplicitPrincipalName);
							passwordExpirationDate = PasswordExpirationDate(foundUser);
							groups = GetGroups(foundUser);
						}
						var details = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
						if (adAttributesOfInterest != null)
						{
							foreach (var attrName in adAttributesOfInterest)
							{
								details[attrName] = GetProperty(foundUser, attrName);
								ActiveDirectoryHelper.AdDebugMessage(debugStream != null, debugStream, "AttributeOfInterest " + attrName + " => " + details[attrName]);
							}
						}
						bool? canChangePassword = null;
						if (!skipChangePassword) // For performance issues - For AD Auth Interceptor
						{
							canChangePassword = !foundUser.UserCannotChangePassword;
						}
						int? days = null;
						if (passwordExpirationDate != DateTime.MaxValue)
						{
							// Whole days, rounded up. 1.2 days left gives 2, and an expiry half a
							// day ago gives 0.
							days = (int)Math.Ceiling((passwordExpirationDate - DateTime.UtcNow).TotalDays);
						}
						result = new AuthenticationResult
						{
							Status = AuthenticationStatus.Succeeded,
							ErrorId = AuthenticationErrorId.NoError,
							ErrorText = null,
							User = new ActiveDirectoryUser
							{
								DownLevelLogonName = OwnerPool.FullInfo.NetBiosName + "\\" + foundUser.SamAccountName,
								DnsDomainName = OwnerPool.FullInfo.DnsName,
								NetBiosDomainName = OwnerPool.FullInfo.NetBiosName,
								AccountName = foundUser.SamAccountName,
								UserPrincipalName = ActiveDirectoryEx.GetStdLoginName(foundUser, allowImplicitPrincipalName),
								PersonName = foundUser.Name,
								DistinguishedUserName = foundUser.DistinguishedName,
								CanonicalName = CanonicalName(foundUser),
								CanChangePassword = canChangePassword,
								PasswordDaysLeft = days,
								PasswordExpiration = passwordExpirationDate == DateTime.MaxValue ? null : (DateTime?)passwordExpirationDate,
								Groups = groups,
								AdAttributesOfInterest = details,
							}
						};
					}
					catch (AuthenticationException exc)
					{
						string msg = exc.Message;
						// Only internal errors get the inner exception's message appended.
						if (exc.ErrorId == AuthenticationErrorId.InternalError && exc.InnerException != null)
						{
							msg += " --- " + exc.InnerException.Message;
						}
						// Expired and must-change errors get the MUST_CHANGE_PASSWORD step; all
						// others get an empty step name.
						result = new AuthenticationResult
						{
							Status = exc.NoNextStepAvailable ? AuthenticationStatus.Failed : AuthenticationStatus.Pending,
							StateKey = exc.NoNextStepAvailable ? null : Guid.NewGuid().ToString(),
							ErrorId = exc.ErrorId,
							ErrorText = msg,
							LayerName = ActiveDirectorySet.AD_TRACE,
							StepName = exc.ErrorId == AuthenticationErrorId.PasswordExpired || exc.ErrorId == AuthenticationErrorId.PasswordMustBeChangedNextLogin ? "MUST_CHANGE_PASSWORD" : "",
							MinimumPasswordLength = OwnerPool.FullInfo.MinPasswordLength,
							User = null,
							Exception = exc
						};
					}
					catch (Exception exc)
					{
						Log.TraceWarning(AD_TRACE, "Failed to get information about the user '{0}'. {1}", user, exc.Message);
						throw;
					}
					Log.TraceVerbose(AD_TRACE, "Retrieved information about the user '{0}'", user);
					return result;
				}
			}

			// Based on this code
			// https://www.codeproject.com/Articles/18102/Howto-Almost-Everything-In-Active-Directory-via-C
			// It provides descriptive error codes
			public override AuthenticationResult ChangePassword(string user, string oldPassword, string newPassword)
			{
				// Every failure ends as a Pending result with a MUST_CHANGE_PASSWORD step and a
				// fresh StateKey, so the caller can retry. AuthenticationException keeps its own
				// id. Other exceptions are mapped by their inner HResult through
				// s_ChangePasswordErrorMap when EC_CHANGE_PASSWORD_HANDLE_KNOWN_ERRORS allows it
				// (default true). Anything unmapped becomes FailedToChangePasswordUnknownReason.
				bool checkErrorEnvUseCache = ActiveDirectorySet.CheckErrorEnvUseCache;

				bool checkErrors = EnvironmentVariableUtils.GetSystemEnvironmentVariable("EC_CHANGE_PASSWORD_HANDLE_KNOWN_ERRORS", true, checkErrorEnvUseCache);
				Exception ioe = null;
				string msg = null;
				AuthenticationErrorId tpid;
				AuthenticationResult result;
				try
				{
					var user2 = GetUserPrincipal(user, allowImplicitPrincipalName: false);
					user2.ChangePassword(oldPassword, newPassword);
					tpid = AuthenticationErrorId.NoError;
				}
				catch (AuthenticationException exc)
				{
					ioe = exc;
					tpid = exc.ErrorId;
					msg = exc.Message;
				}
				catch (Exception exc) when (checkErrors && s_ChangePasswordErrorMap.ContainsKey(exc.InnerException?.HResult ?? -1))
				{
					// The error id comes from the inner exception, because that is where the
					// matching HResult was found.
					ioe = exc.InnerException;
					tpid = s_ChangePasswordErrorMap[ioe.HResult];
					msg = ioe.Message;
				}
				catch (Exception exc)
				{
					ioe = exc.InnerException ?? exc;
					msg = exc.InnerException?.Message ?? exc.Message;
					tpid = AuthenticationErrorId.FailedToChangePasswordUnknownReason;
				}
				result = new AuthenticationResult
				{
					Status = AuthenticationStatus.Succeeded,
					ErrorId = tpid,
					ErrorText = msg
				};
				if (tpid != AuthenticationErrorId.NoError)
				{
					result.Status = AuthenticationStatus.Pending;
					result.StateKey = Guid.NewGuid().ToString();
					result.LayerName = ActiveDirectorySet.AD_TRACE;
					result.StepName = "MUST_CHANGE_PASSWORD";
					result.MinimumPasswordLength = OwnerPool.FullInfo.MinPasswordLength;
				}
				if (tpid == AuthenticationErrorId.NoError)
				{
					Log.TraceVerbose(AD_TRACE, "User '{0}' successful changed password", user);
				}
				else
				{
					Log.TraceWarning(AD_TRACE, $"User '{user}' password change failed: {result.ErrorId}. Hresult={ioe?.HResult}. {ioe?.Message}");
				}
				return result;
			}

			/// <summary>
			/// Sets the password. With expirePasswordNow it also clears PasswordNeverExpires and
			/// expires the password; Save runs only in that branch.
			/// </summary>
			public override void ResetPasswordForUnitTesting(string user, string newPassword, bool expirePasswordNow)
			{
				var u = GetUserPrincipal(user, allowImplicitPrincipalName: true);
				u.SetPassword(newPassword);
				if (expirePasswordNow)
				{
					u.PasswordNeverExpires = false;
					u.ExpirePasswordNow();
					u.Save();
				}
			}

			public override SearchResultCollection Search(DirectorySearcher searcher)
			{
				DebuggingNoTranslate.AlwaysAssert(OwnerPool != null);
				return OwnerPool.Search(searcher);
			}

			/// <summary>
			/// Keyed by the HResult of the inner exception that reaches ChangePassword's catch.
			/// </summary>
			private static Dictionary<int, AuthenticationErrorId> s_ChangePasswordErrorMap = new Dictionary<int, AuthenticationErrorId>()
			{
				// 0x80070005        Description: Access is denied.
				{ HRESULT_CANNOT_CHANGE_PASSWORD, AuthenticationErrorId.UserCannotChangePassword },
				// 0x80070546        Description: Logon failure: unknown user name or bad password.
				{ HRESULT_INCORRECT_PASSWORD, AuthenticationErrorId.InvalidPassword },
				{ HRESULT_PASSWORD_COMPLEXITY, AuthenticationErrorId.FailedToChangePassword },
				{ HRESULT_CONSTRAINT_VIOLATION, AuthenticationErrorId.FailedToChangePasswordConstraintViolation },
			};
		}
	}
}
