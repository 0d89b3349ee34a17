/*
 * Keeps the link table KP_SmtpServers_Domains, which records which SMTP server belongs to which
 * domain as pairs of server id and domain id. Links are added one at a time, or with INSERT ...
 * SELECT statements: all default servers for one domain, or one server for every domain. Links are
 * removed by lists of server ids, lists of domain ids, or a single pair. Overloads without a
 * connection open one with CreateNewConnection(true) and dispose it. The pair is kept unique by
 * the constraint UC_SmtpServerId_DomainId, which CreateTable and UpgradeTableTo3_22_0_0 each
 * declare.
 */
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Cylerio.ASE.DAL.TableAdapters
{
    
    /// <summary>
    /// Every SQL statement this adapter runs is built against tableName.
    /// </summary>
    public class SmtpServers_SitesTableAdapter : DataTableAdapter<DataSetEAS.KP_SmtpServers_DomainsDataTable>
    {
        #region Fields

        /// <summary>
        /// Column names are read once from a typed link table in the constructor.
        /// </summary>
        private readonly string smtpServerIdColumnName;
        private readonly string domainIdColumnName;
        #endregion Fields


        #region Constructor

        public SmtpServers_SitesTableAdapter(DatabaseType databaseType)
            : base(databaseType)
        {
            // The table is built only to read column names.
            DataSetEAS.KP_SmtpServers_DomainsDataTable table = new DataSetEAS.KP_SmtpServers_DomainsDataTable();
            smtpServerIdColumnName = table.SmtpServerIdColumn.ColumnName;
            domainIdColumnName = table.DomainIdColumn.ColumnName;

            this.KeepConnectionOpen = true;
        }
        #endregion Constructor


        #region Methods

        /// <summary>
        /// Inserts a record
        /// </summary>
        /// <param name="dbConnection">The connection.</param>
        /// <param name="domainId">The domain id.</param>
        /// <param name="smtpServerId">The smtp server id</param>
        /// <returns></returns>
        public int Insert(DbConnection dbConnection, int domainId, int smtpServerId)
        {
            // The typed table supplies the DataColumn objects that CreateParameters pairs with the
            // values.
            DataSetEAS.KP_SmtpServers_DomainsDataTable table = new DataSetEAS.KP_SmtpServers_DomainsDataTable();

            var cmd = dbConnection.CreateCommand();

            var sql = queryBuilder.CreateInsertQueryWithParameters(tableName,
                                                              new[]
                                                                  {
                                                                      smtpServerIdColumnName,
                                                                      domainIdColumnName
                                                                  });
            // Once the unique constraint exists, inserting a pair that already exists is rejected
            // by the database and ExecuteNonQuery throws.
            cmd.CommandText = sql;

            // create connection parameters and insert parameters
            CreateParameters(cmd,
                             new[]
                                 {
                                     new KeyValuePair<DataColumn, object>(table.SmtpServerIdColumn, smtpServerId),
                                     new KeyValuePair<DataColumn, object>(table.DomainIdColumn, domainId),

                                 });

            // Returns the row count the database reports for the single insert.
            var rowsAffected = cmd.ExecuteNonQuery();
            return rowsAffected;
        }

        /// <summary>
        /// Links every default SMTP server to one domain in a single INSERT ... SELECT statement
        /// and returns the number of links created.
        /// </summary>
        public int InsertWithDefaultSmtpServers(int domainId)
        {
            using (DbConnection connection = CreateNewConnection(true))
            {
                var cmd = connection.CreateCommand();

                DataSetEAS.SmtpServersDataTable serversTable = new DataSetEAS.SmtpServersDataTable();
                var smtpDefaultCondition = queryBuilder.CreateEqualsConditionWithParameter(serversTable.SmtpDefaultColumn.ColumnName,
                                                                                           null);
                // The selected columns are each server's ID plus the domainId parameter as a
                // constant DomainId column; with domainId 4 and default servers 1 and 3, the rows
                // (1, 4) and (3, 4) are inserted and 2 is returned.
                string selectSql = queryBuilder.CreateSelectQuery(
                                            new[]
                                                {
                                                    serversTable.TableName + "." + serversTable.IDColumn.ColumnName,
                                                    "@" + domainIdColumnName + " AS DomainId"
                                                },
                                            serversTable.TableName, smtpDefaultCondition, null, false, false);

                // The select's two columns feed the link table's columns in the order
                // SmtpServerId, DomainId.
                var insertSql = queryBuilder.CreateInsertSelectQuery(tableName,
                                                                 new[]
                                                                {
                                                                    smtpServerIdColumnName,
                                                                    domainIdColumnName
                                                                },
                                                                 selectSql);

                cmd.CommandText = insertSql;

                // create connection parameters and insert parameters
                CreateParameter(cmd, domainId, "@" + domainIdColumnName);
                // The second parameter carries true for the default-server filter in the select.
                CreateParameter(cmd, true, "@" + serversTable.SmtpDefaultColumn);

                // If no server is a default, nothing is inserted and 0 is returned.
                var rowsAffected = cmd.ExecuteNonQuery();
                return rowsAffected;
            }
        }

        /// <summary>
        /// Links one server to every row in the Domains table; for smtpServerId 2 and domains 1, 5
        /// and 8 it inserts (2, 1), (2, 5) and (2, 8) and returns 3.
        /// </summary>
        public int InsertDefaultSmtpServerWithAllDomains(DbConnection dbConnection, int smtpServerId)
        {
            var cmd = dbConnection.CreateCommand();

            DataSetEAS.KP_SmtpServers_DomainsDataTable table = new DataSetEAS.KP_SmtpServers_DomainsDataTable();
            DataSetEAS.DomainsDataTable domainsTable = new DataSetEAS.DomainsDataTable();

            // The select has no condition, so every domain is included; the server id comes from a
            // parameter aliased to the link column's name.
            string selectSql = queryBuilder.CreateSelectQuery(
                                new[]
                                        {
                                            "@" + smtpServerIdColumnName + " AS " + smtpServerIdColumnName,
                                            domainsTable.TableName + "." + domainsTable.IdColumn.ColumnName
                                        },
                                        domainsTable.TableName, null, null, false, false);

            var insertSql = queryBuilder.CreateInsertSelectQuery(tableName,
                                                             new[]
                                                                {
                                                                    smtpServerIdColumnName,
                                                                    domainIdColumnName
                                                                },
                                                             selectSql);
            // The single parameter is created from the typed SmtpServerId column and the id is
            // bound to it.
            CreateAndAddParameter(cmd, table.SmtpServerIdColumn, smtpServerId);

            cmd.CommandText = insertSql;



            var rowsAffected = cmd.ExecuteNonQuery();
            return rowsAffected;
        }

        /// <summary>
        /// Same insert as above, run on a connection opened here and disposed when the call
        /// returns.
        /// </summary>
        public int InsertDefaultSmtpServerWithAllDomains(int smtpServerId)
        {
            using (DbConnection connection = CreateNewConnection(true))
            {
                return InsertDefaultSmtpServerWithAllDomains(connection, smtpServerId);
            }
        }
        /// <summary>
        /// Deletes records by smtp server id
        /// </summary>
        /// <param name="idList">The smtp server ids.</param>
        public int DeleteBySmtpServerId(List<int> idList)
        {
            // Wraps the overload below on its own connection.
            using (DbConnection connection = CreateNewConnection(true))
            {
                return DeleteBySmtpServerId(connection, idList);
            }
        }

        /// <summary>
        /// Deletes records by smtp server id
        /// </summary>
        /// <param name="dbConnection">The connection.</param>
        /// <param name="idList">The smtp server ids.</param>
        public virtual int DeleteBySmtpServerId(DbConnection dbConnection, List<int> idList)
        {
            // idList must not be null, because its Count is read first; the condition gets one
            // placeholder slot per id.
            var condition = queryBuilder.CreateConditionWithInWithParameters(smtpServerIdColumnName, new string[idList.Count]);
            var i = 0;
            var parameters = new List<DbParameter>();
            foreach (var id in idList)
            {
                var dbParameter = CreateParameter(smtpServerIdColumnName);
                // Parameter names are the column name plus the index, so for ids [5, 9] the
                // parameters end in 0 and 1 and hold 5 and 9.
                dbParameter.ParameterName = "@" + smtpServerIdColumnName + i.ToString();
                dbParameter.Value = id;
                parameters.Add(dbParameter);
                i = i + 1;
            }
            // Runs on the caller's connection and returns the number of links removed.
            return DeleteQuery(dbConnection, condition, parameters.ToArray());
        }
        public virtual int DeleteByDomainId(List<int> idList)
        {
            // A null or empty list returns -1 without running any query, which tells the caller
            // apart from a delete that matched 0 rows.
            if(idList == null || idList.Count == 0)
            {
                return -1;
            }
            // Builds the IN condition and indexed parameters the same way as DeleteBySmtpServerId,
            // but on the domain column.
            var condition = queryBuilder.CreateConditionWithInWithParameters(domainIdColumnName, new string[idList.Count]);
            var i = 0;
            var parameters = new List<DbParameter>();
            foreach (var id in idList)
            {
                var dbParameter = CreateParameter(domainIdColumnName);
                dbParameter.ParameterName = "@" + domainIdColumnName + i.ToString();
                dbParameter.Value = id;
                parameters.Add(dbParameter);
                i = i + 1;
            }
            // Uses the private helper that opens and disposes its own connection.
            return DeleteQuery(condition, parameters.ToArray());
        }

        /// <summary>
        /// Deletes a record by its id
        /// </summary>
        /// <param name="smtpServerId">The smtp server id.</param>
        /// <param name="domainId">The domain id.</param>
        public virtual int DeleteQuery(DbConnection connection, int? smtpServerId, int? domainId)
        {
            // condition
            var domainCondition = queryBuilder.CreateEqualsConditionWithParameter(domainIdColumnName, null);
            // The domain condition comes first and the server condition second, matching the order
            // of the parameters created below.
            var serverCondition = queryBuilder.CreateEqualsConditionWithParameter(smtpServerIdColumnName, null, false, false);

            var condition = queryBuilder.CombineConditions(new List<string>
                                                                       {
                                                                           domainCondition,
                                                                           serverCondition
                                                                       }, true);

            // parameters
            var parameters = new List<DbParameter>
                                 {
                                     CreateParameter(domainIdColumnName),
                                     CreateParameter(smtpServerIdColumnName)
                                 };
            // A missing domainId or smtpServerId is bound as DBNull.Value, because a parameter
            // cannot carry a C# null.
            parameters[0].Value = domainId.HasValue ? domainId.Value : (object)DBNull.Value;
            parameters[1].Value = smtpServerId.HasValue ? smtpServerId.Value : (object)DBNull.Value;

            // Runs on the caller's connection and returns the number of rows removed.
            return DeleteQuery(connection, condition, parameters.ToArray());
        }

        /// <summary>
        /// Same delete by pair as the overload above, run through the helper that opens its own
        /// connection.
        /// </summary>
        public virtual int DeleteQuery(int? smtpServerId, int? domainId)
        {
            // condition
            var domainCondition = queryBuilder.CreateEqualsConditionWithParameter(domainIdColumnName, null);
            var serverCondition = queryBuilder.CreateEqualsConditionWithParameter(smtpServerIdColumnName, null, false, false);

            var condition = queryBuilder.CombineConditions(new List<string>
                                                                       {
                                                                           domainCondition,
                                                                           serverCondition
                                                                       }, true);

            // parameters
            var parameters = new List<DbParameter>
                                 {
                                     CreateParameter(domainIdColumnName),
                                     CreateParameter(smtpServerIdColumnName)
                                 };
            parameters[0].Value = domainId.HasValue ? domainId.Value : (object)DBNull.Value;
            parameters[1].Value = smtpServerId.HasValue ? smtpServerId.Value : (object)DBNull.Value;

            return DeleteQuery(condition, parameters.ToArray());
        }

        /// <summary>
        /// Adds the unique constraint on the server and domain pair to an existing table.
        /// </summary>
        public bool UpgradeTableTo3_22_0_0(DbConnection dbConnection)
        {
            try
            {
                var cmd = dbConnection.CreateCommand();
                // The constraint name matches the one used in CreateTable, so both paths give the
                // same constraint.
                cmd.CommandText = string.Format(@"ALTER TABLE {0} ADD CONSTRAINT UC_SmtpServerId_DomainId UNIQUE ({1}, {2})",
                                                tableName,
                                                smtpServerIdColumnName,
                                                domainIdColumnName);
                cmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception exc)
            {
                // Failures, such as duplicate pairs already in the table or an existing constraint
                // with this name, are logged and reported as false.
                Logger.LogException(exc);
            }

            return false;
        }

        public override bool CreateTable(DbConnection dbConnection)
        {
            // Unlike the Alias constraint in SmtpServerTableAdapter, this constraint is added for
            // every database type.
            var uniqueConstraint = string.Format(@"CONSTRAINT UC_SmtpServerId_DomainId UNIQUE ({0}, {1})",
                                                 smtpServerIdColumnName,
                                                 domainIdColumnName);
            return base.CreateTable(new[]
                                        {
                                            uniqueConstraint
                                        }, dbConnection);
        }

        #endregion Methods


        #region helper


        /// <summary>
        /// Opens and disposes a connection around the delete below.
        /// </summary>
        private int DeleteQuery(string condition, Array parameters)
        {
            using (DbConnection connection = CreateNewConnection(true))
            {
                return DeleteQuery(connection, condition, parameters);
            }
        }

        /// <summary>
        /// Every delete in this adapter ends here: it builds DELETE for tableName with the given
        /// condition and attaches the parameters.
        /// </summary>
        private int DeleteQuery(DbConnection dbConnection, string condition, Array parameters)
        {
            var cmd = dbConnection.CreateCommand();

            var sql = queryBuilder.CreateDeleteQuery(tableName, condition);
            cmd.CommandText = sql;
            cmd.Parameters.AddRange(parameters);

            // execute the command
            var rowsAffected = cmd.ExecuteNonQuery();
            // Returns the number of rows the database reports as removed.
            return rowsAffected;
        }

        #endregion
    }
}
