using System.IO;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System;
using System.Collections.Concurrent;

namespace Lorsalia.Utilities.Generic
{
	public partial class ActiveDirectorySet : IDisposable
	{
		/// <summary>
		/// Constructor defaults and limits, all in seconds.
		/// </summary>
		private static class Defaults
		{
			public const uint MINIMAL_NUMBER_OF_HELPERS = 1;
			public const uint CLEANUP_TIMEOUT_SECONDS = 30;
			public const uint CLEANUP_FREQUENCY_SECONDS = 10;
			public const uint MINIMUM_CLEANUP_FREQUENCY_SECONDS = 2;
			public const uint GROUPS_CACHE_REFRESH_FREQUENCY_SECONDS = 600; // 10 minutes
			public const uint MAXIMUM_GROUPS_CACHE_REFRESH_FREQUENCY_SECONDS = 3600; // 1 hour
			public const uint NON_OPERATIONAL_DOMAINS_RETRY_FREQUENCY_SECONDS = 60;
			public const uint MINIMUM_NON_OPERATIONAL_DOMAINS_RETRY_FREQUENCY_SECONDS = 15;
		}

		#region Debugging

		public const string AD_TRACE = "AD";

		public static bool AuthenticationDebugEnabled
		{
			get
			{
				return EnvironmentVariableUtils.GetSystemEnvironmentVariable("EC_AUTHENTICATION_DEBUG", false, true);
			}
		}

		public static bool EnhancedDebug { get; set; }

		public static bool AlwaysGetFineGrainedForTesting { get; set; }

		#endregion

		/// <summary>
		/// When set, overrides the environment value for each pool's free-list limit, and is read
		/// on every helper return.
		/// </summary>
		public static Func<int> GetMaxPoolSize { get; set; }

		public const string c_propertyName_distinguishedName = "distinguishedName";
		public const string c_propertyName_upnSuffixes = "uPNSuffixes";
		public const string c_propertyName_memberOf = "memberOf";
		// groupType {System.DirectoryServices.ResultPropertyValueCollection}
		//  [0]	-2147483646
		public const string c_propertyName_groupType = "groupType";
		// objectGUID {System.DirectoryServices.ResultPropertyValueCollection}
		//  [0]	byte[16] {byte[]}
		public const string c_propertyName_objectGUID = "objectGUID";
		// cn {System.DirectoryServices.ResultPropertyValueCollection}
		//  [0]	UserPasswordResetGroup
		public const string c_propertyName_CN = "cn";
		public const string c_propertyName_adsPath = "adsPath";
		public const string c_propertyName_netBiosName = "netBiosName";
		public const string c_propertyName_dnsRoot = "dnsRoot";
		// primaryGroupID {System.DirectoryServices.ResultPropertyValueCollection}
		//  [0]	513
		public const string c_propertyName_primaryGroupID = "primaryGroupID";
		// objectSid {System.DirectoryServices.ResultPropertyValueCollection}
		//  [0]	byte[28] {byte[]}
		public const string c_propertyName_objectSid = "objectSid";
		// objectClass {System.DirectoryServices.ResultPropertyValueCollection}
		//  [0]	top
		//  [1]	group
		public const string c_propertyName_objectClass = "objectClass";
		// trustDirection {System.DirectoryServices.ResultPropertyValueCollection}
		//  [0]	3
		public const string c_propertyName_trustDirection = "trustDirection";
		// name {System.DirectoryServices.ResultPropertyValueCollection}
		//  [0]	qa
		public const string c_propertyName_name = "name";
		// flatName {System.DirectoryServices.ResultPropertyValueCollection}
		//  [0]	QA
		public const string c_propertyName_flatName = "flatName";

		public const string c_propertyName_minPwdLength = "minPwdLength";
		public const string c_propertyName_maxPwdAge = "maxPwdAge";
		public const string c_propertyName_minPwdAge = "minPwdAge";
		public const string c_propertyName_lockoutThreshold = "lockoutThreshold";

		/// <summary>
		/// Backs the static GetHelper(PrincipalContext), which guards it by locking the dictionary
		/// itself.
		/// </summary>
		static Dictionary<string, ActiveDirectorySet> s_SinglePoolSets = new Dictionary<string, ActiveDirectorySet>();

		public bool AutoUpnIfOneDomain { get; set; }
		public TextWriter DebugStream { get; set; }
		public string Uid { get; set; }
		public bool HasOverloadedUPNs { get; private set; }


		public static bool CheckErrorEnvUseCache = true;

		private bool m_Disposed;

		/// <summary>
		/// A password value used by unit testing optimizations
		/// </summary>
		public static readonly string DUMMY_PASSWORD_FOR_AUTHENTICATION_TESTING = StringUtilities.UniqueId();

