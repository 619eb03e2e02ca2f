using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Linq;

namespace Lorsalia.Utilities.Generic
{
	public partial class ActiveDirectorySet
	{
		/// <summary>
		/// Free list of helpers for one domain or machine context. Helpers leave through Get and
		/// return through Helper.Dispose, which calls PushBack.
		/// </summary>
		private class Pool
		{
			private Groups m_Groups;
			private readonly LinkedList<Helper> m_Helpers = new LinkedList<Helper>();
			// For debugging, to notice increases:
			private int m_LastMax = 0;
			private int m_MaxFreeHelperListSize = 0;

			public Pool(ActiveDirectorySet owner, FullDomainInfo fdi, string userName, string password, bool secured,
				bool useGroupsCache, string[] nonStandardUpnSuffixes,
				ContextOptions validationContextOptions, AuthenticationOptions authenticationOptions)
			{
				FullInfo = fdi;
				Owner = owner;
				UserName = userName;
				Password = password;
				UseGroupsCache = useGroupsCache;
				NonStandardUpnSuffixes = nonStandardUpnSuffixes;
				ValidationContextOptions = validationContextOptions;
				AuthenticationProcessesOptions = authenticationOptions;
				m_Groups = new Groups(this);
				ContextType = ContextType.Domain;
			}

			public override string ToString()
			{
				return "<Pool " + FullInfo?.DnsName + ">";
			}


			/// <summary>
			/// Used for sets built from a non-domain PrincipalContext. The domain info holds only
			/// the name, and the context type is Machine.
			/// </summary>
			public Pool(ActiveDirectorySet owner, string name, string userName = null, string password = null, bool secured = true, bool useGroupsCache = true, 
				string[] nonStandardUpnSuffixes = null, ContextOptions validationContextOptions = ContextOptions.Negotiate, AuthenticationOptions authenticationOptions = AuthenticationOptions.None)
			{
				Owner = owner;
				FullInfo = new FullDomainInfo();
				if (name != null)
				{
					FullInfo.DnsName = name;
					FullInfo.DnsNameLc = name.ToLower();
				}
				UserName = userName;
				Password = password;
				FullInfo.Secured = secured;
				UseGroupsCache = useGroupsCache;
				NonStandardUpnSuffixes = nonStandardUpnSuffixes;
				ValidationContextOptions = validationContextOptions;
				AuthenticationProcessesOptions = authenticationOptions;
				m_Groups = new Groups(this);
				ContextType = ContextType.Machine;
			}

			public ContextType ContextType { get; private set; }
			public ContextOptions ValidationContextOptions { get; private set; }
			public AuthenticationOptions AuthenticationProcessesOptions { get; private set; }

			/// <summary>
			/// Reuses the most recently returned helper, so long-idle ones gather at the front
			/// where Cleanup trims them. If Reserve throws, finally disposes the helper already
			/// taken. On success helper is nulled first, so nothing is disposed.
			/// </summary>
			public Helper Get()
			{
				lock (this)
				{
					Helper helper = null;
					try
					{
						if (m_Helpers.Count > 0)
						{
							helper = m_Helpers.Last.Value;
							m_Helpers.RemoveLast();
							helper.Reserve();
						}
						else
						{
							helper = new Helper(this);
							// Incremented only here, so CreatedHelpersCount counts helpers created
							// fresh, minus those released by Cleanup.
							CreatedHelpersCount++;
						}
						var result = helper;
						helper = null;
						return result;
					}
					finally
					{
						if (helper != null)
						{
							helper.Dispose();
						}
					}
				}
			}

