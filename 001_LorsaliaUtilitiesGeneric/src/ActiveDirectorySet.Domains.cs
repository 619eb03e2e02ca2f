using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.DirectoryServices;
using System.Linq;
using System.Runtime.InteropServices;

namespace Lorsalia.Utilities.Generic
{
	public partial class ActiveDirectorySet
	{
		/// <summary>
		/// Resolved with forUserAccess false, so a bare domain name works and an unknown one
		/// throws.
		/// </summary>
		public string[] GetUpnSuffixes(string domain)
		{
			var pool = GetPool(domain, out bool upnSuffixUsed, forUserAccess: false);
			return pool.FullInfo.UpnSuffixes;
		}

		/// <summary>
		/// The DNS name comes first, then the standard and non-standard UPN suffixes. Union drops
		/// exact duplicates only; the comparison is case-sensitive.
		/// </summary>
		public List<string> GetAllSuffixes(string domain)
		{
			var pool = GetPool(domain, out bool upnSuffixUsed, forUserAccess: false);
			var res = new List<string>();
			res.Add(pool.FullInfo.DnsName);
			if (pool.FullInfo.UpnSuffixes != null)
			{
				res = res.Union(pool.FullInfo.UpnSuffixes).ToList();
			}
			if (pool.NonStandardUpnSuffixes != null)
			{
				res = res.Union(pool.NonStandardUpnSuffixes).ToList();
			}
			return res;
		}

