using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Text.RegularExpressions;

namespace Lorsalia.Utilities.Generic
{
	public partial class ActiveDirectorySet
	{
		/// <summary>
		/// Registers one domain and its pool. Returns false only when ignoreDuplicates is set and
		/// the domain, or its NetBIOS name, is already registered. Every other failure reaches the
		/// caller through SafeCall as AuthenticationException or TranslationException.
		/// </summary>
		public bool Add(string domain,
			string userName = null,
			string password = null,
			bool secured = true,
			bool ignoreDuplicates = false,
			string[] nonStandardUpnSuffixes = null,
			ContextOptions validationContextOptions = ContextOptions.Negotiate,
			AuthenticationOptions authenticationOptions = AuthenticationOptions.None,
			FullDomainInfo fullDomainInfo = null,
			Action<string, Exception> errorHandler = null)
		{
			DebuggingNoTranslate.AlwaysAssert(!string.IsNullOrWhiteSpace(domain));
			// Credentials come as a pair. A user name with a null password fails this check, and
			// so does a password without a user name. An empty password with a user name passes.
			DebuggingNoTranslate.AlwaysAssert(string.IsNullOrWhiteSpace(userName) == (password == null));
			return SafeCall
			(
				() => AddDomain(domain, userName, password, secured, ignoreDuplicates: ignoreDuplicates, nonStandardUpnSuffixes: nonStandardUpnSuffixes, validationContextOptions: validationContextOptions, authenticationOptions: authenticationOptions, fullDomainInfo: fullDomainInfo, errorHandler: errorHandler),
				e =>
				{
					// Operational and strong-auth COM errors are rethrown with their own error
					// ids. Anything else falls through to the generic message below.
					CheckDomainNotOperationalError(e, domain);
					return $"Unable to add domain '{domain}'.";
				}
			);
		}

		/// <summary>
		/// Walks the InnerException chain and throws on the first COMException with a recognized
		/// HResult. When nothing matches it returns normally, so callers must still rethrow or wrap
		/// the original exception.
		/// </summary>
		private static void CheckDomainNotOperationalError(Exception e, string domain)
		{
			DebuggingNoTranslate.AlwaysAssert(e != null);
			var ce = e as System.Runtime.InteropServices.COMException;
			if ((ce) != null)
			{
				// Operations Error:    0x8007203a	  -2147016646	ERROR_DS_OPERATIONS_ERROR	An operations error occurred. 	0x207a	8314
				if (ce.HResult == -2147016646)
				{
					throw new AuthenticationException($"Domain '{domain}' is not operational.", true, AuthenticationErrorId.DomainNotOperational, e);
				}
				// A more secure authentication method is required for this domain
				if (ce.HResult == -2147016664)
				{
					throw new AuthenticationException($"A more secure authentication method is required for this domain '{domain}'", true, AuthenticationErrorId.StrongAuthRequired, e);
				}
			}
			if (e.InnerException != null)
			{
				CheckDomainNotOperationalError(e.InnerException, domain);
			}
		}

		public ActiveDirectoryHelper GetHelper(string domainQualifiedNameOrDomainName, bool forUserAccess = false, System.IO.TextWriter debugStream = null)
		{
			DebuggingNoTranslate.AlwaysAssert(!string.IsNullOrWhiteSpace(domainQualifiedNameOrDomainName));
			return SafeCall
			(
				() =>
				{
					var r = GetHelper(domainQualifiedNameOrDomainName, out bool upnSuffixUsed, forUserAccess, debugStream);
					return r;
				},
				e => $"Unable to provide a helper to access the user '{domainQualifiedNameOrDomainName}'."
			);
		}

		public static ActiveDirectoryHelper GetHelper(PrincipalContext ctx)
		{
			var name = ctx.Name;
			name = name.IsNullOrWhiteSpace() ? "" : name.ToLower();
			// Keeps one set per lowercased context name in a static map. Nothing here removes
			// entries, so these sets live as long as the process. A context with a blank name
			// shares the "" entry.
			lock (s_SinglePoolSets)
			{
				if (!s_SinglePoolSets.TryGetValue(name, out ActiveDirectorySet adSet))
				{
					adSet = new ActiveDirectorySet(ctx);
					s_SinglePoolSets.Add(name, adSet);
				}
				// Sets created here hold exactly one pool, added by the private PrincipalContext
				// constructor.
				return adSet.m_Pools[0].Get();
			}
		}