			public void PushBack(Helper helper)
			{
				// The limit is read on every return: GetMaxPoolSize when it is set, otherwise
				// EC_MAX_AD_HELPER_FREE_LIST_SIZE, defaulting to 16.
				var max = ActiveDirectorySet.GetMaxPoolSize?.Invoke() ?? EnvironmentVariableUtils.GetSystemEnvironmentVariable("EC_MAX_AD_HELPER_FREE_LIST_SIZE", 16);
				lock (this)
				{
					// If changed
					if (m_LastMax != max)
					{
						m_LastMax = max;
						foreach (var helperd in m_Helpers)
						{
							helperd.ReleaseContext();
						}
						m_Helpers.Clear();
						m_MaxFreeHelperListSize = 0;
						ActiveDirectoryHelper.AdDebugMessage($"Set Helper max free list size {FullInfo.DnsName} to {max}");
					}
					// A helper whose context was already released is not kept.
					if (helper.Released)
					{
						// That means that the helper given to us to push back was dead
						return;
					}
					// Beyond the limit, the returned helper's context is released instead of
					// pooled. With a limit of 16 and 16 helpers free, the next returned helper is
					// released.
					if (m_Helpers.Count < max)
					{
						m_Helpers.AddLast(helper);

						if (m_MaxFreeHelperListSize < m_Helpers.Count)
						{
							m_MaxFreeHelperListSize = m_Helpers.Count;
							ActiveDirectoryHelper.AdDebugMessage($"Helper free list {FullInfo.DnsName} to {m_MaxFreeHelperListSize}");
						}
					}
					else
					{
						helper.ReleaseContext();
					}
				}
			}

			public List<ActiveDirectoryGroup> GetGroups(UserPrincipal user)
			{
				return m_Groups.Get(user);
			}

			public SearchResultCollection Search(DirectorySearcher searcher)
			{
				using (var rootEntry = GetDirectoryEntry())
				{
					searcher.SearchRoot = rootEntry;
					return searcher.FindAll();
				}
			}

			public FullDomainInfo FullInfo { get; private set; }

			/// <summary>
			/// x is null for a timer tick; otherwise it is a boxed bool meaning "release all".
			/// Helpers are collected under each pool's lock and released after those locks are
			/// left. Exceptions are swallowed.
			/// </summary>
			public static void Cleanup(object x, ActiveDirectorySet set)
			{
				var to_be_released = new List<Helper>();
				try
				{
					lock (set.m_CleanupLocker)
					{
						var under_timer_event = x == null;
						var all = (!under_timer_event) && (bool)x;
						foreach (var pool in set.m_Pools.ToList())
						{
							pool.Cleanup(under_timer_event, all, to_be_released, set);
						}
						foreach (var helper in to_be_released)
						{
							helper.ReleaseContext();
						}
					}
				}
				catch (Exception exc)
				{
					var __dummy__ = exc;
				}
			}

			public static void RefreshGroups(ActiveDirectorySet set)
			{
				using (Timed.Block("AdSet.RefreshGroups"))
				{
					// Setting EC_SUSPEND_REFRESH_GROUPS to true skips the refresh.
					if (EnvironmentVariableUtils.GetSystemEnvironmentVariable("EC_SUSPEND_REFRESH_GROUPS", false))
					{
						return;
					}
					foreach (var pool in set.m_Pools.ToList())
					{
						pool.m_Groups.Refresh();
					}
				}
			}

			public AuthenticationOptions AuthenticationOptions { get; set; }

			public ActiveDirectorySet Owner { get; private set; }

			public string UserName { get; private set; }
			public string Password { get; private set; }

			public bool UseGroupsCache { get; private set; }
			public string[] NonStandardUpnSuffixes { get; private set; }

			public DirectoryEntry GetDirectoryEntry()
			{
				return new DirectoryEntry(FullInfo.LdapPath, FullInfo.UserWithDirectoryEntryAccess, FullInfo.PasswordForDirectoryEntryAccess, FullInfo.Secured ? AuthenticationTypes.Secure : AuthenticationTypes.None);
			}

			/// <summary>
			/// Trims from the front, where the oldest returns sit, down to
			/// m_MinimalNumberOfHelpers. On a timer tick it stops at the first helper idle for less
			/// than the cleanup timeout, because the helpers behind it were returned later.
			/// </summary>
			private void Cleanup(bool under_timer_event, bool all, List<Helper> to_be_released, ActiveDirectorySet set)
			{
				lock (this)
				{
					if (all)
					{
						foreach (var helper in m_Helpers)
						{
							to_be_released.Add(helper);
							CreatedHelpersCount--;
						}
						m_Helpers.Clear();
						return;
					}

					while (m_Helpers.Count > set.m_MinimalNumberOfHelpers)
					{
						var helper = m_Helpers.First.Value;
						if (under_timer_event)
						{
							if ((DateTime.UtcNow - helper.PushedBackTime).TotalSeconds < set.m_CleanupTimeoutSeconds)
							{
								return;
							}
						}
						m_Helpers.RemoveFirst();
						to_be_released.Add(helper);
						CreatedHelpersCount--;
					}
				}
			}

