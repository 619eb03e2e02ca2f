using System.DirectoryServices.AccountManagement;

namespace Lorsalia.Utilities.Generic
{
	public partial class ActiveDirectorySet
	{
		/// <summary>
		/// Enumerates the names of servers of the given ServerType in DomainName, through
		/// ServerEnumerator.
		/// </summary>
		private class Servers : System.Collections.IEnumerable
		{
			public Servers()
			{
				Type = ServerType.None;
			}

			public Servers(ServerType aServerType)
			{
				Type = aServerType;
			}

			public System.Collections.IEnumerator GetEnumerator()
			{
				return new ServerEnumerator(serverType, domainName);
			}

			private ServerType serverType;
			protected ServerType Type { get { return serverType; } set { serverType = value; } }

			private string domainName;
			public string DomainName { get { return domainName; } set { domainName = value; } }


			/// <summary>
			/// Returns None when NetServerGetInfo fails. The buffer is freed only after a
			/// successful call.
			/// </summary>
			protected static ServerType GetServerType(string serverName)
			{
				ServerType serverType = ServerType.None;

				System.IntPtr serverInfoPointer = System.IntPtr.Zero;

				uint status = Win32API.NetServerGetInfo(serverName, 101, ref serverInfoPointer);
				if (status == 0)
				{
					Win32API.SERVER_INFO_101 serverInfo = (Win32API.SERVER_INFO_101)System.Runtime.InteropServices.Marshal.PtrToStructure(serverInfoPointer, typeof(Win32API.SERVER_INFO_101));
					serverType = (ServerType)((long)serverInfo.dwType);

					Win32API.NetApiBufferFree(serverInfoPointer);
					serverInfoPointer = System.IntPtr.Zero;
				}

				return serverType;
			}
		}

		/// <summary>
		/// Passed as the servertype argument of NetServerEnum. Xenix and Unix share one bit.
		/// </summary>
		[System.Flags]
		private enum ServerType : long
		{
			None,
			Workstation = 0x00000001,
			/* All LM2.0 machines              */
			Server = 0x00000002,
			/* All LM2.0 servers               */
			SQLServer = 0x00000004,
			/* Any server running with SQL     */
			/* server                          */
			DomainController = 0x00000008,
			/* Primary domain controller       */
			DomainBackupController = 0x00000010,
			/* Backup domain controller        */
			TimeSource = 0x00000020,
			/* Server running the timesource   */
			/* service                         */
			AFP = 0x00000040,
			/* Apple File Protocol servers     */
			Novell = 0x00000080,
			/* Novell servers                  */
			DomainMember = 0x00000100,
			/* LAN Manager 2.x Domain Member   */
			PrintQueue = 0x00000200,
			/* Server sharing print queue      */
			Dialin = 0x00000400,
			/* Server running dialin service.  */
			Xenix = 0x00000800,
			/* Xenix server                    */
			Unix = 0x00000800,   /* Unix                            */
			NT = 0x00001000,
			/* NT server                       */
			WFW = 0x00002000,
			/* Server running Windows for      */
			/* Workgroups                      */
			MFPN = 0x00004000,
			/* MFPN server                     */
			NTServer = 0x00008000,
			/* NT server (regardless of        */
			/* current state)                  */
			PotentialBrowser = 0x00010000,
			/* Server can run the browser      */
			/* service                         */
			BackupBrowser = 0x00020000,
			/* Server running a browser        */
			/* service as backup               */
			MasterBrowser = 0x00040000,
			/* Server running the master       */
			/* browser service                 */
			DomainMaster = 0x00080000,
			/* Server running the domain       */
			/* master browser                  */
			OSF = 0x00100000,
			/* OSF.1 server                    */
			VMS = 0x00200000,
			/* VMS server                      */
			Windows = 0x00400000,
			/* Windows                         */
			DFS = 0x00800000,
			/* Root of a distributed file      */
			/* system tree                     */
			ClusterNT = 0x01000000,
			/* Cluster NT Server               */
			TerminalServer = 0x02000000,
			/* Server running Terminal         */
			/* Server Edition                  */
			DCE = 0x10000000,
			/* IBM DSS(Directory and           */
			/* Security Services or equiv.)    */
			/* authentication server           */
			AlternateXPort = 0x20000000,
			/* Return list for alternate       */
			/* transport                       */
			ListOnly = 0x40000000,
			/* Return only servers in the      */
			/* specified domain (Must also     */
			/* specify  SV_TYPE_DOMAIN_ENUM    */
			/* flag!)                          */
			DomainEnum = 0x80000000,
			/* Enumeratebrowservers in the     */
			/* specified domain                */
			All = 0xFFFFFFFF
			/* Return a list of all servers    */
		}

