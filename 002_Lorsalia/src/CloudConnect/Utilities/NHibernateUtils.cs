using Lorsalia.Utilities.Generic;
using NHibernate;
using NHibernate.Cfg;
using NHibernate.SqlCommand;
using NHibernate.Transform;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Xml;
using System.Xml.Linq;
using Environment = NHibernate.Cfg.Environment;

namespace Lorsalia.CloudConnect.Utilities
{
  public static class NHibernateUtils
  {
    public const int DEFAULT_TIMEOUT_SEC = 300;
    public const string SQL_SERVER_VARIABLE_NAME = "sqlServer";
    public const string SQL_DATABASE_VARIABLE_NAME = "sqlDatabase";
    public const string SQL_USER_VARIABLE_NAME = "sqlUser";
    public const string SQL_PASSWORD_VARIABLE_NAME = "sqlPassword";
    public const string SQL_CONNECTION_STRING_VARIABLE_NAME = "sqlConnectionString";
    public const string SQL_USE_WINDOWS_AUTHENTICATION_VARIABLE_NAME = "sqlUseWindowsAuthentication";

    /// <summary>
    /// Builds a session factory from hibernate.cfg.xml found next to the assembly, with its
    /// connection string property replaced by one built from the arguments. No mapping assembly is
    /// added here.
    /// </summary>
    public static ISessionFactory CreateSessionFactory( string DatabaseServer, string DatabaseName, bool UseWindowsAuthentication, string DatabaseUser, string DatabasePassword )
    {
      var cfg = new Configuration();
			
			// Load configuration from XML file
      using( var reader = new System.IO.StringReader( ExpandHibernateConfig( System.IO.File.ReadAllText( FileUtilities.FindInCurrentAssemblyDirectory( "hibernate.cfg.xml", true ) ), DatabaseServer, DatabaseName, UseWindowsAuthentication, DatabaseUser, DatabasePassword ) ) )
      {
        //Load configuration from XML file
        cfg.Configure( XmlReader.Create( reader ) );

        return cfg.BuildSessionFactory();
      }
    }

    public static ISessionFactory CreateSessionFactory( string DatabaseServer, string DatabaseName, string DatabaseUser, string DatabasePassword )
    {
      // An empty or null user selects Windows authentication, so the user and password are then
      // not placed in the connection string.
      return CreateSessionFactory( DatabaseServer, DatabaseName, string.IsNullOrEmpty( DatabaseUser ), DatabaseUser, DatabasePassword );
    }


    public static ISessionFactory CreateSessionFactory( System.Reflection.Assembly assm, string databaseServer, string databaseName, string databaseUser, string databasePassword, int databaseTimeoutSec = DEFAULT_TIMEOUT_SEC )
    {
      var useWindowsAuth = string.IsNullOrEmpty( databaseUser );

      // The config text is rewritten before NHibernate parses it, so the connection string in the
      // file on disk is never used.
      var x = ExpandHibernateConfig( System.IO.File.ReadAllText( FileUtilities.FindInCurrentAssemblyDirectory( "hibernate.cfg.xml", true ) ),
        databaseServer, databaseName, useWindowsAuth, databaseUser, databasePassword );

      var cfg = new Configuration();
      using( var reader = new System.IO.StringReader( x ) )
      {
        //Load configuration from XML file
        cfg.Configure( XmlReader.Create( reader ) );
      }

      // Refer database entities schemas to be used
      cfg.AddAssembly( assm );

      // Set after Configure so the timeout argument overrides any command timeout given in the
      // file; the default is 300 seconds.
      cfg.Properties[ Environment.CommandTimeout ] = databaseTimeoutSec.ToString();

      return cfg.BuildSessionFactory();
    }

    /// <summary>
    /// When args are given, stmt is a composite format string and the values are pasted in as text,
    /// not bound as parameters. With no args, braces in stmt are passed through unchanged.
    /// </summary>
    public static int ExecuteUpdate( this IStatelessSession sess, string stmt, params object[] args )
    {
      if( args.Any() )
      {
        stmt = string.Format( stmt, args );
      }

      return sess.CreateSQLQuery( stmt ).ExecuteUpdate();
    }

