/*
 * Holds SQL Server connection settings with the password kept only in encrypted form, and turns
 * them into an NHibernate session factory or a connection string. The constructor validates the
 * authentication choice and encrypts a plain password through the shared static encryptor, and
 * GetPassword decrypts it only when a factory or connection string is built. Load reads the XML
 * that ToXml and Save write, and if the file holds a plain Password element it saves the file
 * again so that only the encrypted form remains.
 */
using System;
using System.Reflection;
using System.Xml.Linq;
using Lorsalia.CloudConnect.Utilities;
using System.IO;
using NHibernate.Connection;
using Lorsalia.Utilities;
using Lorsalia.Utilities.Generic;
using NHibernate;




namespace Lorsalia.CloudConnect.Utilities
{
	///<summary>
	///      Database connection settings.
	///      
	///      <example>
	///         Server may be a DNS name, an IP, a NETBIOS name and may end with
	///         '\' followed by a DB instance name, e.g.
	///            .
	///            .\SQLEXPRESS
	///            \\DNSNAME
	///            \\DNSName\SQLEXPRESS
	///            tcp:127.0.0.1\SQLEXPRESS
	///            tcp:localhost
	///            tcp:localhost\SQLEXPRESS
	///      </example>    
	///</summary>
	public class DbConfiguration : IDeepComparable
	{
		public string Server { get; set; }

		public string Database { get; set; }

		public string User { get; set; }

		/// <summary>
		/// Not stored but derived: true whenever User is null or empty, which the constructor
		/// forces when Windows authentication is chosen.
		/// </summary>
		public bool UseWindowsAuthentication
		{
			get { return string.IsNullOrEmpty(User); }
		}