		/// <summary>
		/// The whole list is fetched once, in the constructor, into a single unmanaged buffer that
		/// the finalizer frees. Entries are read from that buffer one at a time.
		/// </summary>
		private class ServerEnumerator : System.Collections.IEnumerator
		{
			public ServerEnumerator(ServerType serverType) : this(serverType, null) { }

			public ServerEnumerator(ServerType serverType, string domainName)
			{
				uint level = 101;
				// Lets NetServerEnum allocate as much as the full list needs.
				uint prefMaxLen = unchecked((uint)-1); // MAX_PREFERRED_LENGTH

				uint entriesread = 0;
				uint totalentries = 0;

				// Reset sets the index to -1, so the first MoveNext reads entry 0.
				Reset();
				serverInfoPtr = System.IntPtr.Zero;

				Win32API.NetServerEnum(System.IntPtr.Zero, level, ref serverInfoPtr, prefMaxLen, ref entriesread, ref totalentries, (uint)serverType, domainName, System.IntPtr.Zero);

				// Only the entries actually read are counted; totalentries is not used.
				itemCount = entriesread;
			}

			~ServerEnumerator()
			{
				if (!serverInfoPtr.Equals(System.IntPtr.Zero))
				{
					Win32API.NetApiBufferFree(serverInfoPtr);
					serverInfoPtr = System.IntPtr.Zero;
				}
			}

			protected System.IntPtr serverInfoPtr;
			protected int currentItem;
			protected uint itemCount;

			protected string currentServerName;

			protected static int SERVER_INFO_101_SIZE;
			static ServerEnumerator()
			{
				SERVER_INFO_101_SIZE = System.Runtime.InteropServices.Marshal.SizeOf(typeof(Win32API.SERVER_INFO_101));
			}

			public object Current
			{
				get
				{
					return currentServerName;
				}
			}

			public bool MoveNext()
			{
				bool result = false;

				if (++currentItem < itemCount)
				{
					// Entry n starts n * SERVER_INFO_101_SIZE bytes into the buffer. In a 64-bit
					// process the struct is 40 bytes, so entry 2 starts at byte 80.
					Win32API.SERVER_INFO_101 serverInfo = (Win32API.SERVER_INFO_101)System.Runtime.InteropServices.Marshal.PtrToStructure(new System.IntPtr(serverInfoPtr.ToInt64() + SERVER_INFO_101_SIZE * currentItem), typeof(Win32API.SERVER_INFO_101));
					currentServerName = System.Runtime.InteropServices.Marshal.PtrToStringAuto(serverInfo.lpszServerName);
					result = true;
				}
				return result;
			}

			public void Reset()
			{
				currentItem = -1;
				currentServerName = null;
			}
		}

		private class Win32API
		{
			[System.Runtime.InteropServices.DllImport("netapi32.dll")]
			public static extern void NetApiBufferFree(System.IntPtr bufptr);

			[System.Runtime.InteropServices.DllImport("netapi32.dll")]
			public static extern uint NetServerEnum(System.IntPtr ServerName, uint level, ref System.IntPtr siPtr, uint prefmaxlen,
				ref uint entriesread, ref uint totalentries, uint servertype, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string domain, System.IntPtr resumeHandle);

			[System.Runtime.InteropServices.DllImport("netapi32.dll")]
			public static extern uint NetServerGetInfo([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string
				ServerName, int level, ref System.IntPtr buffPtr);

			[System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true)]
			public static extern System.IntPtr LocalFree(System.IntPtr hMem);

			[System.Runtime.InteropServices.DllImport("advapi32", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
			public static extern bool ConvertSidToStringSid(
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] pSID,
		out System.IntPtr ptrSid);

			/// <summary>
			/// Field order and types must match the native layout, because entries are read with
			/// PtrToStructure and stepped through by Marshal.SizeOf.
			/// </summary>
			[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
			public struct SERVER_INFO_101
			{
				public int dwPlatformID;
				public System.IntPtr lpszServerName;
				public int dwVersionMajor;
				public int dwVersionMinor;
				public int dwType;
				public System.IntPtr lpszComment;
			}
		}

		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
		private class WKSTA_INFO_100
		{
			public int wki100_platform_id;
			public string wki100_computername;
			public string wki100_langroup;
			public int wki100_ver_major;
			public int wki100_ver_minor;
		}
	}
}