    /// <summary>
    /// Expects zero or one row of a single column. Two or more rows, or a row with several columns,
    /// fail the assertion; an empty result returns default(T) and asserts unless allowNull is set.
    /// </summary>
    public static T ExecuteScalar<T>( this IQuery query, bool allowNull = false )
    {
      var res = query.List();
      DebuggingNoTranslate.AlwaysAssert( res.Count < 2, "Have > 1 result" );
      if( res.Count == 0 )
      {
        DebuggingNoTranslate.AlwaysAssert( allowNull, "No values found" );
        return default( T );
      }
      //if result is list (i.e. not one column)
      if( res[ 0 ] is object[] )
      {
        DebuggingNoTranslate.AlwaysAssert( false, "Have > 1 column" );
        return default( T );
      }

      DebuggingNoTranslate.AlwaysAssert( res[ 0 ] is T, "Expected a {0} but got a {1}", typeof( T ).Name, res[ 0 ].GetType().Name );
      return ( T ) res[ 0 ];
    }

    public static void ExecuteScript( this IStatelessSession sess, string scriptFile )
    {
      // Splits the script on lines that hold only "go" in any case, with optional surrounding
      // whitespace. Each batch runs as its own statement, and blank batches are skipped.
      var partition = System.Text.RegularExpressions.Regex.Split(
        System.IO.File.ReadAllText( scriptFile ),
        "^\\s*go\\s*$",
        System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Multiline ).ToList();

      foreach( var stmt in partition )
      {
        if( !string.IsNullOrWhiteSpace( stmt ) )
          sess.ExecuteUpdate( stmt );
      }
    }

    public static void DropColumn( this IStatelessSession sess, string tableName, string column )
    {
      sess.ExecuteUpdate( "alter table {0} drop column {1}", tableName, column );
    }

    /// <summary>
    /// Adds a column, optionally filling existing rows with defaultValue. A NOT NULL column needs a
    /// non-null default. Int and string defaults are written into the DDL as literals; other types
    /// are bound as a parameter in an update.
    /// </summary>
    public static void AddColumn( this IStatelessSession sess, string tableName, string column, string colType, object defaultValue, bool canBeNull )
    {
      DebuggingNoTranslate.AlwaysAssert( defaultValue != null || canBeNull, "For a NOT NULL column, the default value cannot be null" );

      //If the new column can't be null, we must include a default value and a default constraint. We really only support an int/string default here.
      if( defaultValue != null && ( defaultValue is string || defaultValue is int ) )
      {
        //add column and set the column values to the default value specified by the constraint
        sess.ExecuteUpdate( "alter table {0} add [{1}] {2} not null constraint TmpConstraint default {3}", tableName, column, colType, ValToInsert( defaultValue ) );
        //drop the constraint (to make the column a normal column). the set values stay.
        sess.ExecuteUpdate( "alter table {0} drop constraint TmpConstraint", tableName );
        // The column was created NOT NULL to take the default, so it is relaxed afterwards when
        // nulls are allowed.
        if( canBeNull )
        {
          sess.ExecuteUpdate( "alter table {0} alter column [{1}] {2} null", tableName, column, colType, ValToInsert( defaultValue ) );
        }
      }
      else
      {
        //NOTE this routine assumes we're adding a new column (no replacement). Add this first
        sess.ExecuteUpdate( "alter table {0} add [{1}] {2}", tableName, column, colType );
        if( defaultValue != null )
        {
          var q = sess.CreateSQLQuery( String.Format( "update {0} set [{1}] = :value", tableName, column ) );
          q.SetParameter( "value", defaultValue );
          q.ExecuteUpdate();
          

          // NOT NULL is only applied after every row has been given a value, or the alter would
          // fail on rows still holding null.
          if( !canBeNull )
          {
            //must not be null. add not null constraint
            sess.ExecuteUpdate( "alter table {0} alter column [{1}] {2} not null", tableName, column, colType );
          }
        }
      }
    }