			public int ReadyHelpersCount
			{
				get
				{
					lock (this)
					{
						return m_Helpers.Count;
					}
				}
			}

			public int CreatedHelpersCount { get; protected set; }

			public int BusyHelpersCount
			{
				get
				{
					lock (this)
					{
						return CreatedHelpersCount - ReadyHelpersCount;
					}
				}
			}

			/// <summary>
			/// Resolves group membership for one pool. The cache, keyed by group key, exists only
			/// when the pool's UseGroupsCache is set.
			/// </summary>
			private class Groups
			{
				private readonly Pool m_owner;

				private ConcurrentDictionary<string, ActiveDirectoryGroup> m_Cache;
				private DateTime m_cacheChanged;

				public Groups(Pool owner)
				{
					m_owner = owner;
					if (m_owner.UseGroupsCache)
					{
						m_Cache = new ConcurrentDictionary<string, ActiveDirectoryGroup>();
					}
				}

				public List<ActiveDirectoryGroup> Get(UserPrincipal user)
				{
					using (var de = new DirectoryEntry(null, m_owner.FullInfo.UserWithDirectoryEntryAccess, m_owner.FullInfo.PasswordForDirectoryEntryAccess))
					{
						return Get(de, user);
					}
				}

				/// <summary>
				/// For domain users, the primary group is added first, then the user's memberOf
				/// chain is walked recursively. For other contexts, direct groups come from the
				/// WinNT provider, each with groupType -1 and no parents.
				/// </summary>
				private List<ActiveDirectoryGroup> Get(DirectoryEntry de, UserPrincipal user)
				{
					using (Timed.Block("ActiveDirectorySet.Pool.Groups.Get DirectoryEntry UserPrincipal"))
					{
						var result = new Dictionary<string, ActiveDirectoryGroup>(100);
						if (user.Context.ContextType == ContextType.Domain)
						{
							var path = "LDAP://" + user.Context.Name;
							de.Path = path;
							de.AuthenticationType = AuthenticationTypes.Secure;
							var cache = m_Cache;
							var userPrimaryGroup = GetPrimaryGroup(user, de);
							AddGroup(cache, ref m_cacheChanged, de, result, userPrimaryGroup);
							if (query(de, user.DistinguishedName, out ActiveDirectoryGroup tmp, isUser: true))
							{
								addSubgroups(cache, ref m_cacheChanged, de, result, tmp);
							}
						}
						else
						{
							using (var dirEntry2 = new DirectoryEntry(((user.Context.Name == null) || NetworkUtilities2.IsLocalHost(user.Context.Name)) ? "WinNT://LOCALHOST" : ("WinNT://" + (user.Context.Name ?? Environment.MachineName) + ",computer")))
							{
								var currentUser = dirEntry2.Children.Cast<DirectoryEntry>().First(childEntry => (childEntry.SchemaClassName == "User") && (childEntry.Name == user.Name));
								const string c_Groups = "Groups";
								foreach (object member in (IEnumerable)currentUser.Invoke(c_Groups))
								{
									using (var groupEntry = new DirectoryEntry(member))
									{
										var g = new ActiveDirectoryGroup(groupEntry.Name, groupEntry.Name, -1, null);
										result.Add(g.Key, g);
									}
								}
							}
						}
						return result.Values.ToList();
					}
				}

				/// <summary>
				/// The dictionary check stops cycles in nested membership. A non-security group is
				/// skipped, and so are its parents.
				/// </summary>
				private static void AddGroup(ConcurrentDictionary<string, ActiveDirectoryGroup> cache, ref DateTime cacheChanged, DirectoryEntry de, Dictionary<string, ActiveDirectoryGroup> dict, ActiveDirectoryGroup group)
				{
					if (dict.ContainsKey(group.Key))
					{
						return;
					}
					if (!group.SecurityGroup)
					{
						return;
					}
					dict.Add(group.Key, group);
					addSubgroups(cache, ref cacheChanged, de, dict, group);
				}