		private void CheckDisposed()
		{
			if (m_Disposed)
			{
				throw new ObjectDisposedException("ActiveDirectorySet");
			}
		}

		/// <summary>
		/// CheckDisposed runs before the delegate, so a disposed set throws ObjectDisposedException
		/// unwrapped. AuthenticationException and TranslationException pass through unchanged. All
		/// other exceptions are wrapped with the caller's message and kept as the inner exception.
		/// </summary>
		private RT SafeCall<RT>(Func<RT> todo, Func<Exception, string> error)
		{
			CheckDisposed();
			try
			{
				return todo();
			}
			catch (AuthenticationException) // Same exception - no need to change it.
			{
				throw;
			}
			catch (TranslationException) // Same exception - no need to change it.
			{
				throw;
			}
			catch (Exception e)
			{
				throw new AuthenticationException(error(e), e);
			}
		}

		public UserPrincipal GetUserPrincipal(string domainQualifiedUserName, bool allowImplicitPrincipalName)
		{
			DebuggingNoTranslate.AlwaysAssert(!string.IsNullOrWhiteSpace(domainQualifiedUserName));
			return SafeCall
			(
				() =>
				{
					// Disposing the helper returns it to its pool, so the principal is read before
					// the using block ends.
					using (var helper = GetPool(domainQualifiedUserName, out bool upnSuffixUsed, forUserAccess: true).Get())
					{
						return GetUserPrincipal(helper, domainQualifiedUserName, upnSuffixUsed, allowImplicitPrincipalName);
					}
				},
				e => $"Unable to the UserPrincipal instance of the user '{domainQualifiedUserName}'."
			);
		}

		public List<string> GetGroupDistinguishedNames(string domainQualifiedUserName)
		{
			DebuggingNoTranslate.AlwaysAssert(!string.IsNullOrWhiteSpace(domainQualifiedUserName));
			return SafeCall
			(
				() =>
				{
					using (var helper = GetPool(domainQualifiedUserName, out bool upnSuffixUsed, forUserAccess: true).Get())
					{
						return helper.GetGroupDistinguishedNames(domainQualifiedUserName);
					}
				},
				e => $"Unable to get the list of groups of the user '{domainQualifiedUserName}'."
			);
		}

		public List<string> GetGroupNames(string domainQualifiedUserName)
		{
			DebuggingNoTranslate.AlwaysAssert(!string.IsNullOrWhiteSpace(domainQualifiedUserName));
			return SafeCall
			(
				() =>
				{
					using (var helper = GetPool(domainQualifiedUserName, out bool upnSuffixUsed, forUserAccess: true).Get())
					{
						return helper.GetGroupNames(domainQualifiedUserName);
					}
				},
				e => $"Unable to get the list of groups of the user '{domainQualifiedUserName}'."
			);
		}

		public string GetCanonicalUserName(string domainQualifiedUserName, bool allowImplicitPrincipalName = false)
		{
			DebuggingNoTranslate.AlwaysAssert(!string.IsNullOrWhiteSpace(domainQualifiedUserName));
			return SafeCall
			(
				() => GetCanonicalUserName2(domainQualifiedUserName, allowImplicitPrincipalName),
				e => $"Unable to provide a canonical user name for user '{domainQualifiedUserName}'."
			);
		}

		/// <summary>
		/// Used for non-domain contexts. The pool is not added to any name map, so name lookups
		/// never find it; GetHelper(PrincipalContext) reaches it as m_Pools[0].
		/// </summary>
		private bool AddDomain(PrincipalContext principalContext)
		{
			var pool = new Pool(this, principalContext.Name);
			m_Pools.Add(pool);
			return true;
		}