		public static DOMAIN_CONTROLLER_INFO? GetDomainInfoNoThrow(string domain, DS_NAME_IS nameIs = DS_NAME_IS.ANY_NAME, DS_RETURN_NAME returnName = DS_RETURN_NAME.DNS_NAME)
		{
			try
			{
				return GetDomainInfo(domain, nameIs, returnName);
			}
			catch
			{
				return null;
			}
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct DOMAIN_CONTROLLER_INFO
		{
			[MarshalAs(UnmanagedType.LPTStr)] public string DomainControllerName;
			[MarshalAs(UnmanagedType.LPTStr)] public string DomainControllerAddress;
			public uint DomainControllerAddressType;
			public Guid DomainGuid;
			[MarshalAs(UnmanagedType.LPTStr)] public string DomainName;
			[MarshalAs(UnmanagedType.LPTStr)] public string DnsForestName;
			public DS_FLAG Flags;
			[MarshalAs(UnmanagedType.LPTStr)] public string DcSiteName;
			[MarshalAs(UnmanagedType.LPTStr)] public string ClientSiteName;
		}

		[DllImport("Netapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern int DsGetDcName(
			[MarshalAs(UnmanagedType.LPTStr)] string ComputerName,
			[MarshalAs(UnmanagedType.LPTStr)] string DomainName,
			[In] int DomainGuid,
			[MarshalAs(UnmanagedType.LPTStr)] string SiteName,
			DSGETDCNAME_FLAGS Flags,
			out IntPtr pDOMAIN_CONTROLLER_INFO);

		/// <summary>
		/// The cache is read only when useDomainInfoCache is set and forceRediscovery is not. A
		/// real lookup always writes its result to the cache. clearCache empties the whole shared
		/// cache, not just this domain's entries.
		/// </summary>
		public static DOMAIN_CONTROLLER_INFO GetDomainInfo(string domain, DS_NAME_IS nameIs = DS_NAME_IS.ANY_NAME, DS_RETURN_NAME returnName = DS_RETURN_NAME.DNS_NAME, bool useWin32Exception = false,
			string controller = null, bool forceRediscovery = false, bool useDomainInfoCache = true, bool clearCache = false)
		{
			if (forceRediscovery)
			{
				useDomainInfoCache = false;
			}
			if (clearCache)
			{
				s_DomainInfoCache.Clear();
			}
			if (useDomainInfoCache)
			{
				var key = CreateCacheKey(domain, nameIs, returnName);
				if (s_DomainInfoCache.TryGetValue(key, out DOMAIN_CONTROLLER_INFO info))
				{
					return info;
				}
			}
			using (Timed.Block("GetDomainInfo"))
			{
				DOMAIN_CONTROLLER_INFO info = new DOMAIN_CONTROLLER_INFO();
				var infoPtr = System.IntPtr.Zero;
				ExceptionGenerator.ConditionalThrow("GetDomainInfo1");
				try
				{
					// DS_NAME_IS and DS_RETURN_NAME values equal the matching DSGETDCNAME_FLAGS
					// bits, so they are OR-ed in directly.
					var flags = (DSGETDCNAME_FLAGS)((uint)DSGETDCNAME_FLAGS.DS_DIRECTORY_SERVICE_REQUIRED | (uint)nameIs | (uint)returnName | (uint)DSGETDCNAME_FLAGS.DS_IP_REQUIRED);
					string controllerParam = null;
					if (forceRediscovery)
					{
						flags |= DSGETDCNAME_FLAGS.DS_FORCE_REDISCOVERY;
					}
					else
					{
						// Without forceRediscovery, DS_BACKGROUND_ONLY first tries the locator
						// cache without network calls, as the flag's own comment states. On a miss
						// the lookup is repeated with normal discovery.
						flags |= DSGETDCNAME_FLAGS.DS_BACKGROUND_ONLY;
					}
					var ret = DsGetDcName(null, domain, 0, controllerParam, flags, out infoPtr);
					if (ret != 0 && !forceRediscovery)
					{
						ret = DsGetDcName(null, domain, 0, controllerParam, flags & ~DSGETDCNAME_FLAGS.DS_BACKGROUND_ONLY, out infoPtr);
					}
					if (ret == 0)
					{
						info = (DOMAIN_CONTROLLER_INFO)Marshal.PtrToStructure(infoPtr, typeof(DOMAIN_CONTROLLER_INFO));
						// Unknown bits are masked off, so Flags holds only values declared in
						// DS_FLAG.
						var allFlags = ReflectionUtilities.AllFlags<DS_FLAG>();
						// Apparently there are some leftover flags on some configurations making us fail e.g. when
						// trying to log in using a UPN format user name
						// where user and domain exist but there is no TGT.
						info.Flags = (DS_FLAG)((uint)info.Flags & (uint)allFlags);
					}
					else
					{
						if (useWin32Exception)
						{
							throw new Win32Exception(ret);
						}
						throw new AuthenticationException($"Not able to get information about the domain '{domain}'.", true, AuthenticationErrorId.NoSuchDomain, new Win32Exception(ret));
					}
				}
				finally
				{
					// Also runs on failure, when infoPtr may still be zero.
					Win32API.NetApiBufferFree(infoPtr);
				}
				UpdateDomainInfoCache(info, domain, nameIs, returnName);
				return info;
			}
		}

		private static ConcurrentDictionary<string, DOMAIN_CONTROLLER_INFO> s_DomainInfoCache = new ConcurrentDictionary<string, DOMAIN_CONTROLLER_INFO>();

		/// <summary>
		/// Example: ("Dom.Test", ANY_NAME, DNS_NAME) gives the key "dom.test (ANY_NAME)  ==&gt;
		/// DNS_NAME". Lowercasing the input name makes lookups case-insensitive.
		/// </summary>
		private static string CreateCacheKey(string incomingName, DS_NAME_IS incomingNameIs, DS_RETURN_NAME outgoingNameIs)
		{
			return $"{incomingName.ToLower()} ({incomingNameIs})  ==> {outgoingNameIs}";
		}

		private static void AddCacheValue(DOMAIN_CONTROLLER_INFO domainInfo, string incomingName, DS_NAME_IS incomingNameIs, DS_RETURN_NAME outgoingNameIs)
		{
			var key = CreateCacheKey(incomingName, incomingNameIs, outgoingNameIs);
			s_DomainInfoCache[key] = domainInfo;
			DebuggingEx.VerboseDebugMessage("AD domain cache " + key + "=" + domainInfo.DomainName);
		}

		/// <summary>
		/// Stores one lookup under every alias that should give the same answer: the returned name
		/// both typed and as ANY_NAME, the queried name if it differs, and the domain GUID. When
		/// the opposite kind of answer is already cached under the same GUID, that entry is also
		/// linked to the returned name. A later lookup in the other direction then hits the cache
		/// without a new call.
		/// </summary>
		private static void UpdateDomainInfoCache(DOMAIN_CONTROLLER_INFO domainInfo, string incomingName, DS_NAME_IS incomingNameIs, DS_RETURN_NAME outgoingNameIs)
		{
			DebuggingEx.VerboseDebugMessage($"Update AD domain cache for {incomingNameIs} {incomingName} => {outgoingNameIs} {domainInfo.DomainName} ");
			if (outgoingNameIs == DS_RETURN_NAME.DNS_NAME)
			{
				AddCacheValue(domainInfo, domainInfo.DomainName, DS_NAME_IS.DNS_NAME, DS_RETURN_NAME.DNS_NAME);
				AddCacheValue(domainInfo, domainInfo.DomainName, DS_NAME_IS.ANY_NAME, DS_RETURN_NAME.DNS_NAME);
				if (incomingName.ToLower() != domainInfo.DomainName.ToLower())
				{
					AddCacheValue(domainInfo, incomingName, DS_NAME_IS.ANY_NAME, DS_RETURN_NAME.DNS_NAME);
				}
				if (incomingNameIs == DS_NAME_IS.FLAT_NAME)
				{
					AddCacheValue(domainInfo, incomingName, DS_NAME_IS.FLAT_NAME, DS_RETURN_NAME.DNS_NAME);
				}
				AddCacheValue(domainInfo, domainInfo.DomainGuid.ToString(), DS_NAME_IS.GUID, DS_RETURN_NAME.DNS_NAME);
				var flatKey = CreateCacheKey(domainInfo.DomainGuid.ToString(), DS_NAME_IS.GUID, DS_RETURN_NAME.FLAT_NAME);
				if (s_DomainInfoCache.TryGetValue(flatKey, out DOMAIN_CONTROLLER_INFO flatInfo))
				{
					AddCacheValue(flatInfo, domainInfo.DomainName, DS_NAME_IS.DNS_NAME, DS_RETURN_NAME.FLAT_NAME);
					AddCacheValue(flatInfo, domainInfo.DomainName, DS_NAME_IS.ANY_NAME, DS_RETURN_NAME.FLAT_NAME);
				}
			}
			else if (outgoingNameIs == DS_RETURN_NAME.FLAT_NAME)
			{
				AddCacheValue(domainInfo, domainInfo.DomainName, DS_NAME_IS.FLAT_NAME, DS_RETURN_NAME.FLAT_NAME);
				AddCacheValue(domainInfo, domainInfo.DomainName, DS_NAME_IS.ANY_NAME, DS_RETURN_NAME.FLAT_NAME);
				if (incomingName.ToLower() != domainInfo.DomainName.ToLower())
				{
					AddCacheValue(domainInfo, incomingName, DS_NAME_IS.ANY_NAME, DS_RETURN_NAME.FLAT_NAME);
				}
				if (incomingNameIs == DS_NAME_IS.DNS_NAME)
				{
					AddCacheValue(domainInfo, incomingName, DS_NAME_IS.DNS_NAME, DS_RETURN_NAME.FLAT_NAME);
				}
				AddCacheValue(domainInfo, domainInfo.DomainGuid.ToString(), DS_NAME_IS.GUID, DS_RETURN_NAME.FLAT_NAME);
				var flatKey = CreateCacheKey(domainInfo.DomainGuid.ToString(), DS_NAME_IS.GUID, DS_RETURN_NAME.DNS_NAME);
				if (s_DomainInfoCache.TryGetValue(flatKey, out DOMAIN_CONTROLLER_INFO dnsInfo))
				{
					AddCacheValue(dnsInfo, domainInfo.DomainName, DS_NAME_IS.FLAT_NAME, DS_RETURN_NAME.DNS_NAME);
					AddCacheValue(dnsInfo, domainInfo.DomainName, DS_NAME_IS.ANY_NAME, DS_RETURN_NAME.DNS_NAME);
				}
			}
		}

		public static string GetDomainDnsName(string domain, bool detect)
		{
			return GetDomainInfo(domain, nameIs: detect ? DS_NAME_IS.ANY_NAME : DS_NAME_IS.FLAT_NAME).DomainName;
		}

		/// <summary>
		/// Returns false both on failure and on an empty name.
		/// </summary>
		public static bool GetDomainDnsName(string domain, bool detect, out string name)
		{
			try
			{
				name = GetDomainDnsName(domain, detect);
			}
			catch
			{
				name = null;
			}
			return !name.IsNullOrEmpty();
		}

		public static string GetDomainNetBiosName(string domain, bool detect)
		{
			return GetDomainInfo(domain, nameIs: detect ? DS_NAME_IS.ANY_NAME : DS_NAME_IS.DNS_NAME, returnName: DS_RETURN_NAME.FLAT_NAME).DomainName;
		}
		public static bool GetDomainNetBiosName(string domain, bool detect, out string name)
		{
			try
			{
				name = GetDomainNetBiosName(domain, detect);
			}
			catch
			{
				name = null;
			}
			return !name.IsNullOrEmpty();
		}

		public static bool DomainExists(string domain, DS_NAME_IS nameIs = DS_NAME_IS.ANY_NAME)
		{
			try
			{
				GetDomainInfo(domain, nameIs: nameIs);
			}
			catch
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Only the DNS lookup is guarded, so the NetBIOS lookup that follows can still throw. It
		/// passes the DNS name just found, so no name detection is needed.
		/// </summary>
		public static bool GetDomainNames(string domainName, out string dnsName, out string netBiosName)
		{
			if (!GetDomainDnsName(domainName, true, out dnsName))
			{
				netBiosName = null;
				return false;
			}
			netBiosName = GetDomainNetBiosName(dnsName, false);
			return true;
		}

		// Flags
		[Flags]
		public enum DS_FLAG : uint
		{
			DS_PDC_FLAG = 0x1, // DC is PDC
			DS_GC_FLAG = 0x4, // DC is a GC of forest
			DS_LDAP_FLAG = 0x8, // Server supports an LDAP server
			DS_DS_FLAG = 0x10, // DC supports a DS and is a Domain Controller
			DS_KDC_FLAG = 0x20, // DC is running KDC service
			DS_TIMESERV_FLAG = 0x40, // DC is running time service
			DS_CLOSEST_FLAG = 0x80, // DC is in closest site to client
			DS_WRITABLE_FLAG = 0x100, // DC has a writable DS
			DS_GOOD_TIMESERV_FLAG = 0x200, // DC is running time service (and has clock hardware)
			DS_NDNC_FLAG = 0x400, // DomainName is non-domain NC serviced by the LDAP server
			DS_SELECT_SECRET_DOMAIN_6_FLAG = 0x800, // DC has some secrets
			DS_FULL_SECRET_DOMAIN_6_FLAG = 0x1000, // DC has all secrets
			DS_WS_FLAG = 0x2000, // DC is running web service
			DS_DS_8_FLAG = 0x4000, // DC is running Windows Server 2008
			DS_DS_9_FLAG = 0x8000, // DC is running Windows Server 2012
			DS_DNS_CONTROLLER_FLAG = 0x20000000, // DomainControllerName is a DNS name
			DS_DNS_DOMAIN_FLAG = 0x40000000, // DomainName is a DNS name
			DS_DNS_FOREST_FLAG = 0x80000000, // DnsForestName is a DNS name
		}



		[Flags]
		public enum DSGETDCNAME_FLAGS : uint
		{
			DS_FORCE_REDISCOVERY = 0x00000001, /* Force a new discovery to take place */
			DS_DIRECTORY_SERVICE_REQUIRED = 0x00000010, /* Return only machines with an active ds */
			DS_DIRECTORY_SERVICE_PREFERRED = 0x00000020, /* Prefer machines running ds */
			DS_GC_SERVER_REQUIRED = 0x00000040, /* Return only DC's that are also GC's */
			DS_PDC_REQUIRED = 0x00000080, /* Return only the PDC */
			DS_BACKGROUND_ONLY = 0x00000100, /* Get information from cache and return even if expired; no network calls */
			DS_IP_REQUIRED = 0x00000200, /* Return only machines with an IP address */
			DS_KDC_REQUIRED = 0x00000400, /* Return only machines which are running the KDC service */
			DS_TIMESERV_REQUIRED = 0x00000800, /* Return only machines which are running the time service */
			DS_WRITABLE_REQUIRED = 0x00001000, /* Return only machines which provide a writable ldap service */
			DS_GOOD_TIMESERV_PREFERRED = 0x00002000, /* Prefer machines running the time service with a local clock */
			DS_AVOID_SELF = 0x00004000, /* Don't return the current machine */
			DS_ONLY_LDAP_NEEDED = 0x00008000, /* Return an LDAP server. It may or may not be a domain controller */
			DS_IS_FLAT_NAME = 0x00010000, /* DomainName is expressed as a flat name */
			DS_IS_DNS_NAME = 0x00020000, /* DomainName is expressed as a DNS name */
			DS_RETURN_DNS_NAME = 0x40000000, /* Return the DC name in DNS format */
			DS_RETURN_FLAT_NAME = 0x80000000, /* Return the DC name in NetBios format */
		}

		public enum DS_NAME_IS : uint
		{
			ANY_NAME = 0x00000000,
			DNS_NAME = 0x00020000, /* DomainName is expressed as a DNS name */
			FLAT_NAME = 0x00010000, /* DomainName is expressed as a flat name */
			GUID = 0x000000FF,
			DS_DOMAIN_NAME = ANY_NAME,
			DS_NT4_ACCOUNT_NAME = ANY_NAME,
		}

		public enum DS_RETURN_NAME : uint
		{
			DNS_NAME = 0x40000000, /* Return the DC name in DNS format */
			FLAT_NAME = 0x80000000, /* Return the DC name in NetBios format */
			DOMAIN_DNS = DNS_NAME,
			DOMAIN_FLAT = FLAT_NAME,
			DS_RETURN_DNS_NAME = DNS_NAME,
		}
	}
}