				/// <summary>
				/// On a cache hit, the parents come from the cached entry and are added only if
				/// they are cached too. On a miss, the group is cached, cacheChanged is stamped,
				/// and each parent is taken from the cache or queried.
				/// </summary>
				private static void addSubgroups(ConcurrentDictionary<string, ActiveDirectoryGroup> cache, ref DateTime cacheChanged, DirectoryEntry de, Dictionary<string, ActiveDirectoryGroup> dict, ActiveDirectoryGroup group)
				{
					if (cache != null)
					{
						if (group.DistinguishedName != null)
						{
							if (cache.TryGetValue(group.Key, out ActiveDirectoryGroup g))
							{
								foreach (var memberOfKey in g.MemberOf)
								{
									if (cache.TryGetValue(memberOfKey, out ActiveDirectoryGroup memberOf))
									{
										AddGroup(cache, ref cacheChanged, de, dict, memberOf);
									}
								}
								return;
							}
							cache.TryAdd(group.Key, group);
							cacheChanged = DateTime.UtcNow;
						}
					}
					foreach (var memberOfKey in group.MemberOf)
					{
						if ((cache != null && cache.TryGetValue(memberOfKey, out ActiveDirectoryGroup memberOf)) || query(de, memberOfKey, out memberOf))
						{
							AddGroup(cache, ref cacheChanged, de, dict, memberOf);
						}
					}
				}

				/// <summary>
				/// With isUser, the result carries no DN or name and has groupType 0; only its
				/// memberOf list is used.
				/// </summary>
				private static bool query(DirectoryEntry de, string distinguishedName, out ActiveDirectoryGroup member, bool isUser = false)
				{
					using (Timed.Block("query"))
					{
						using (var directorySearcher = new DirectorySearcher())
						{
							var searchRoot = de;
							directorySearcher.SearchRoot = searchRoot;
							directorySearcher.SearchScope = SearchScope.Subtree;
							directorySearcher.Filter = ActiveDirectorySet.CreateFilterString(c_propertyName_distinguishedName, distinguishedName);
							directorySearcher.PropertiesToLoad.Add(c_propertyName_name);
							directorySearcher.PropertiesToLoad.Add(c_propertyName_memberOf);
							directorySearcher.PropertiesToLoad.Add(c_propertyName_groupType);
							var result = directorySearcher.FindOne();
							if (result == null)
							{
								member = null;
								return false;
							}
							var memberName = (string)ActiveDirectorySet.GetPropertyValue(result, c_propertyName_name);
							var memberOf = ActiveDirectorySet.GetPropertyList<string>(result, c_propertyName_memberOf);
							var groupType = isUser ? 0 : (int)ActiveDirectorySet.GetPropertyValue(result, c_propertyName_groupType);
							member = new ActiveDirectoryGroup(isUser ? null : distinguishedName, isUser ? null : memberName, groupType, memberOf);
							return true;
						}
					}
				}

				private static ActiveDirectoryGroup GetPrimaryGroup(UserPrincipal user, DirectoryEntry de)
				{
					DebuggingNoTranslate.AlwaysAssert(user.ContextType == ContextType.Domain);
					return GetPrimaryGroup(user.DistinguishedName, de);
				}