		private bool AddDomain(string domain,
			string userName = null,
			string password = null,
			bool secured = true,
			bool retrying = false,
			bool ignoreDuplicates = false,
			string[] nonStandardUpnSuffixes = null,
			ContextOptions validationContextOptions = ContextOptions.Negotiate,
			AuthenticationOptions authenticationOptions = AuthenticationOptions.None,
			FullDomainInfo fullDomainInfo = null,
			Action<string, Exception> errorHandler = null
			)
		{
			try
			{
				// A supplied FullDomainInfo skips the directory query entirely.
				var fullInfo = fullDomainInfo ?? FullDomainInfo.GetFullDomainInfo(domain, userName, password, secured);
				if (!fullInfo.DomainFound)
				{
					var exc = new AuthenticationException($"Domain not found '{domain}'.", true, AuthenticationErrorId.NoSuchDomain, fullInfo.Exception);
					errorHandler?.Invoke(exc.Message, exc);
					throw exc;
				}
				// A domain that was found but lacks basic configuration is reported with the
				// bad-password message.
				if (!fullInfo.HaveBasicConfiguration)
				{
					var exc = new TranslationException(TranslatableMessage.Create(UtilityException.ActiveDirectoryBadPassword, domain));
					errorHandler?.Invoke($"Do not have basic configuration when connecting to '{domain}' with user {userName}.", exc);
					throw exc;
				}
				// All duplicate checks run under the m_Pools lock and before the first map
				// insertion, so a rejected domain leaves no partial entries behind.
				lock (m_Pools)
				{
					// The keys are the lowercased DNS and NetBIOS names, and one map holds both
					// kinds.
					if (m_PoolsByDomainName.ContainsKey(fullInfo.DnsNameLc))
					{
						if (ignoreDuplicates)
						{
							return false;
						}
						var exc = new AuthenticationException($"Duplicate DNS domain name '{fullInfo.DnsName}'.", true, AuthenticationErrorId.DuplicateDomain);
						errorHandler?.Invoke($"Unable to connect to '{domain}' with user {userName}.", exc);
						throw exc;
					}
					// The pool uses the groups cache only when the refresh timer exists, that is,
					// when the set was built with a nonzero refresh frequency.
					var pool = new Pool(this, fullInfo, userName, password, secured, m_GroupsCacheRefreshTimer != null, nonStandardUpnSuffixes, validationContextOptions, authenticationOptions);
					if (m_PoolsByDomainName.ContainsKey(fullInfo.NetBiosNameLc))
					{
						if (ignoreDuplicates)
						{
							return false;
						}
						var exc = new AuthenticationException($"Duplicate NetBIOS domain name '{pool.FullInfo.NetBiosName}'.", true, AuthenticationErrorId.DuplicateDomain);
						errorHandler?.Invoke($"Unable to connect to '{domain}' with user {userName}.", exc);
						throw exc;
					}

					// With ignoreDuplicates a clashing UPN suffix is tolerated, and AddUpnSuffixes
					// then keeps the pool that registered it first.
					CheckUpnSuffixesUniqness(pool, ignoreDuplicates: ignoreDuplicates, standard: true);
					CheckUpnSuffixesUniqness(pool, ignoreDuplicates: ignoreDuplicates, standard: false);

					m_PoolsByDomainName.TryAdd(fullInfo.DnsNameLc, pool);
					m_PoolsByDomainName.TryAdd(fullInfo.NetBiosNameLc, pool);

					// Unlike the maps above, m_PoolsByName allows several pools per name.
					// LookupForPool uses it to search each of those pools for the user.
					AddPoolByName(fullInfo.DnsName, pool);
					AddPoolByName(fullInfo.NetBiosName, pool);
					if (fullInfo.UpnSuffixes != null)
					{
						foreach (var upnSuffix in fullInfo.UpnSuffixes)
						{
							AddPoolByName(upnSuffix, pool);
						}
					}
					if (nonStandardUpnSuffixes != null)
					{
						foreach (var upnSuffix in nonStandardUpnSuffixes)
						{
							AddPoolByName(upnSuffix, pool);
						}
					}

					m_Pools.Add(pool);
					// m_UniquePool is set only while exactly one pool exists. AutoUpnIfOneDomain
					// relies on it.
					if (m_Pools.Count() == 1)
					{
						m_UniquePool = pool;
					}
					else
					{
						m_UniquePool = null;
					}
					AddUpnSuffixes(pool, pool.FullInfo.UpnSuffixesLc);
					AddUpnSuffixes(pool, pool.NonStandardUpnSuffixes);

				}
			}
			catch (AuthenticationException authExc)
			{
				errorHandler?.Invoke($"AuthenticationException while connecting to '{domain}' with user {userName}.", authExc);
				throw;
			}
			catch (Exception exc)
			{
				errorHandler?.Invoke($"Exception while connecting to '{domain}' with user {userName}.", exc);
				throw;
			}
			return true;
		}