		/// <param name="minimalNumberOfHelpers">Minimal number of active directory helpers to keep after clean up</param>
		/// <param name="cleanupTimeoutSeconds">Time in seconds after which active directory helper can be clean up</param>
		/// <param name="cleanupFrequencySeconds">Time in seconds to sleep between clean up iterations</param>
		public ActiveDirectorySet(
			uint minimalNumberOfHelpers = Defaults.MINIMAL_NUMBER_OF_HELPERS,
			uint cleanupTimeoutSeconds = Defaults.CLEANUP_TIMEOUT_SECONDS,
			uint cleanupFrequencySeconds = Defaults.CLEANUP_FREQUENCY_SECONDS,
			uint groupsCacheRefreshFrequencySeconds = Defaults.GROUPS_CACHE_REFRESH_FREQUENCY_SECONDS,
			uint nonOperationalDomainsRetryFrequencySeconds = Defaults.NON_OPERATIONAL_DOMAINS_RETRY_FREQUENCY_SECONDS,
			bool autoUpnIfOneDomain = false)
		{
			// The first ten characters of a unique id, used to tell sets apart in debug output.
			Uid = StringUtilities.UniqueId().Substring(0, 10);
			ActiveDirectoryHelper.AdDebugMessage("Create ActiveDirectorySet {0}", Uid);
			AutoUpnIfOneDomain = autoUpnIfOneDomain;
			m_MinimalNumberOfHelpers = minimalNumberOfHelpers;
			m_CleanupTimeoutSeconds = cleanupTimeoutSeconds;
			// A frequency below 2 seconds is raised to 2, so the cleanup timer always repeats.
			if (cleanupFrequencySeconds < Defaults.MINIMUM_CLEANUP_FREQUENCY_SECONDS)
			{
				cleanupFrequencySeconds = Defaults.MINIMUM_CLEANUP_FREQUENCY_SECONDS;
			}
			m_Pools = new List<Pool>();
			m_PoolsByDomainName = new ConcurrentDictionary<string, Pool>();
			m_PoolsByUpnSuffix = new ConcurrentDictionary<string, Pool>();
			m_PoolsByName = new ConcurrentDictionary<string, List<Pool>>();
			if (m_CleanupTimeoutSeconds > 0)
			{
				// Timer callbacks receive only a weak reference, so the timers do not keep the set
				// alive.
				m_CleanupTimer = new System.Threading.Timer(CleanupMain, new WeakReference<ActiveDirectorySet>(this), TimeSpan.FromSeconds(cleanupFrequencySeconds), TimeSpan.FromSeconds(cleanupFrequencySeconds));
			}

			if (groupsCacheRefreshFrequencySeconds > 0)
			{
				// The refresh frequency is capped at 3600 seconds. With 0 there is no timer, and
				// pools added later run without a groups cache.
				if (groupsCacheRefreshFrequencySeconds > Defaults.MAXIMUM_GROUPS_CACHE_REFRESH_FREQUENCY_SECONDS)
				{
					groupsCacheRefreshFrequencySeconds = Defaults.MAXIMUM_GROUPS_CACHE_REFRESH_FREQUENCY_SECONDS;
				}

				// Periods are in milliseconds here: 600 seconds gives 600000.
				m_GroupsCacheRefreshTimer = new System.Threading.Timer(RefreshGroupsMain, new WeakReference<ActiveDirectorySet>(this), 
					groupsCacheRefreshFrequencySeconds * 1000, groupsCacheRefreshFrequencySeconds * 1000);
			}
		}

		/// <summary>
		/// This is use for backward compatibility. One set per principal context is kept by the static GetHelper.
		/// Use new ActiveDirectorySet() in new code in order to provide explicit dispose policy.
		/// </summary>
		private ActiveDirectorySet(PrincipalContext principalContext) : this()
		{
			// Domain contexts go through full domain discovery with no explicit credentials. Other
			// contexts get a bare pool named after the context.
			if (principalContext.ContextType == ContextType.Domain)
			{
				AddDomain(principalContext.Name);
			}
			else
			{
				AddDomain(principalContext);
			}
		}

		~ActiveDirectorySet()
		{
			Dispose(false);
		}

		/// <summary>
		/// Timers are stopped only on an explicit Dispose; the finalizer just marks the set
		/// disposed. After either, SafeCall throws ObjectDisposedException.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!m_Disposed)
			{
				if (disposing)
				{
					CleanupTimers();
				}
				m_Disposed = true;
			}
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}


		private System.Threading.Timer m_CleanupTimer = null;
		private int m_UnderCleanup = 0;
		private object m_CleanupLocker = new object();
		private System.Threading.Timer m_GroupsCacheRefreshTimer = null;
		private bool m_UnderGroupsRefresh = false;
		private Pool m_UniquePool;
		private List<Pool> m_Pools;
		private ConcurrentDictionary<string, Pool> m_PoolsByDomainName;
		private uint m_MinimalNumberOfHelpers = 1;
		private ConcurrentDictionary<string, Pool> m_PoolsByUpnSuffix;
		private ConcurrentDictionary<string, List<Pool>> m_PoolsByName;
		private uint m_CleanupTimeoutSeconds = 30;
	}
}