				/// <summary>
				/// Builds the primary group's SID from the user's SID by replacing its last four
				/// bytes with primaryGroupID in little-endian order. Each byte is hex-escaped for
				/// the filter. For primaryGroupID 513 (0x201), the tail becomes \01\02\00\00.
				/// </summary>
				private static ActiveDirectoryGroup GetPrimaryGroup(string distinguishedName, DirectoryEntry de)
				{
					using (var directorySearcher = new DirectorySearcher())
					{
						var searchRoot = de;
						directorySearcher.SearchRoot = searchRoot;
						directorySearcher.SearchScope = SearchScope.Subtree;
						directorySearcher.Filter = ActiveDirectorySet.CreateFilterString(c_propertyName_distinguishedName, distinguishedName);
						directorySearcher.PropertiesToLoad.Add(c_propertyName_primaryGroupID);
						directorySearcher.PropertiesToLoad.Add(c_propertyName_objectSid);
						var result = directorySearcher.FindOne();
						var primaryGroupID = (int)ActiveDirectorySet.GetPropertyValue(result, c_propertyName_primaryGroupID);
						var sidBytes = (byte[])ActiveDirectorySet.GetPropertyValue(result, c_propertyName_objectSid);

						var boundSID = new System.Text.StringBuilder();
						for (uint i = 0; i < sidBytes.Length - 4; i++)
						{
							boundSID.AppendFormat(@"\{0:x2}", sidBytes[i]);
						}
						for (uint j = 0; j < 4; j++)
						{
							boundSID.AppendFormat(@"\{0:x2}", primaryGroupID & 0xff);
							primaryGroupID >>= 8;
						}
						directorySearcher.Filter = "(&(objectCategory=Group)(objectSID=" + boundSID.ToString() + "))";
						directorySearcher.PropertiesToLoad.Clear();
						directorySearcher.PropertiesToLoad.Add(c_propertyName_distinguishedName);
						directorySearcher.PropertiesToLoad.Add(c_propertyName_name);
						directorySearcher.PropertiesToLoad.Add(c_propertyName_memberOf);
						directorySearcher.PropertiesToLoad.Add(c_propertyName_groupType);
						var result2 = directorySearcher.FindOne();
						var memberName = (string)ActiveDirectorySet.GetPropertyValue(result2, c_propertyName_distinguishedName);
						var memberDisName = (string)ActiveDirectorySet.GetPropertyValue(result2, c_propertyName_name);
						var memberOf = ActiveDirectorySet.GetPropertyList<string>(result2, c_propertyName_memberOf);
						var groupType = (int)ActiveDirectorySet.GetPropertyValue(result2, c_propertyName_groupType);
						return new ActiveDirectoryGroup(memberName, memberDisName, groupType, memberOf);
					}
				}

				/// <summary>
				/// Rebuilds the cache off to the side by re-querying every cached key, then swaps
				/// it in. Groups that concurrent Get calls add to m_Cache meanwhile are merged in,
				/// and the loop repeats until m_cacheChanged stops moving. On error the old cache
				/// stays.
				/// </summary>
				public void Refresh()
				{
					using (Timed.Block("AdSet.RefreshGroup"))
					{
						try
						{
							var cache = new ConcurrentDictionary<string, ActiveDirectoryGroup>();
							var changed = m_cacheChanged;
							var lastChanged = changed;
							var cachePairs = m_Cache.ToArray();
							using (var rootEntry = m_owner.GetDirectoryEntry())
							{
								rootEntry.AuthenticationType = AuthenticationTypes.Secure;
								var dict = new Dictionary<string, ActiveDirectoryGroup>(100);
								foreach (var item in cachePairs)
								{
									// Keys already reached through another group's parents are not
									// queried again.
									if ((!dict.ContainsKey(item.Key)) && query(rootEntry, item.Key, out ActiveDirectoryGroup group))
									{
										AddGroup(cache, ref changed, rootEntry, dict, group);
									}
								}
								for (; ; )
								{
									changed = m_cacheChanged;
									if (lastChanged == changed)
									{
										break;
									}
									lastChanged = changed;
									cachePairs = m_Cache.ToArray();
									// Merges only when no further change arrived after the
									// snapshot; otherwise the loop takes a new snapshot.
									if (lastChanged == m_cacheChanged)
									{
										// Some new records records have appeared and we did not included them!
										// Include any new ones
										foreach (var item in cachePairs)
										{
											if (!cache.ContainsKey(item.Key))
											{
												cache.TryAdd(item.Key, item.Value);
											}
										}
									}
								}
							}
							m_Cache = cache;
						}
						catch (Exception exc)
						{
							ActiveDirectoryHelper.AdDebugMessage(true, null, $"error in Refresh groups for {m_owner} => {exc.Message}");
						}
					}
				}
			}
		}
	}
}