		/// <summary>
		/// Blank names are skipped; all others are trimmed and lowercased. TryAdd followed by
		/// TryGetValue makes concurrent callers share one list. HasOverloadedUPNs becomes true once
		/// a second distinct pool registers under the same name, and it never goes back to false.
		/// </summary>
		private void AddPoolByName(string s, Pool p)
		{
			if (string.IsNullOrWhiteSpace(s))
			{
				return;
			}
			s = s.Trim().ToLower();
			m_PoolsByName.TryAdd(s, new List<Pool>());
			m_PoolsByName.TryGetValue(s, out List<Pool> list);
			lock (list)
			{
				if (!list.Contains(p))
				{
					if (list.Any())
					{
						HasOverloadedUPNs = true;
					}
					list.Add(p);
				}
			}
		}

		private void AddUpnSuffixes(Pool pool, string[] suffixes)
		{
			if ((suffixes == null) || (suffixes.Length == 0))
			{
				return;
			}
			foreach (var suffix in suffixes)
			{
				var suffixLc = suffix.ToLower().Trim();
				m_PoolsByUpnSuffix.TryAdd(suffixLc, pool);
			}
		}

		/// <summary>
		/// Throws on the first suffix already owned by another pool, unless ignoreDuplicates is
		/// set. Suffixes are compared trimmed and lowercased, the same way AddUpnSuffixes stores
		/// them.
		/// </summary>
		private void CheckUpnSuffixesUniqness(Pool pool, bool ignoreDuplicates, bool standard)
		{
			var suffixes = standard ? pool.FullInfo.UpnSuffixesLc : pool.NonStandardUpnSuffixes;
			if ((suffixes == null) || (suffixes.Length == 0))
			{
				return;
			}
			foreach (var suffix in suffixes)
			{
				DebuggingNoTranslate.AlwaysAssert(!string.IsNullOrWhiteSpace(suffix));
				var suffixLc = suffix.ToLower().Trim();
				if ((suffixLc != "") && m_PoolsByUpnSuffix.TryGetValue(suffixLc, out Pool otherPool))
				{
					if (!ignoreDuplicates)
					{
						throw new AuthenticationException($"Duplicate {(standard ? "" : "non-")}standard UPN suffix '{suffixLc}' in domain name '{pool.FullInfo.NetBiosName}'. The same UPN suffix found in the '{otherPool.FullInfo.DnsName}' domain.", true, AuthenticationErrorId.DuplicateDomain);
					}
				}
			}
		}

		/// <summary>
		/// Timers hold the set through a weak reference so that a running timer does not keep an
		/// undisposed set alive. Null means the set has been collected.
		/// </summary>
		private static ActiveDirectorySet GetFromWeakReference(object obj)
		{
			var wr = obj as WeakReference<ActiveDirectorySet>;
			if (!wr.TryGetTarget(out var adset))
			{
				// WeakReference target has been garbage-collected. So terminate the thread
				return null;
			}
			return adset;
		}

		/// <summary>
		/// Resolution order is as follows. First, when forUserAccess is set and more than one pool
		/// shares the domain part, every such pool is searched for the user. Then come the NetBIOS
		/// name, the DNS name and the UPN suffixes. Last is the sole pool, when AutoUpnIfOneDomain
		/// is set. With forUserAccess an unresolved name returns null instead of throwing, except
		/// that a NetBIOS prefix with no match always throws.
		/// </summary>
		private Pool LookupForPool(string domainQualifiedNameOrDomainName, out bool upnSuffixUsed, bool forUserAccess, System.IO.TextWriter debugStream = null)
		{
			upnSuffixUsed = false;
			Pool pool;
			if (!ActiveDirectoryHelper.GetDomainName(domainQualifiedNameOrDomainName, out string netBiosName, out string name))
			{
				if (forUserAccess)
				{
					// With forUserAccess we deny to return a pool without a domain part
					return null;
				}
				// Without a recognizable domain part, the whole input is treated as a domain name.
				name = domainQualifiedNameOrDomainName.ToLower();
			}
			pool = null;
			if (forUserAccess)
			{
				var localDomainName = ActiveDirectoryHelper.GetDomainName(domainQualifiedNameOrDomainName)?.ToLower();
				if (localDomainName != null)
				{
					if (m_PoolsByName.TryGetValue(localDomainName, out List<Pool> pools) && pools.Count > 1)
					{
						pool = LookupPoolForUser(domainQualifiedNameOrDomainName, pools, out upnSuffixUsed, debugStream);
						if (pool != null)
						{
							return pool;
						}
					}
				}
			}

			if (netBiosName != null)
			{
				if (!m_PoolsByDomainName.TryGetValue(netBiosName, out pool))
				{
					// NetBIOS-style name in user part, but no match
					throw new AuthenticationException($"Failed to find a domain having the NetBIOS name '{netBiosName}'.", true, AuthenticationErrorId.NoSuchDomain);
				}
			}
			else
			{
				DebuggingNoTranslate.AlwaysAssert(name != null);
				if (!m_PoolsByDomainName.TryGetValue(name, out pool))
				{
					// DNS.domain format name  non-standard UPN
					// Find domain with such UPN?
					var p2 = AutoUpnIfOneDomain ? m_UniquePool : null;
					if (m_PoolsByUpnSuffix.TryGetValue(name, out pool))
					{
						upnSuffixUsed = true;
					}
					else if (p2 != null)
					{
						upnSuffixUsed = true;
						pool = p2;
					}
					else
					{
						if (forUserAccess)
						{
							return null;
						}
						throw new AuthenticationException($"Failed to find a domain having the DNS name '{name}'.", true, AuthenticationErrorId.NoSuchDomain);
					}
				}
			}
			DebuggingNoTranslate.AlwaysAssert(pool != null);
			return pool;
		}