    /// <summary>
    /// Renders a value as a T-SQL literal. Single quotes are doubled, so O'Brien becomes
    /// 'O''Brien'. Only null, int and string are supported; any other type asserts and yields null.
    /// </summary>
    private static string ValToInsert( object v )
    {
      if( v == null )
        return "null";
      if( v is int )
        return v.ToString();
      if( v is string )
        return "'" + ( ( string ) v ).Replace( "'", "''" ) + "'";

      DebuggingNoTranslate.AlwaysAssert( false, "Unsupported type {0} for {1}", v.GetType(), v );
      return null;
    }

    /// <summary>
    /// The timing block covers only the opening of the session; the caller owns the returned
    /// session and must dispose it.
    /// </summary>
    public static IStatelessSession TimedOpenStatelessSession( this ISessionFactory factory )
    {
      using( Timed.Block( "TimedOpenStatelessSession" ) )
      {
        return factory.OpenStatelessSession();
      }
    }

    public static void InitTable( ISessionFactory factory, string tablename, IEnumerable<string> columnNames, IEnumerable<List<object>> values )
    {
      using( var session = TimedOpenStatelessSession( factory ) )
      {
        InitTable( session, tablename, columnNames, values );
      }
    }

    /// <summary>
    /// Replaces the whole contents of the table. Rows go in as literal insert statements, sent in
    /// batches of up to 100 rows each, so 250 rows take three round trips. Each row's value list
    /// must follow the order of columnNames.
    /// </summary>
    public static void InitTable( IStatelessSession session, string tablename, IEnumerable<string> columnNames, IEnumerable<List<object>> values )
    {
      using( Timed.Block( "InitTable" ) )
      {
        session.ExecuteUpdate( "delete from [{0}]", tablename );

        string columnNamesList = columnNames.CslString();

        var groups = values.ToList().PartitionToChunksOfSize(100);
        foreach( var group in groups )
        {
          System.Text.StringBuilder sb = new System.Text.StringBuilder();

          foreach( var vals in group )
          {
            var valsToInsert = vals.Select( ValToInsert ).CslString();

            sb.AppendFormat( "insert into [{0}]({1}) values({2})\r\n", tablename, columnNamesList, valsToInsert );
          }

          session.ExecuteUpdate( sb.ToString() );
        }
      }
    }

    /// <summary>
    ///groupSize=1 => no transaction. groupSize==0: just one tx
    /// </summary>
    public static void TransformAllObjects<T>( this IStatelessSession session, Func<T, bool> transformer, int groupSize = 10 ) where T : class
    {
      ITransaction tx = null;
      try
      {
        int groupNum = 0;
        // The whole table is loaded into memory before any update is made.
        foreach( var perh in session.QueryOver<T>().List() )
        {
          if( transformer( perh ) )
          {
            // A new transaction starts lazily, at the first changed object after the previous
            // commit, so no transaction is opened when nothing changes.
            if( tx == null && groupSize != 1 )
            {
              tx = session.BeginTransaction();
              groupNum = 0;
            }
            session.Update( perh );
            groupNum++;
            if( tx != null && groupNum == groupSize )
            {
              //would be nice to run this while building the next batch but can't watch out for race conditions updating perh
              tx.Commit();
              tx.Dispose();
              tx = null;
            }
          }
        }
      }
      finally
      {
        // Commits the last partial group. This also runs when an exception is thrown, so updates
        // made before the failure are committed, not rolled back.
        if( tx != null )
        {
          tx.Commit();
          tx.Dispose();
        }
      }
    }

    /// <summary>
    /// Probes the sysadmin role check and only writes a message if the query throws. The 0/1 result
    /// is not acted on.
    /// </summary>
    public static void EnsureAdministrator( ISessionFactory factory )
    {
      //if we don't have enough RIGHTS to create tables and indexes, we'll fail later. Test that we have enough rights here
      try
      {
        using( var session = factory.OpenStatelessSession() )
        {
          //https://msdn.microsoft.com/library/ms186817.aspx
          /*
            Indicates if the current user's access token contains the security identifier (SID) for the built-in sysadmin role. 
            Users in the sysadmin server role have full privileges. 
            Possible results are the following. 
            1 = ON for the current security context  
            0 = OFF for the current security context  
            NULL = Input was not valid (for example, spaces were entered) or the specified role does not exist
          */
          NHibernateUtils.ExecuteScalar<int>( session.CreateSQLQuery( "select is_srvrolemember('sysadmin')" ) );
        }
      }
      catch
      {
        //this happens "by design" if DB is SQL Express
        Console.WriteLine( "Cannot determine if the db user is db administrator" );
      }
    }

