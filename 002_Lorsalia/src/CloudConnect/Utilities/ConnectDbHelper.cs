using System;
using System.Reflection;


using Lorsalia.CloudConnect;
using Lorsalia.Utilities;
using NHibernate;


namespace Lorsalia.CloudConnect.Utilities
{
	///<summary>
	///         On first access, we read the DB config file and load an NH session factory.
	///         This factory is supposed to be shared application-wide and exposed to external 
	///         assemblies to allow them to load a session with caching or a stateless session
	///</summary>
	public class ConnectDbHelper
	{
		///<summary>
		///         The NH session factory is supposed to be built only once per application
		///      It is a heavyweight object for a specific DB and connection parameters.
		///</summary>
		private static global::NHibernate.ISessionFactory s_SessionFactory;

		private static DbConfiguration s_DbConfiguration;
		
		public static global::NHibernate.ISessionFactory SessionFactory
		{
			get
			{
				// The factory is built on first access and then reused. The configuration is
				// cached on its own, so if CreateFactory throws, the next access retries without
				// reading the file again.
				if (s_SessionFactory == null)
				{
					if (s_DbConfiguration == null)
					{
						Assembly assm;
						// Any failure to load the assembly surfaces as an ApplicationException
						// naming it; the original exception is not attached.
						try
						{
							assm = Assembly.Load("MegaConnectRuntimeXapApi");
						}
						catch
						{
							throw new ApplicationException("Cannot find MegaConnectRuntimeXapApi assembly");
						}
						// The assembly is stored on the configuration and used by CreateFactory
						// whenever no assembly is passed in.
						s_DbConfiguration =
							DbConfiguration.Load(CloudConnectDefaultSettings.DbConfigFileName, assm);
					}
					s_SessionFactory = s_DbConfiguration.CreateFactory();
                }
				return s_SessionFactory;
			}
		}

		///<summary>
		///      Opens a session on the shared <see cref="ISessionFactory"/>
		///</summary>
		public static global::NHibernate.ISession OpenSessionWithCaching()
		{
			return SessionFactory.OpenSession();
		}

		///<summary>
		///      Opens a stateless session on the shared <see cref="ISessionFactory"/>
		/// </summary>
		public static global::NHibernate.IStatelessSession OpenStatelessSession()
		{
			return SessionFactory.OpenStatelessSession();
		}


	}
}