		internal class FoundInfo
		{
			internal bool m_UpnUsed;
			internal bool m_AccountEnabled;
			internal string m_PoolDnsName;
		}

		/// <summary>
		/// Probes each candidate pool for the user, and a lookup error in one pool counts as "not
		/// found" there. A single hit wins. With several hits, the single enabled account wins;
		/// otherwise AuthenticationException reports the name as ambiguous. No hit returns null so
		/// the caller falls back to the name maps.
		/// </summary>
		private Pool LookupPoolForUser(string domainQualifiedNameOrDomainName, List<Pool> pools, out bool upnSuffixUsedOut, System.IO.TextWriter debugStream)
		{
			var domainName = ActiveDirectoryHelper.GetDomainName(domainQualifiedNameOrDomainName).ToLower();
			var userName = ActiveDirectoryHelper.GetUserName(domainQualifiedNameOrDomainName);

			var found = new List<FoundInfo>();
			foreach (var pool in pools)
			{
				UserPrincipal foundUserPrincipal = null;
				bool upnSuffixUsed = false;
				var nameToFind = domainQualifiedNameOrDomainName;
				try
				{
					using (var helper = pool.Get())
					{
						bool dnsOrNetBios = false;
						// When the domain part is this pool's own DNS or NetBIOS name, the bare
						// account name is tried first, and upnSuffixUsed stays false for such a
						// hit.
						if ((pool.FullInfo.NetBiosNameLc == domainName) || (pool.FullInfo.DnsNameLc == domainName))
						{
							dnsOrNetBios = true;
							foundUserPrincipal = UserPrincipal.FindByIdentity(helper.Context, userName);
							nameToFind = userName + "@" + pool.FullInfo.DnsName;
						}
						if (foundUserPrincipal == null)
						{
							foundUserPrincipal = UserPrincipal.FindByIdentity(helper.Context, nameToFind);
							if (foundUserPrincipal != null)
							{
								upnSuffixUsed = !dnsOrNetBios;
							}
						}
					}
				}
				catch
				{ }
				if (foundUserPrincipal != null)
				{
					debugStream?.WriteLine($"Found {domainQualifiedNameOrDomainName} in {pool.FullInfo.DnsName}. Enabled = {foundUserPrincipal.Enabled}");
					found.Add(new FoundInfo()
					{
						m_PoolDnsName = pool.FullInfo.DnsName,
						m_AccountEnabled = foundUserPrincipal.Enabled == true,
						m_UpnUsed = upnSuffixUsed,
					});
				}
				else
				{
					debugStream?.WriteLine("Did not find " + domainQualifiedNameOrDomainName + " in " + pool.FullInfo.DnsName);
				}
			}
			FoundInfo selected;
			if (found.Count == 0)
			{
				selected = null;
			}
			else if (found.Count == 1)
			{
				selected = found.First();
			}
			else if (found.Count(f => f.m_AccountEnabled) == 1)
			{
				selected = found.First(f => f.m_AccountEnabled);
			}
			else
			{
				upnSuffixUsedOut = false;
				throw new AuthenticationException($"Ambiguous domain for {domainQualifiedNameOrDomainName}.  Found in domains: {found.Select(f => f.m_PoolDnsName).CslString()}", true, AuthenticationErrorId.AmbiguousDomain);
			}
			if (selected == null)
			{
				upnSuffixUsedOut = false;
				return null;
			}
			else
			{
				upnSuffixUsedOut = selected.m_UpnUsed;
				// AddDomain keeps DNS names unique across pools, so matching on DnsName picks
				// exactly one pool.
				return m_Pools.First(p => p.FullInfo.DnsName == selected.m_PoolDnsName);
			}
		}

