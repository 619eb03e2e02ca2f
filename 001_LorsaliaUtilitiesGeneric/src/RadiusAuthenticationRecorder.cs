/*
 * Keeps RADIUS request/reply pairs in a text file so they can be replayed. In ProductionDebug
 * mode, Store appends each exchange as an XML element followed by a blank line. In UnitTest mode,
 * Load reads the whole file once into a GUID-keyed list and returns the record for the requested
 * key. The file name and place depend on the running mode and on Folder.
 */
using System;
using System.IO;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Net.Radius;
using System.Collections;


namespace Lorsalia.Utilities.Generic
{
	/// <summary>
	/// Process-wide static state. The in-memory list is read from disk only on the first Get and is
	/// never reloaded.
	/// </summary>
	internal static class RadiusAuthenticationRecorder
	{
        /// <summary>
        /// A separate type from System.IO.FileNotFoundException. It is the exception Authenticate
        /// catches to report a missing recording file.
        /// </summary>
        [Serializable, RequiresBackwardCompatibility]
        internal class FileNotFoundException : Exception
        {
            public FileNotFoundException()
            {
            }
            public FileNotFoundException(string fileName)
                : base(string.Format("RADIUS recording file {0} not found.", fileName))
            {
            }
            public FileNotFoundException(Exception ex)
                : base("RADIUS recording file not found.\n" + ex.Message, ex)
            {
            }

            protected FileNotFoundException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
                : base(info, context)
            {
            }
            [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
            public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            {
                base.GetObjectData(info, context);
            }
        }

        /// <summary>
        /// In UnitTest mode, GetRecordingFilename picks the second name, so replays never read the
        /// file that ProductionDebug writes.
        /// </summary>
        private static string s_RecordingFilename = "RadiusAuthenticationRecordings.txt";
        private static string s_UnitTestsRecordingFilename = "RadiusAuthenticationRecordingsForUnitTests.txt";
        private static string s_Folder = null;

        /// <summary>
        /// A blank line sits between records. Store writes it after each element and Get splits the
        /// file on it, so a record must not contain a blank line.
        /// </summary>
        private static string[] xml_seperator = new string[] {"\r\n\r\n"};

        /// <summary>
        /// Setting a non-blank value creates the directory if needed; blank or whitespace resets it
        /// to null. Setting the same value again does nothing.
        /// </summary>
        public static string Folder
        {
            set 
            {
                if(s_Folder != value)
                {
                    if (string.IsNullOrWhiteSpace(value) == true)
                    {
                        s_Folder = null;
                    }
                    else
                    {
                        DirectoryUtils.EnsureDirectory(value, false);
                        s_Folder = value;
                    }
                }
            }
            get { return s_Folder; }
        }