    /// <summary>
    /// Creates index &lt;indexName&gt; on &lt;indexBody&gt; if no index of that name exists.
    ///   * This method does not replace the index. Let ReplaceIndex attempt to replace it and drop it if cannot be replaced.
    /// </summary>
    /// <param name="session"></param>
    /// <param name="indexName"></param>
    /// <param name="indexBody"></param>
    public static void CreateIndexIfNotExisting( this IStatelessSession session, string indexName, string indexBody )
    {
      // indexName and indexBody are concatenated into the SQL text; only the existence check binds
      // indexName as a parameter. The check looks the name up across all tables.
      var query = session.CreateSQLQuery( "if not exists(select * from sys.indexes where name = :name) create index " + indexName + " on " + indexBody );
      query.SetString( "name", indexName ).ExecuteUpdate();
    }

    /// <summary>
    /// Must at least contain this header
    /// [clustered or non clustered] create index &lt;indexname&gt; on &lt;tableName>
    ///   * This method does not replace the index. Let ReplaceIndex attempt to replace it and drop it if cannot be replaced.
    /// </summary>
    public static void CreateIndexIfNotExisting( this IStatelessSession session, string newIndexDefinition )
    {
      // The index name is taken from the definition, so the existence check matches what the
      // statement creates. A CLUSTERED keyword is allowed before INDEX.
      var m = System.Text.RegularExpressions.Regex.Match( newIndexDefinition, @"create\s+(clustered\s+)?index\s+(\S+)\s+on\s+([^(]+)", System.Text.RegularExpressions.RegexOptions.IgnoreCase );
      DebuggingNoTranslate.AlwaysAssert( m.Success, "Cannot parse index and table from {0}", newIndexDefinition );

      var indexName = m.Groups[2].Value;

      var query = session.CreateSQLQuery( "if not exists(select * from sys.indexes where name = :name) " + newIndexDefinition );
      query.SetString( "name", indexName ).ExecuteUpdate();
    }

    /// <summary>
    /// Drops the named index and then runs the new definition. Unlike the create method, the
    /// pattern here does not accept CLUSTERED. The drop fails if the index does not exist.
    /// </summary>
    public static void ReplaceIndex( this IStatelessSession session, string newIndexDefinition )
    {
      var m = System.Text.RegularExpressions.Regex.Match( newIndexDefinition, @"create\s+index\s+(\S+)\s+on\s+([^(]+)", System.Text.RegularExpressions.RegexOptions.IgnoreCase );
      DebuggingNoTranslate.AlwaysAssert( m.Success, "Cannot parse index and table from {0}", newIndexDefinition );

      // The table group stops at the first "(", so trailing spaces before the column list are
      // trimmed off.
      var tableName = m.Groups[2].Value.Trim();
      var indexName = m.Groups[1].Value;

      var dropIndexDefn = "drop index " + indexName + " on " + tableName;
      session.CreateSQLQuery( dropIndexDefn ).ExecuteUpdate();

      session.CreateSQLQuery( newIndexDefinition ).ExecuteUpdate();
    }

    /// <summary>
    /// Replaces the value of the "connection.connection_string" property in the hibernate configuration
    ///   with a connection string built from the supplied database settings
    /// </summary>
    public static string ExpandHibernateConfig( string hibernateCfg, string databaseServer, string databaseName, bool useWindowsAuth, string user, string pwd )
    {
      Dictionary<string, string> variables = new Dictionary<string, string>();
      AddSqlVariables( variables, databaseServer, databaseName, useWindowsAuth, user, pwd );

      XDocument doc = XDocument.Parse( hibernateCfg );
      // Only the first connection.connection_string property is replaced. If the file has none,
      // ele is null and the assignment throws.
      var ele = doc.Descendants().FirstOrDefault( t => t.Name.LocalName == "property" && t.Attribute( "name" )?.Value == "connection.connection_string" );
      ele.Value = variables[ SQL_CONNECTION_STRING_VARIABLE_NAME ];

      hibernateCfg = doc.ToString();

      return hibernateCfg;
    }