		private Helper GetHelper(string domainQualifiedNameOrDomainName, out bool upnSuffixUsed, bool forUserAccess, System.IO.TextWriter debugStream = null)
		{
			var pool = GetPool(domainQualifiedNameOrDomainName, out upnSuffixUsed, forUserAccess, debugStream);
			return pool.Get();
		}

		private static UserPrincipal GetUserPrincipal(ActiveDirectoryHelper helper, string username, bool upnSuffixUsed, bool allowImplicitPrincipalName)
		{
			var result = LookupUser(helper, username, upnSuffixUsed, allowImplicitPrincipalName);
			if (result == null)
			{
				if (helper is Helper hlp)
				{
					throw new AuthenticationException($"The user '{username}' was not found in {hlp.OwnerPool.FullInfo.RawDomainInfo.DomainName}.", true, AuthenticationErrorId.NoSuchUser);
				}
				throw new AuthenticationException($"The user '{username}' was not found.", true, AuthenticationErrorId.NoSuchUser);
			}
			return result;
		}

		/// <summary>
		/// Without a UPN suffix, the name is tried as given first. For DOMAIN\account it then tries
		/// the bare account and account@DOMAIN; for account@suffix, the bare account. With a UPN
		/// suffix, only the full name is tried. Returns null when nothing matches; an empty account
		/// part throws.
		/// </summary>
		private static UserPrincipal LookupUser(ActiveDirectoryHelper helper, string username, bool upnSuffixUsed, bool allowImplicitPrincipalName = false)
		{
			UserPrincipal p = null;

			var acctName = ActiveDirectoryHelper.GetUserName(username);
			if (acctName.Length == 0)
			{
				throw new AuthenticationException($"The user name '{username}' does not contain the account name.", true, AuthenticationErrorId.UsernameNotSpecified);
			}
			try
			{
				if (!upnSuffixUsed)
				{
					p = FindByIdentity(helper, username);
					if (p != null)
					{
						return p;
					}
					var backClosings = username.IndexOf('\\');
					if (backClosings > 0)
					{
						var domPref = username.Substring(0, backClosings);

						p = FindByIdentity(helper, acctName);
						if (p != null)
						{
							return p;
						}
						var mbDomPref = acctName + "@" + domPref;
						// This is probably wrong, but we don't want to break the code
						// Returned p may be null
						p = FindByIdentity(helper, mbDomPref);
					}
					else
					{
						var at = username.IndexOf('@');
						if (at > 0)
						{
							// This is going to be wrong in some cases
							p = FindByIdentity(helper, acctName);
						}
					}
				}
				else
				{
					// UPN Suffix. So a username was not provided.
					p = FindByIdentity(helper, username);
				}
			}
			catch (Exception e)
			{
				// A recognized COM error becomes a specific AuthenticationException; any other
				// error propagates unchanged.
				CheckDomainNotOperationalError(e, helper.Context.Name);
				throw;
			}
			finally
			{
				if (p != null)
				{
					// Runs whenever a principal was found, including on the early returns above.
					p.GetStdLoginName(allowImplicitPrincipalName);
				}
			}
			return p;
		}

		private static UserPrincipal FindByIdentity(ActiveDirectoryHelper helper, string username)
		{
			// https://stackoverflow.com/questions/1583237/does-anyone-have-any-experience-with-ldap-connection-caching-and-pooling-in-net
			// https://stackoverflow.com/questions/1140236/net-runs-very-slowly-on-computers-with-windows-server-2008
			const int c_TimeoutMilliseconds = 2500;
			return FindByIdentity(helper, username, TimeSpan.FromMilliseconds(c_TimeoutMilliseconds));
		}

		/// <summary>
		/// A found principal is discarded unless MatchPrincipalForSpaces accepts it for the
		/// requested name.
		/// </summary>
		private static UserPrincipal FindByIdentity(ActiveDirectoryHelper helper, string username, TimeSpan timeout)
		{
			var result = UserPrincipal.FindByIdentity(helper.Context, username);
			if ((result == null) || !ActiveDirectoryHelper.MatchPrincipalForSpaces(result, username))
			{
				return null;
			}
			else
			{
				return result;
			}
		}

