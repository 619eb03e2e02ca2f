using System;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Common;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// Exports one database's tables, columns, indexes and foreign keys as an XML document.
    /// </summary>
    public class SqlServerDatabaseSchema
    {
        Server               m_ServerConnection;
        Database             m_Database;

        public SqlServerDatabaseSchema(string server, string databaseName, string user = null, string password = null)
        {
            ServerConnection connection;

            // With no user name, the password is ignored and the connection uses the server-only
            // constructor.
            if (String.IsNullOrEmpty(user))
                connection = new ServerConnection(server);
            else
                connection = new ServerConnection(server, user, password);

            m_ServerConnection = new Server(connection);
            m_Database = m_ServerConnection.Databases[databaseName];
        }

        public XDocument CreateDbSchemaXml()
        {
            // Tables are sorted by name, and so are their columns, indexes and foreign keys, so
            // that two snapshots of the same schema produce identical XML.
            XDocument xdoc = new XDocument(new XElement("DatabaseSchema", new XElement("Tables", from t in m_Database.Tables.Cast<Table>()
                                                                                                 orderby t.Name
                                                                                                 select ToXml(t)
                                                                                                 )));
            return xdoc;
        }

        private XElement ToXml(Table table)
        {
            return new XElement("Table",
                                    new XAttribute("Name", table.Name),
                                    new XElement("Columns", from c in table.Columns.Cast<Column>()
                                                            orderby c.Name
                                                            select ToXml(c)),
                                    new XElement("Indexes", from i in table.Indexes.Cast<Index>()
                                                            orderby i.Name
                                                            select ToXml(i)),
                                    new XElement("ForeignKeys", from i in table.ForeignKeys.Cast<ForeignKey>()
                                                                orderby i.Name
                                                                select ToXml(i))
                                                          
                                    );
        }

        private XElement ToXml(Index index)
        {
            string indexName = index.Name;
            // Every primary key index is written under the fixed name "Primary Key", so schemas
            // that differ only in generated key names produce the same output.
            if (index.IndexKeyType == IndexKeyType.DriPrimaryKey)
                indexName = "Primary Key";

            // Key columns and included columns go to separate attributes, each kept in collection
            // order rather than sorted, because key column order is part of the index.
            return new XElement("Index",
                                    new XAttribute("Name", indexName),
                                    new XAttribute("Columns", (
                                                                       from c in index.IndexedColumns.Cast<IndexedColumn>()
                                                                       where !c.IsIncluded
                                                                       select c.Name
                                                                       ).CslString()),
                                     new XAttribute("Included", (
                                                                      from c in index.IndexedColumns.Cast<IndexedColumn>()
                                                                      where c.IsIncluded
                                                                      select c.Name
                                                                       ).CslString()),
                                      new XAttribute("IndexType", index.IndexType),
                                      new XAttribute("IndexKeyType", index.IndexKeyType));
        }

        private XElement ToXml(ForeignKey fk)
        {
            string indexName = fk.Name;

            return new XElement("ForeignKey",
                                    new XAttribute("Name", indexName),
                                    new XAttribute("Columns", (
                                                                     from c in fk.Columns.Cast<ForeignKeyColumn>()
                                                                  select c.Name
                                                                       ).CslString()),
                                     new XAttribute("ReferencedTable", fk.ReferencedTable),
                                      new XAttribute("DeleteAction", fk.DeleteAction));
        }

        private XElement ToXml(Column column)
        {
            return new XElement("Column",
                                    new XAttribute("Name", column.Name),
                                    new XAttribute("SqlType", column.DataType.SqlDataType),
                                    new XAttribute("Type", column.DataType.Name),
                                    new XAttribute("MaxLength", column.DataType.MaximumLength),
                                    new XAttribute("Nullable", column.Nullable),
                                    new XAttribute("Default", column.DefaultConstraint != null ? column.DefaultConstraint.Text : "")
                                    );
        }
    }
}