    /// <summary>
    /// Fills variables with the server, database, user, password, authentication flag and
    /// connection string. A non-blank connection string already present in variables takes
    /// precedence over building one from the parts.
    /// </summary>
    public static void AddSqlVariables( Dictionary<string, string> variables, string dbServer, string dbName, bool useWindowsAuth, string dbUser, string dbPassword )
    {
      string connString;
      if( variables.ContainsKey( SQL_CONNECTION_STRING_VARIABLE_NAME ) && !string.IsNullOrWhiteSpace( variables[ SQL_CONNECTION_STRING_VARIABLE_NAME ] ) )
      {
        connString = variables[ SQL_CONNECTION_STRING_VARIABLE_NAME ];
      }
      else
      {
        connString = useWindowsAuth ?
          string.Format( "Server={0};initial catalog={1};Integrated Security=SSPI", dbServer, dbName ) :
            string.Format( "Server={0};initial catalog={1};User ID={2};Password={3}", dbServer, dbName, DatabaseAccess.QuoteItemForConnectionString( dbUser ), DatabaseAccess.QuoteItemForConnectionString( dbPassword ) );
      }

      variables[ SQL_SERVER_VARIABLE_NAME ] = dbServer;
      variables[ SQL_DATABASE_VARIABLE_NAME ] = dbName;
      variables[ SQL_USER_VARIABLE_NAME ] = dbUser;
      variables[ SQL_PASSWORD_VARIABLE_NAME ] = dbPassword;
      variables[ SQL_USE_WINDOWS_AUTHENTICATION_VARIABLE_NAME ] = useWindowsAuth.ToString();
      variables[ SQL_CONNECTION_STRING_VARIABLE_NAME ] = connString;
    }

    /// <summary>
    /// A default (zero) timeout leaves the command's own timeout in place. Fractional seconds are
    /// truncated.
    /// </summary>
    public static System.Data.DataTable Execute( IStatelessSession session, string stmt, TimeSpan timeout = default( TimeSpan ) )
    {
      var command = session.Connection.CreateCommand();
      if( timeout != default( TimeSpan ) )
        command.CommandTimeout = ( int ) ( timeout.TotalSeconds );
      command.CommandText = stmt;
      var res = new System.Data.DataTable();
      using( var adapter = new CustomDataAdapter() )
      using( var reader = command.ExecuteReader() )
      {
        adapter.FillFromReader( res, reader );
      }

      return res;
    }

    public static DatabaseInformation GetDatabaseInformation( this IStatelessSession session )
    {
      const string GetDatabaseInfoQuery = "exec GetDatabaseInfo";

      using( var command = session.Connection.CreateCommand() )
      {
        command.CommandText = GetDatabaseInfoQuery;

        using( var reader = command.ExecuteReader() )
        {
          // Only the first row is read; null is returned when the procedure yields no rows.
          while( reader.Read() )
          {
            return new DatabaseInformation()
            {
              Version = ( string ) reader[ 0 ],
              Edition = ( string ) reader[ 1 ],
              ServerName = ( string ) reader[ 2 ],
              DatabaseName = ( string ) reader[ 3 ],
              MaxSizeMB = ( int ) reader[ 4 ] == 0 ? int.MaxValue : ( int ) reader[ 4 ],
              CurrentSizeMB = ( int ) Math.Round( ( decimal ) reader[ 5 ] )
            };
          }
        }
      }

      return null;
    }
  }

  /// <summary>
  /// Echoes every prepared SQL statement to the console and to the trace log at warning level, and
  /// returns it unchanged.
  /// </summary>
  public class LoggingInterceptor : EmptyInterceptor
  {
    readonly string TRACE_CATEGORY = "Lorsalia.MegaConnect.DeployTools";

    public override SqlString OnPrepareStatement( SqlString sql )
    {
      Console.WriteLine( "SqlString={0}\n", sql );
      Log.TraceWarning( TRACE_CATEGORY, "SqlString={0}", sql );
      return sql;
    }
  }
}