		private Pool GetPool(string username, out bool upnSuffixUsed, bool forUserAccess, System.IO.TextWriter debugStream = null)
		{
			var pool = LookupForPool(username, out upnSuffixUsed, forUserAccess, debugStream);
			if (pool == null)
			{
				throw new AuthenticationException($"The user name '{username}' does not contain a recognized domain qualifier.", true, AuthenticationErrorId.MissingDomainQualifier);
			}
			return pool;
		}

		private string GetCanonicalUserName2(string domainQualifiedUser, bool allowImplicitPrincipalName)
		{
			using (var helper = GetHelper(domainQualifiedUser, out bool upnSuffixUsed, true))
			{
				var user = GetUserPrincipal(helper, domainQualifiedUser, upnSuffixUsed, allowImplicitPrincipalName: allowImplicitPrincipalName);
				return helper.CanonicalName(user);
			}
		}

		private static void CleanupMain(object obj)
		{
			var adset = GetFromWeakReference(obj);
			if (adset == null)
			{
				// WeakReference target has been garbage-collected. So terminate the thread
				return;
			}
			adset.DoCleanupMain();
		}

		/// <summary>
		/// Returns early when the timer is already stopped or the set is disposed. The Interlocked
		/// exchange lets only one timer callback run cleanup at a time; an overlapping tick is
		/// skipped, not queued. Exceptions are swallowed because this runs on a timer thread.
		/// </summary>
		private void DoCleanupMain()
		{
			try
			{
				if (m_CleanupTimer == null || m_Disposed)
				{
					return;
				}
				if (System.Threading.Interlocked.Exchange(ref m_UnderCleanup, 1) == 1)
				{
					return;
				}
				try
				{
					// A null argument tells Pool.Cleanup that this is a timer tick, so only
					// helpers idle longer than the cleanup timeout are released.
					Pool.Cleanup(null, this);
				}
				finally
				{
					m_UnderCleanup = 0;
				}
			}
			catch (Exception exc)
			{
				var __dummy__ = exc;
			}
		}

		private static void RefreshGroupsMain(object obj)
		{
			var adset = GetFromWeakReference(obj);
			if (adset == null)
			{
				// WeakReference target has been garbage-collected. So terminate the thread
				return;
			}
			adset.DoRefreshGroups();
		}

		/// <summary>
		/// m_UnderGroupsRefresh is checked and set under a lock on the timer, so overlapping
		/// refresh ticks return at once. Exceptions are swallowed because this runs on a timer
		/// thread.
		/// </summary>
		private void DoRefreshGroups()
		{
			try
			{
				lock (m_GroupsCacheRefreshTimer)
				{
					if (m_UnderGroupsRefresh)
					{
						return;
					}
					m_UnderGroupsRefresh = true;
				}
				try
				{
					Pool.RefreshGroups(this);
				}
				finally
				{
					m_UnderGroupsRefresh = false;
				}
			}
			catch (Exception exc)
			{
				var __dummy__ = exc;
			}
		}

		public object UserData { get; set; }

		public int PoolsCount
		{
			get
			{
				lock (m_Pools)
				{
					return m_Pools.Count;
				}
			}
		}

		// To avoid noisiness
#pragma warning disable IDE0051 // Remove unused private members
		private Pool[] Pools
		{
			get
			{
				lock (m_Pools)
				{
					return m_Pools.ToArray();
				}
			}
		}
#pragma warning restore IDE0051 // Remove unused private members

		public int ReadyHelpersCount
		{
			get
			{
				lock (m_Pools)
				{
					return m_Pools.Sum(p => p.ReadyHelpersCount);
				}
			}
		}

		public int CreatedHelpersCount
		{
			get
			{
				lock (m_Pools)
				{
					return m_Pools.Sum(p => p.CreatedHelpersCount);
				}
			}
		}

		public int BusyHelpersCount
		{
			get
			{
				lock (m_Pools)
				{
					return m_Pools.Sum(p => p.BusyHelpersCount);
				}
			}
		}

		/// <summary>
		/// all=true releases every free helper in every pool. With false, each pool is trimmed to
		/// the minimal number of helpers, regardless of idle time.
		/// </summary>
		public void Cleanup(bool all)
		{
			lock (m_CleanupLocker)
			{
				Pool.Cleanup(all, this);
			}
		}

