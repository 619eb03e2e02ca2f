/*
 * Keeps a configurable space URL as a command-line option and provides process-wide caches of
 * space proxies and of remoting executors built on them. Static GetSpaceProxy turns a space path
 * into a cached proxy, probing any cached one with a Count call and recreating it if the probe
 * throws. GetExecutor and GetBroadcastExecutor then cache remoting proxies per executor type and
 * per space proxy. All three caches are static concurrent dictionaries shared by every instance
 * and thread, and ClearCaches empties them so later lookups rebuild connections.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using GigaSpaces.Client;
using GigaSpaces.Core;
using GigaSpaces.Core.Exceptions;
using GigaSpaces.Partitioned;
using GigaSpaces.XAP.Remoting.Executors;
using Lorsalia.Utilities.Generic;
using Lorsalia.MegaConnect.Runtime.XapApi;
using System.Management;

namespace Lorsalia.CloudConnect.Utilities
{
	public class XapConnectionOptions
	{
		/// <summary>
		/// Computed once when the type initializes; it is null if building the URL throws, and it
		/// is then the default for every new option.
		/// </summary>
		public static readonly string DEFAULT_SPACE = DefaultSpaceName();

		public static string DefaultSpaceName()
		{
			try
			{
				return XapUtilities.CreateUrl();
			}
			catch
			{
				return null;
			}
		}

		public static XapConnectionOptions ToGrid(string gridName, string locators)
		{
			return new XapConnectionOptions(XapUtilities.CreateUrl(gridName, locators));
		}
		/// <summary>
		/// Field initializers run before the constructor body, so DefaultValue is DEFAULT_SPACE
		/// unless the constructor overrides it.
		/// </summary>
		public CommandLineOption<string> m_XapSpace = CommandLineOption.Create("cbXapSpace", DEFAULT_SPACE, "Xap Space Name");
		
		public XapConnectionOptions(string spaceName = null)
		{
			if(spaceName != null)
			{
				m_XapSpace.DefaultValue = spaceName;
			}
			// Copies each default into Value, so a spaceName passed in becomes the option's
			// current value.
			foreach (var i in Options())
			{
				i.Value = i.DefaultValue;
			}
		}

		public IList<CommandLineOption> Options()
		{
			return CommandLineParser.Options(m_XapSpace);
		}


		static ConcurrentDictionary<string, ISpaceProxy> sm_ProxyCache = new ConcurrentDictionary<string, ISpaceProxy>();
		static ConcurrentDictionary<Tuple<string, ISpaceProxy>, object> sm_ExecutorCache = new ConcurrentDictionary<Tuple<string, ISpaceProxy>, object>();
		static ConcurrentDictionary<Tuple<Type, ISpaceProxy>, object> sm_BroadcastExecutorCache = new ConcurrentDictionary<Tuple<Type, ISpaceProxy>, object>();

		public static void ClearCaches()
		{
			sm_ProxyCache.Clear();
			sm_ExecutorCache.Clear();
			sm_BroadcastExecutorCache.Clear();
		}

		public static T GetExecutor<T>(SpaceCredentials userCredentials, XapConnectionOptions opts, TimeSpan timeout = default(TimeSpan))
		{
			return GetExecutor<T>(GetSpaceProxy(userCredentials, opts), timeout);
		}

		public static T GetExecutor<T>(ISpaceProxy proxy, TimeSpan timeout = default(TimeSpan))
		{
			// Cache key is the full type name plus timeout ticks, paired with the proxy, so each
			// space gets its own executor.
			var k = typeof(T).AssemblyQualifiedName;
			if (timeout != default(TimeSpan))
			{
				// A 5-second timeout appends "50000000" ticks to the type name, so the same
				// executor type with different timeouts gets separate cache entries.
				k += timeout.Ticks.ToString();
			}
			// The key pairs this string with the proxy, so each space proxy gets its own executor
			// instance.
			return (T)sm_ExecutorCache.GetOrAdd(Tuple.Create(k, proxy), 
				(k1) =>
					{
						var proxyBuilder = new ExecutorRemotingProxyBuilder<T>(proxy);
						if (timeout != default(TimeSpan))
						{
							// Clamped to Int32.MaxValue milliseconds so that a very long timeout
							// does not overflow the int cast.
							proxyBuilder.Timeout = (int) Math.Min(Int32.MaxValue, timeout.TotalMilliseconds);
						}
						return (object) proxyBuilder.CreateProxy();
					}
				);
		}

		public static T GetBroadcastExecutor<T>(ISpaceProxy proxy)
		{
			// Keyed by type and proxy; entries last for the process lifetime until
			// ClearCaches.
			return (T)sm_BroadcastExecutorCache.GetOrAdd(Tuple.Create(typeof (T), proxy),
				(k) => (object)new ExecutorBroadcastRemotingProxyBuilder<T>(proxy).CreateProxy()
			);
		}

		static ISpaceProxy CreateSpaceProxy(string spaceName, SpaceCredentials userCredentials)
		{
			XapUtilities.VerifyXapVersion();
			try
			{
				return GigaSpacesFactory.FindSpace(spaceName, new SecurityContext(userCredentials.Name, userCredentials.Password));
			}
			catch (FinderException)
			{
				// A FinderException is rethrown without debug output; other exceptions are logged
				// with the space name before being rethrown.
				throw;
			}
			catch (Exception exception)
			{
				DebuggingNoTranslate.OutputDebugString("FindSpace " + spaceName + " => FAIL " + exception.Message);
				throw;
			}

		}

		public static void ClearProxyCache()
		{
			sm_ProxyCache.Clear();

		}

		public static ISpaceProxy GetSpaceProxy(string spacePath, SpaceCredentials userCredentials, bool singleUse = false, bool clearCaches = false)
		{
			if (clearCaches)
			{
				ClearCaches();
			}
			if (!singleUse)
			{
				ISpaceProxy proxy = null;
				if (sm_ProxyCache.TryGetValue(spacePath, out proxy))
				{
					try
					{
						// Counting entries that match a CcLoggingRequest template serves as a
						// liveness probe; any exception means the cached proxy is discarded.
						proxy.Count(new CcLoggingRequest());
						return proxy;
					}
					catch
					{
					}

					sm_ProxyCache.TryRemove(spacePath, out proxy);
				}
				// If another thread inserted a proxy for this path meanwhile, that proxy is
				// returned instead of creating one.
				return sm_ProxyCache.GetOrAdd(spacePath, (spaceName) =>
				{
					return CreateSpaceProxy(spaceName, userCredentials);
				});
			}
			else
			{
				// A single-use proxy is created fresh and never stored, so the caller owns it.
				return CreateSpaceProxy(spacePath, userCredentials);
			}
		}

		public static ISpaceProxy GetSpaceProxy(SpaceCredentials adminXapUser, XapConnectionOptions opts = null, bool singleUse = false, bool clearCaches = false)
		{
			if (clearCaches)
			{
				ClearCaches();
			}
			// A null opts falls back to DEFAULT_SPACE, the same key used by GetSpaceKey.
			return GetSpaceProxy(opts == null ? XapConnectionOptions.DEFAULT_SPACE : (string)opts.m_XapSpace, adminXapUser, singleUse, clearCaches);
		}

		public static string GetSpaceKey(XapConnectionOptions opts = null)
		{
			if (opts != null)
			{
				return (string)opts.m_XapSpace;
			}
			else
			{
				return DEFAULT_SPACE;
			}
		}

		public ISpaceProxy GetSpaceProxy(SpaceCredentials userCredentials)
		{
			return GetSpaceProxy((string)m_XapSpace, userCredentials);
		}
	}
}