		/// <summary>
		/// Without a Folder, the file is looked up under TestData next to the assembly, and a
		/// failed lookup becomes FileNotFoundException. With a Folder, only UnitTest mode requires
		/// the file to exist already.
		/// </summary>
		private static string GetRecordingFilename()
		{
            string fname = RadiusAuthenticationLayer.RunningMode == RadiusAuthenticationLayer.Mode.UnitTest ? s_UnitTestsRecordingFilename : s_RecordingFilename;

            if(string.IsNullOrEmpty(Folder))
            {
                string fullFilename;

                try
                {
                    fullFilename = FileUtilities.FindInCurrentAssemblyDirectory(@"TestData\" + fname, true);
                }
                catch(Exception exp)
                {
                    throw new FileNotFoundException(exp);
                }
                return fullFilename;
            }
            else
            {
                fname = Path.Combine(Folder, fname);

                if(RadiusAuthenticationLayer.RunningMode == RadiusAuthenticationLayer.Mode.UnitTest)
                    if (File.Exists(fname) == false)
                        throw new FileNotFoundException(fname);
                return fname;
            }
		}

		/// <summary>
		/// Shared across threads; Get locks it while filling it.
		/// </summary>
		private static SortedList<Guid,RadiusRecordingItem> s_list = new SortedList<Guid,RadiusRecordingItem>();
		private static bool st_loaded = false;

		/// <summary>
		/// Called from TryAuthenticate's finally block in ProductionDebug mode. Each call adds one
		/// record with a new GUID key.
		/// </summary>
		public static void Store(RadiusPacket sent, RadiusPacket received, TimeSpan elapsed, string user, string message, RadiusAuthenticationLayer.AuthMethod method, string defaultDomain, bool sendUserDomain)
		{
			RadiusRecordingItem rri = new RadiusRecordingItem(sent, received, elapsed, user, message, method, defaultDomain,sendUserDomain);

		    XElement xelement = SerializationUtilities.ToXElement(rri);
            string fullFilename = GetRecordingFilename();

            // Opening with OpenOrCreate creates an empty file if none exists, before the append
            // below.
            using(FileStream fns = new FileStream(fullFilename, FileMode.OpenOrCreate))  //ensures that the file exists and is writable
            {	
                    fns.Close();
            }

            // Opened in append mode, so earlier records are kept.
            using (StreamWriter streamWriter = new StreamWriter(fullFilename, true))  //should throw an IOException if the file is not writable
            {
				streamWriter.Write(xelement.ToString());
				streamWriter.Write(xml_seperator[0]);
                streamWriter.Close();
			}
		}

		/// <summary>
		/// Loads every record on the first call only. guid_key must be GUID text for an existing
		/// record; otherwise the Guid constructor or the list lookup throws.
		/// </summary>
		public static RadiusRecordingItem Get(string guid_key)
		{
			lock (s_list)
				if (!st_loaded)
				{
					s_list.Clear();
					// The flag is set before the file is read, so the file is read at most once
					// per process.
					st_loaded = true;

                    string xmlFile = GetRecordingFilename();
                    DebuggingNoTranslate.AlwaysAssert(File.Exists(xmlFile));

                    string xmlStr;

                    using (StreamReader streamReader = new StreamReader(xmlFile, System.Text.Encoding.UTF8))
                    {
                        xmlStr = streamReader.ReadToEnd();
                    }

                    // Whitespace-only pieces, such as the empty piece after the final separator,
                    // are skipped below.
                    var strings = xmlStr.Split(xml_seperator, StringSplitOptions.None);
                    
                    foreach (string str in strings)
                    {
                        if (StringUtilities.IsNullOrWhiteSpace(str))
                            continue;

                        XElement xelement = XElement.Parse(str);

                        RadiusRecordingItem rri = SerializationUtilities.FromXElement<RadiusRecordingItem>(xelement);

                        // Add throws if two records share a Key.
                        s_list.Add(rri.Key, rri);
                    }
				}

			return s_list[new Guid(guid_key)];
		}

		/// <summary>
		/// Unpacks the record found by Get into separate values; the stored milliseconds become a
		/// TimeSpan again.
		/// </summary>
		public static void Load(string guid_key, out RadiusPacket sent, out RadiusPacket received, out TimeSpan elapsed, out string user, out string message, out RadiusAuthenticationLayer.AuthMethod method, out string defaultDomain, out bool sendUserDomain)
		{
			RadiusRecordingItem rri = Get(guid_key);
			sent = rri.Sent;
			received = rri.Received;
			elapsed = TimeSpan.FromMilliseconds(rri.ElapsedMilliseconds);
			user = rri.User;
			message = rri.Message;
			method = rri.Method;
            defaultDomain = rri.DefaultDomain;
            sendUserDomain = rri.SendUserDomain;
        }
	}


    
    /// <summary>
    /// Serialized under the XML type name "Record"; all public fields are written and read back.
    /// </summary>
    [Serializable, RequiresBackwardCompatibility, System.Xml.Serialization.XmlType(TypeName = "Record")]
    public class RadiusRecordingItem
	{
		public Guid Key;

		public string Comments = "";
		public string User;
		public string Message;

		public DateTime TimeStamp;
		public string Machine;
		public string LorsaliaUserName;

		public RadiusPacket Sent;
		public RadiusPacket Received;

		public double ElapsedMilliseconds;

		public RadiusAuthenticationLayer.AuthMethod Method;

		public string DefaultDomain;
		public bool SendUserDomain;

		public RadiusRecordingItem() {}

        private static string MachinePath;

        /// <summary>
        /// Records the machine name, with the computer's domain added when one can be found; if the
        /// domain lookup fails, only the machine name is kept.
        /// </summary>
        static RadiusRecordingItem()
        {
            MachinePath = System.Environment.MachineName;
            try
            {
                MachinePath = MachinePath + "." + System.DirectoryServices.ActiveDirectory.Domain.GetComputerDomain().Name;
            }
            catch (Exception) { }
        }

		/// <summary>
		/// Stamps a new GUID key, the UTC time, the machine and the configured user name.
		/// </summary>
		public RadiusRecordingItem(RadiusPacket sent, RadiusPacket received, TimeSpan elapsed, string user, string message, RadiusAuthenticationLayer.AuthMethod method, string defaultDomain, bool sendUserDomain)
		{
			Key = Guid.NewGuid();
			User = user;
			Message = message;
			TimeStamp = DateTime.UtcNow;
            Machine = MachinePath;
			LorsaliaUserName = RadiusAuthenticationLayer.LorsaliaUserName;
			Sent = sent;
            // Called before the packet is assigned to the recording, so it runs before
            // serialization.
            Sent.RemovePassword();
            Received = received;
            ElapsedMilliseconds = elapsed.TotalMilliseconds;
			Method = method;
            DefaultDomain = defaultDomain;
            SendUserDomain = sendUserDomain;
        }
	}
}