		public static SearchResult FindOne(DirectoryEntry de, SearchScope scope, string filter, string[] requiredProperties)
		{
			using (Timed.Block("ActiveDirectorySet.FindOne"))
			{
				using (var directorySearcher = new DirectorySearcher(de, filter, requiredProperties, scope))
				{
					using (Timed.Block("ActiveDirectorySet.FindOne.Inner"))
					{
						return directorySearcher.FindOne();
					}
				}
			}
		}

		public static SearchResultCollection FindAll(DirectoryEntry de, SearchScope scope, string filter, string[] requiredProperties)
		{
			using (var directorySearcher = new DirectorySearcher(de, filter, requiredProperties, scope))
			{
				return directorySearcher.FindAll();
			}
		}

		public static List<T> GetPropertyList<T>(SearchResult result, string propertyName)
		{
			var arr = (ResultPropertyValueCollection)GetProperty(result, propertyName);
			var list = new List<T>(arr.Count);
			foreach (T item in arr)
			{
				list.Add(item);
			}
			return list;
		}

		public static object GetProperty(SearchResult result, string propertyName)
		{
			return result.Properties[propertyName];
		}

		/// <summary>
		/// When the property is missing and canBeMissing is false, indexing the empty collection
		/// throws.
		/// </summary>
		public static object GetPropertyValue(SearchResult result, string propertyName, bool canBeMissing = false)
		{
			var arr = (ResultPropertyValueCollection)GetProperty(result, propertyName);
			if (canBeMissing && (arr.Count == 0))
			{
				return null;
			}
			return arr[0];
		}

		/// <summary>
		/// Returns null when the property is absent or empty, or when its first value is not a
		/// string.
		/// </summary>
		public static string GetPropertyString(SearchResult searchResult, string propertyName)
		{
			string result = null;
			var x = GetProperty(searchResult, propertyName);
			if (x != null)
			{
				var rpvc = x as ResultPropertyValueCollection;
				if ((rpvc != null) && rpvc.Count > 0)
				{
					var y = rpvc[0];
					if (y != null)
					{
						result = y as string;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Replaces each of * ( ) \ / with a backslash and two hex digits so a value cannot change
		/// the filter's structure. For example, "a*(b)" becomes "a\2a\28b\29".
		/// </summary>
		private static string EscapeFilterValue(string value)
		{
			return Regex.Replace(
				value,
				@"[()*\\/]",
				m => { switch (m.Value[0]) { case '*': return @"\2a"; case '(': return @"\28"; case ')': return @"\29"; case '\\': return @"\5c"; case '/': return @"\2f"; }
				return m.Value; });
		}

		public static string CreateFilterString(string propertyName, string requestedValue)
		{
			DebuggingNoTranslate.AlwaysAssert(!string.IsNullOrWhiteSpace(propertyName));
			DebuggingNoTranslate.AlwaysAssert(requestedValue != null);
			return $"({propertyName}={EscapeFilterValue(requestedValue)})";
		}

		public static string CreateFilterString(string propertyName1, string requestedValue1, string propertyName2, string requestedValue2)
		{
			DebuggingNoTranslate.AlwaysAssert(!string.IsNullOrWhiteSpace(propertyName1));
			DebuggingNoTranslate.AlwaysAssert(requestedValue1 != null);
			DebuggingNoTranslate.AlwaysAssert(!string.IsNullOrWhiteSpace(propertyName2));
			DebuggingNoTranslate.AlwaysAssert(requestedValue2 != null);
			return $"(&({propertyName1}={EscapeFilterValue(requestedValue1)}) ({propertyName2}={EscapeFilterValue(requestedValue2)}))";
		}

		/// <summary>
		/// Interlocked.Exchange clears the field first, so a second or concurrent call finds null
		/// and does nothing. Change(-1, -1) stops further ticks before the timer is disposed.
		/// </summary>
		private void StopTimer(ref System.Threading.Timer timer)
		{
			var t = System.Threading.Interlocked.Exchange(ref timer, null);
			try
			{
				if (t != null)
				{
					t.Change(-1, -1);
					t.Dispose();
				}
			}
			catch
			{
				// Can happen on remote computer
			}
		}

		public void CleanupTimers()
		{
			StopTimer(ref m_CleanupTimer);
			StopTimer(ref m_GroupsCacheRefreshTimer);
		}
	}
}