		/// <summary>
		/// Write-only: null or empty stores an empty string, anything else is encrypted at once, so
		/// no field holds the plain text.
		/// </summary>
		public string Password
		{
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					m_EncryptedPassword = "";
				}
				else
				{
					m_EncryptedPassword = s_Encryptor.EncryptString(value);
				}
			}
		}

		public string GetEncryptedPassword()
		{
			return m_EncryptedPassword;
		}

		/// <summary>
		/// Decrypts on every call and returns an empty string when nothing is stored, as with
		/// Windows authentication.
		/// </summary>
		internal string GetPassword()
		{
			if (!string.IsNullOrEmpty(m_EncryptedPassword))
			{
				return s_Encryptor.DecryptString(m_EncryptedPassword);
			}
			return "";
		}

		public Assembly Assembly { get; set; }
		public int TimeOut { get; set; }



		private string m_EncryptedPassword = "";

		/// <summary>
		/// A null useWindowsAuthentication follows from the user: user "sa" with password "x"
		/// selects database authentication, while no user selects Windows authentication. Database
		/// authentication needs a user and one password form, plain or encrypted, never both.
		/// </summary>
		public DbConfiguration
		(string server, string database, string user = null, string password = null,
		bool? useWindowsAuthentication = null,
		string encryptedPassword = null,
		Assembly assembly = null,
        int timeout = 300)
		{
			DebuggingNoTranslate.AlwaysAssert(
				!string.IsNullOrEmpty(server),
				"Server may not be null or empty");
			DebuggingNoTranslate.AlwaysAssert(
				!string.IsNullOrEmpty(database),
				"Database may not be null or empty");
			bool useWinAuth = useWindowsAuthentication ??
				string.IsNullOrEmpty(user);
			bool useDbAuth = !string.IsNullOrEmpty(user);
			bool havePassword =
				!string.IsNullOrEmpty(password) ||
				!string.IsNullOrEmpty(encryptedPassword);
            DebuggingNoTranslate.AlwaysAssert(
				useWinAuth || (useDbAuth && havePassword),
                "User and password must be non-blank if useWindowsAuthentication is false");
			DebuggingNoTranslate.AlwaysAssert(
                string.IsNullOrEmpty(encryptedPassword) || string.IsNullOrEmpty(password),
				"Cannot supply both an encrypted and decrypted password");
			Assembly = assembly;
			Server = server;
			Database = database;
			User = user;
			// An encrypted password is kept as given, without being encrypted a second time.
			if (string.IsNullOrEmpty(encryptedPassword))
			{
				Password = password;
			}
			else
			{
				m_EncryptedPassword = encryptedPassword;
			}
			TimeOut = timeout;
            

			// Explicit Windows authentication overrides any supplied user and password, clearing
			// both so UseWindowsAuthentication then reads true.
			if (useWinAuth)
			{
				User = "";
				Password = "";
			}
		}

		/// <summary>
		/// An assembly passed here takes precedence over the Assembly property; one of them must be
		/// set, and TimeOut must be positive.
		/// </summary>
		public ISessionFactory CreateFactory(Assembly assm = null)
		{
			DebuggingNoTranslate.AlwaysAssert(
				!string.IsNullOrEmpty(Server),
				"Server must be specified");
			DebuggingNoTranslate.AlwaysAssert(
				!string.IsNullOrEmpty(Database),
				"Database must be specified");
			DebuggingNoTranslate.AlwaysAssert(
				(assm ?? Assembly) != null,
				"Assembly must be specified");
			DebuggingNoTranslate.AlwaysAssert(
				TimeOut > 0,
				"TimeOut must be > 0");
			
			return NHibernateUtils.CreateSessionFactory(
				assm ?? Assembly, Server, Database,
				User, GetPassword(), TimeOut);
		}

		internal string CreateConnectionString()
		{
			return DatabaseAccessSqlServer.MakeConnectionString(
				Server, Database, User, GetPassword());
		}

		///<summary>
		///         Saves the configuration as XML, with the password encrypted.
		///</summary>
		public void Save(string filename)
		{
			XDocument doc = ToXml();
			// Creates the target directory before writing.
			DirectoryUtils.EnsureDirectory(Path.GetDirectoryName(filename), false);
			XDocumentUtilities.SaveUtf8(doc, filename);
		}

		/// <summary>
		/// When includeComment is false, LINQ to XML skips the null content item. Only
		/// EncryptedPassword is written, never a plain Password element.
		/// </summary>
		public XDocument ToXml(bool includeComment = true)
		{
			string commentText =
@"
    To change the database user/password/server/name, use
        ConnectCli SetDatabaseConnectionRecovery ...
    or do an Upgrade/Redeploy
  ";

			return
				new XDocument(
					new XElement("DatabaseConfiguration",
						new XElement("Server",
							Server),
						new XElement("Database",
							Database),
						new XElement("User",
							User),
						includeComment ? new XComment(commentText) : null,
						new XElement("EncryptedPassword",
							m_EncryptedPassword),
					new XElement("Timeout", TimeOut)
					));
		}

		/// <summary>
		/// Server, Database, User and Timeout must be present and Timeout must parse as an integer,
		/// or the read throws; Password and EncryptedPassword default to empty. Authentication is
		/// inferred from whether User is empty.
		/// </summary>
		public static DbConfiguration Load(string filename,
			Assembly assm = null)
		{
			XDocument doc = XDocument.Load(filename);
			string server =
				doc.Element("DatabaseConfiguration").Element("Server").Value;
			string database =
				doc.Element("DatabaseConfiguration").Element("Database").Value;
			string username =
				doc.Element("DatabaseConfiguration").Element("User").Value;
			string password =
				XDocumentUtilities.XPathValue(doc.Root, "Password", "");
			string encryptedPassword =
				XDocumentUtilities.XPathValue(doc.Root, "EncryptedPassword", "");
			int timeout =
				int.Parse(doc.Element("DatabaseConfiguration").Element("Timeout").Value);
			DbConfiguration dbConfiguration =
				new DbConfiguration(server, database, username, password, null,
				encryptedPassword, assm, timeout);
			// The constructor has already encrypted a plain Password from the file, so saving back
			// replaces it with EncryptedPassword.
			if (!String.IsNullOrEmpty(XDocumentUtilities.XPathValue(doc.Root,
				"Password", "")))
			{
				dbConfiguration.Save(filename);
			}
			return dbConfiguration;
		}

		public override string ToString()
		{
            string res;
			// Shows asterisks in place of the password, or nothing when none is stored.
			res = String.Format("<Db Server={0};  Database={1};  User={2}; Pwd={3}>",
				Server, Database, User, (string.IsNullOrEmpty(m_EncryptedPassword)
					? "" : "**********"));
			return res;
		}
		
		public bool DeepCompare(Object compareTo)
		{
			DeepCompareUtils.AssertPropertyCount<DbConfiguration>(this, 8);
			DbConfiguration compareToDbConfig =
				compareTo as DbConfiguration;
			// A null User matches an empty one, passwords compare in encrypted form, and
			// assemblies match by reference or by full name.
			return DeepCompareUtils.Result
				(compareToDbConfig != null &&
				Database == compareToDbConfig.Database &&
				Server == compareToDbConfig.Server &&
				(User ?? "") == (compareToDbConfig.User ?? "") &&
				m_EncryptedPassword == compareToDbConfig.m_EncryptedPassword &&
				(Assembly == compareToDbConfig.Assembly ||
				Assembly?.FullName ==
					compareToDbConfig.Assembly?.FullName) &&
				TimeOut == compareToDbConfig.TimeOut);
		}
		private static string s_EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";
		private static SimpleEncryptor s_Encryptor =
			new SimpleEncryptor(s_EncryptionKey,
				new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
	}
}
