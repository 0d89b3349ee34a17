/*
 * Reads and writes rows of the email settings table and maps each row to a DomainEmailSettings
 * object. Each object holds three template and subject-prefix pairs (alert, mail, newsletter) plus
 * an id, a name, a country code and a language code. The constructor reads every column name from
 * the typed EmailSettingsDataTable, and the insert, update, delete and select methods build their
 * SQL from those names through the inherited queryBuilder. Inserts and updates bind values as
 * parameters named "@" plus the column name, while deletes and id-filtered selects pass the ids to
 * an IN condition as values. Selected rows go through CreateDomainEmailSettingsList, which turns
 * each row into an object and drops rows that fail to convert.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Data.Common;
using System.Data;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DAL.TableAdapters;
using Cylerio.ASE.DataModel;

namespace Cylerio.ASE.DAL.TableAdapters
{
    public class DomainEmailSettingsTableAdapter : DataTableAdapter<DataSetEAS.EmailSettingsDataTable>
    {

        /// <summary>
        /// Column names copied from the typed table in the constructor. Every query and every "@"
        /// parameter name in this class is built from them, so they must match the schema that data
        /// table describes.
        /// </summary>
        public readonly string IdColumnName;
        public readonly string NameColumnName;
        public readonly string EmailAlertTemplateColumnName;
        public readonly string EmailMailTemplateColumnName;
        public readonly string EmailNewsletterTemplateColumnName;
        public readonly string AlertSubjectPrefixColumnName;
        public readonly string NewsletterSubjectPrefixColumnName;
        public readonly string MailSubjectPrefixColumnName;
        public readonly string CountryCodeColumnName;
        public readonly string LanguageCodeColumnName;


        public DomainEmailSettingsTableAdapter(DatabaseType databaseType)
            : base(databaseType)
        {
            // A fresh table instance is created only to read its column metadata; it holds no rows
            // and is not kept.
            var emailSettingsTable = new DataSetEAS.EmailSettingsDataTable();
            this.IdColumnName = emailSettingsTable.IdColumn.ColumnName;
            this.NameColumnName = emailSettingsTable.NameColumn.ColumnName;
            this.EmailAlertTemplateColumnName = emailSettingsTable.AlertTemplateColumn.ColumnName;
            this.EmailMailTemplateColumnName = emailSettingsTable.EmailTemplateColumn.ColumnName;
            this.EmailNewsletterTemplateColumnName = emailSettingsTable.NewsletterTemplateColumn.ColumnName;
            this.AlertSubjectPrefixColumnName = emailSettingsTable.AlertSubjectPrefixColumn.ColumnName;
            this.NewsletterSubjectPrefixColumnName = emailSettingsTable.NewsletterSubjectPrefixColumn.ColumnName;
            this.MailSubjectPrefixColumnName = emailSettingsTable.EmailSubjectPrefixColumn.ColumnName;
            this.CountryCodeColumnName = emailSettingsTable.CountryCodeColumn.ColumnName;
            this.LanguageCodeColumnName = emailSettingsTable.LanguageCodeColumn.ColumnName;

            this.KeepConnectionOpen = true;
        }

        /// <summary>
        /// Inserts one row and returns the result of the base class's InsertAndReturnId for this
        /// command and connection.
        /// </summary>
        public virtual int? InsertAndReturnId(DomainEmailSettings domainEmailSettings)
        {
            using (DbConnection connection = this.CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();

                // The id column is left out of the list, so its value is not supplied here. The
                // nine names must line up one for one with the nine parameters added below.
                var insertQuery = this.queryBuilder.CreateInsertQueryWithParameters(DataTableAdapter<DataSetEAS.EmailSettingsDataTable>.tableName,
                    new[] { 
                        EmailNewsletterTemplateColumnName,
                        EmailAlertTemplateColumnName, 
                        EmailMailTemplateColumnName, 
                        NewsletterSubjectPrefixColumnName, 
                        AlertSubjectPrefixColumnName, 
                        MailSubjectPrefixColumnName, 
                        CountryCodeColumnName,
                        LanguageCodeColumnName,
                        NameColumnName
                    });

                command.CommandText = insertQuery;
                // Each nested settings object is dereferenced here, so a null
                // NewsletterEmailSettings, AlertEmailSettings or MailEmailSettings throws before
                // the command runs. The six template and prefix values are bound as DbType.String,
                // and the three values further down are bound through the overload without an
                // explicit DbType.
                DataTableAdapter<DataSetEAS.EmailSettingsDataTable>.CreateParameter(command, domainEmailSettings.NewsletterEmailSettings.Template, "@" + EmailNewsletterTemplateColumnName, DbType.String);
                DataTableAdapter<DataSetEAS.EmailSettingsDataTable>.CreateParameter(command, domainEmailSettings.AlertEmailSettings.Template, "@" + EmailAlertTemplateColumnName, DbType.String);
                DataTableAdapter<DataSetEAS.EmailSettingsDataTable>.CreateParameter(command, domainEmailSettings.MailEmailSettings.Template, "@" + EmailMailTemplateColumnName, DbType.String);
                DataTableAdapter<DataSetEAS.EmailSettingsDataTable>.CreateParameter(command, domainEmailSettings.NewsletterEmailSettings.SubjectPrefix, "@" + NewsletterSubjectPrefixColumnName, DbType.String);
                DataTableAdapter<DataSetEAS.EmailSettingsDataTable>.CreateParameter(command, domainEmailSettings.AlertEmailSettings.SubjectPrefix, "@" + AlertSubjectPrefixColumnName, DbType.String);
                DataTableAdapter<DataSetEAS.EmailSettingsDataTable>.CreateParameter(command, domainEmailSettings.MailEmailSettings.SubjectPrefix, "@" + MailSubjectPrefixColumnName, DbType.String);

                DataTableAdapter<DataSetEAS.EmailSettingsDataTable>.CreateParameter(command, domainEmailSettings.CountryCode, "@" + CountryCodeColumnName);
                DataTableAdapter<DataSetEAS.EmailSettingsDataTable>.CreateParameter(command, domainEmailSettings.LanguageCode, "@" + LanguageCodeColumnName);

                DataTableAdapter<DataSetEAS.EmailSettingsDataTable>.CreateParameter(command, domainEmailSettings.Name, "@" + NameColumnName);

                return base.InsertAndReturnId(command, connection);
            }
        }

        /// <summary>
        /// Deletes every email settings row whose id is in idList and returns the affected row
        /// count. The ids go to CreateConditionWithIn as boxed values rather than as bound
        /// parameters, and a null list becomes an empty array through CastToObjectArray.
        /// </summary>
        public int DeleteQuery(List<int> idList)
        {
            using (DbConnection connection = this.CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();

                var condition = this.queryBuilder.CreateConditionWithIn(this.IdColumnName, CastToObjectArray(idList), false, true);
                var deleteQuery = this.queryBuilder.CreateDeleteQuery(DataTableAdapter<DataSetEAS.EmailSettingsDataTable>.tableName, condition);

                command.CommandText = deleteQuery;

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Overwrites the nine non-id columns of the row whose id equals domainEmailSettings.Id and
        /// returns the affected row count, which is 0 when no row has that id. The id is placed in
        /// the WHERE text by CreateEqualsCondition, while the column values are bound as parameters
        /// in the same order as the insert, so a column added to one method must be added to the
        /// other.
        /// </summary>
        public virtual int UpdateQuery(DomainEmailSettings domainEmailSettings)
        {
            using (DbConnection connection = this.CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();

                string whereCondition = this.queryBuilder.CreateEqualsCondition(this.IdColumnName, domainEmailSettings.Id);

                var insertQuery = this.queryBuilder.CreateUpdateQueryWithParameters(DataTableAdapter<DataSetEAS.EmailSettingsDataTable>.tableName,
                    new[] { 
                        EmailNewsletterTemplateColumnName, 
                        EmailAlertTemplateColumnName, 
                        EmailMailTemplateColumnName, 
                        NewsletterSubjectPrefixColumnName, 
                        AlertSubjectPrefixColumnName, 
                        MailSubjectPrefixColumnName, 
                        CountryCodeColumnName,
                        LanguageCodeColumnName,
                        NameColumnName
                    },
                    whereCondition);

                command.CommandText = insertQuery;
                DataTableAdapter<DataSetEAS.EmailSettingsDataTable>.CreateParameter(command, domainEmailSettings.NewsletterEmailSettings.Template, "@" + EmailNewsletterTemplateColumnName, DbType.String);
                DataTableAdapter<DataSetEAS.EmailSettingsDataTable>.CreateParameter(command, domainEmailSettings.AlertEmailSettings.Template, "@" + EmailAlertTemplateColumnName, DbType.String);
                DataTableAdapter<DataSetEAS.EmailSettingsDataTable>.CreateParameter(command, domainEmailSettings.MailEmailSettings.Template, "@" + EmailMailTemplateColumnName, DbType.String);
                DataTableAdapter<DataSetEAS.EmailSettingsDataTable>.CreateParameter(command, domainEmailSettings.NewsletterEmailSettings.SubjectPrefix, "@" + NewsletterSubjectPrefixColumnName, DbType.String);
                DataTableAdapter<DataSetEAS.EmailSettingsDataTable>.CreateParameter(command, domainEmailSettings.AlertEmailSettings.SubjectPrefix, "@" + AlertSubjectPrefixColumnName, DbType.String);
                DataTableAdapter<DataSetEAS.EmailSettingsDataTable>.CreateParameter(command, domainEmailSettings.MailEmailSettings.SubjectPrefix, "@" + MailSubjectPrefixColumnName, DbType.String);

                DataTableAdapter<DataSetEAS.EmailSettingsDataTable>.CreateParameter(command, domainEmailSettings.CountryCode, "@" + CountryCodeColumnName);
                DataTableAdapter<DataSetEAS.EmailSettingsDataTable>.CreateParameter(command, domainEmailSettings.LanguageCode, "@" + LanguageCodeColumnName);

                DataTableAdapter<DataSetEAS.EmailSettingsDataTable>.CreateParameter(command, domainEmailSettings.Name, "@" + NameColumnName);

                return command.ExecuteNonQuery();
            }
        }

        #region Get

        /// <summary>
        /// A null or empty idList leaves condition null, and the string overload turns that into a
        /// select of all rows. Otherwise the ids filter an IN condition on the table-qualified id
        /// column. For example, ids [3, 8] return at most two objects, and fewer if a row is
        /// missing or fails to convert.
        /// </summary>
        public List<DomainEmailSettings> GetDomainEmailSettingsList(IList<int> idList)
        {
            string condition = null;

            if (idList != null && idList.Count > 0)
            {
                condition = this.queryBuilder.CreateConditionWithIn(DataTableAdapter<DataSetEAS.EmailSettingsDataTable>.tableName + "." + IdColumnName, CastToObjectArray(idList), false, true);
            }

            return this.GetDomainEmailSettingsList(condition);
        }

        /// <summary>
        /// Boxes each int into an object array for the query builder; for example, [1, 2] becomes
        /// object[] {1, 2}. Null input yields an empty array.
        /// </summary>
        private static object[] CastToObjectArray(IEnumerable<int> list)
        {
            if (list == null)
            {
                list = new List<int>();
            }

            List<object> idObjectList = new List<object>(list.Cast<object>());
            return idObjectList.ToArray();
        }

        /// <summary>
        /// Runs SELECT * on the email settings table with condition appended verbatim after a space
        /// and followed by a semicolon, so the caller's condition must carry its own WHERE keyword.
        /// A null condition concatenates as empty text, giving "SELECT * from &lt;table&gt; ;" and
        /// so every row.
        /// </summary>
        public List<DomainEmailSettings> GetDomainEmailSettingsList(string condition)
        {
            DataSetEAS.EmailSettingsDataTable table = new DataSetEAS.EmailSettingsDataTable();

            using (DbConnection connection = this.CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();

                string query = string.Format("SELECT * from {0}", DataTableAdapter<DataSetEAS.EmailSettingsDataTable>.tableName);
                command.CommandText = query + " " + condition + ";";

                using (DbDataAdapter dataAdapter = this.CreateDataAdapter())
                {
                    dataAdapter.SelectCommand = command;
                    dataAdapter.Fill(table);
                }

                return this.CreateDomainEmailSettingsList(table);
            }
        }

        /// <summary>
        /// Returns an empty list for a null or empty table. Otherwise it keeps row order and skips
        /// any row for which CreateDomainEmailSettings returned null.
        /// </summary>
        private List<DomainEmailSettings> CreateDomainEmailSettingsList(DataSetEAS.EmailSettingsDataTable table)
        {
            List<DomainEmailSettings> domainList = new List<DomainEmailSettings>();

            if (table != null && table.Rows != null && table.Rows.Count > 0)
            {
                foreach (DataSetEAS.EmailSettingsRow row in table.Rows)
                {
                    DomainEmailSettings domain = this.CreateDomainEmailSettings(row);
                    if (domain != null)
                    {
                        domainList.Add(domain);
                    }
                }
            }

            return domainList;
        }

        /// <summary>
        /// The template and prefix columns are read with "as string", so a database null becomes a
        /// C# null instead of throwing. Id, Name, CountryCode and LanguageCode use the typed row
        /// properties instead. Any exception during mapping is logged and null is returned, which
        /// CreateDomainEmailSettingsList treats as a row to skip.
        /// </summary>
        private DomainEmailSettings CreateDomainEmailSettings(DataSetEAS.EmailSettingsRow row)
        {
            try
            {
                var alertEmailSettings = new EmailSettings()
                {
                    Template = row[EmailAlertTemplateColumnName] as string,
                    SubjectPrefix = row[AlertSubjectPrefixColumnName] as string,
                };
                var mailEmailSettings = new EmailSettings()
                {
                    Template = row[EmailMailTemplateColumnName] as string,
                    SubjectPrefix = row[MailSubjectPrefixColumnName] as string,
                };
                var newsletterEmailSettings = new EmailSettings()
                {
                    Template = row[EmailNewsletterTemplateColumnName] as string,
                    SubjectPrefix = row[NewsletterSubjectPrefixColumnName] as string,
                };

                // The constructor takes alert, newsletter, mail in that order, which differs from
                // the newsletter, alert, mail order used for the SQL columns. Swapping two
                // arguments here would silently mix up the kinds of settings.
                var emailSettings = new DomainEmailSettings(row.Id, row.Name, row.CountryCode, row.LanguageCode, alertEmailSettings, newsletterEmailSettings, mailEmailSettings);
                return emailSettings;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        #endregion
    }
}
