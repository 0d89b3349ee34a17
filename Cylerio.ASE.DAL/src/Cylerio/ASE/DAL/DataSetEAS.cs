/*
 * Builds the DataSet named DataSetEAS from thirty-three typed tables. Each is a TypedTable
 * subclass that declares its columns in its constructor, paired with a DataRow subclass that
 * exposes the same columns as properties. A column name is written in three places, the AddKey or
 * AddColumn call, the XColumn accessor and the row property, and these are matched only by string,
 * so a rename must touch all three. Value-typed getters unbox the field directly, so the matching
 * IsXNull check has to come first, while string and byte[] getters return null for DBNull.
 */
using System.Data;

namespace Cylerio.ASE.DAL
{
    /// <summary>
    /// The database schema: one typed table for each table, with its columns and rows. The
    /// table adapters create the tables from these columns; an "Id"/"ID" key column is the
    /// auto-increment primary key. Strings are VARCHAR(255) where a length is given, else LONGTEXT.
    /// </summary>
    public class DataSetEAS : DataSet
    {
        /// <summary>
        /// Setting DataSetName fixes the root element name when this DataSet is written as XML;
        /// without it the default NewDataSet would be used.
        /// </summary>
        public DataSetEAS()
        {
            DataSetName = "DataSetEAS";
            // Tables are added in this order, and Tables enumerates them in the same order. Each
            // name must be unique within the DataSet or Add throws DuplicateNameException. No
            // DataRelation is added, so id columns link tables by value only.
            Tables.Add(new ASEConfigurationDataTable());
            Tables.Add(new ASEServersDataTable());
            Tables.Add(new ASETaskDataTable());
            Tables.Add(new ActiveOutputDataTable());
            Tables.Add(new AlertsDataTable());
            Tables.Add(new BackupASEServersDataTable());
            Tables.Add(new DomainsDataTable());
            Tables.Add(new EmailConfirmationsDataTable());
            Tables.Add(new EmailSettingsDataTable());
            Tables.Add(new EmailsDataTable());
            Tables.Add(new EventsDataTable());
            Tables.Add(new GisInformationDataTable());
            Tables.Add(new GroupsDataTable());
            Tables.Add(new KP_ASEServers_MSServersDataTable());
            Tables.Add(new KP_ASEServers_TemplatesDataTable());
            Tables.Add(new KP_EmailSettings_DomainsDataTable());
            Tables.Add(new KP_Sites_GroupsDataTable());
            Tables.Add(new KP_Smartphones_GroupsDataTable());
            Tables.Add(new KP_SmtpServers_DomainsDataTable());
            Tables.Add(new KP_SocialMediaAccounts_GroupsDataTable());
            Tables.Add(new MSServersDataTable());
            Tables.Add(new SitesDataTable());
            Tables.Add(new SmartphoneDataTable());
            Tables.Add(new SmartphoneAppsDataTable());
            Tables.Add(new SmartphoneLocationHistoryDataTable());
            Tables.Add(new SmsDataTable());
            Tables.Add(new SmsAccountsDataTable());
            Tables.Add(new SmsConfirmationsDataTable());
            Tables.Add(new SmsLoggingDataTable());
            Tables.Add(new SmtpServersDataTable());
            Tables.Add(new SocialMediaAccountsDataTable());
            Tables.Add(new SocialMediaAppsDataTable());
            Tables.Add(new TemplatesDataTable());
        }

        /// <summary>
        /// Stores configuration as section, key and value entries. ConfigSection and ConfigKey are
        /// given a length, while ConfigValue is declared without one.
        /// </summary>
        public class ASEConfigurationDataTable : TypedTable<ASEConfigurationRow>
        {
            public ASEConfigurationDataTable() : base("ASEConfiguration")
            {
                // The key is spelled Id here, and IdColumn and the row's Id property look it up by
                // that exact string.
                AddKey("Id");
                AddColumn("ConfigSection", typeof(string), 255);
                AddColumn("ConfigKey", typeof(string), 255);
                AddColumn("ConfigValue", typeof(string));
            }

            /// <summary>
            /// Each accessor looks its column up by name on every call. DataColumnCollection
            /// returns null for an unknown name instead of throwing, so a typo here only shows up
            /// where the column is used.
            /// </summary>
            public DataColumn IdColumn => Columns["Id"];
            public DataColumn ConfigSectionColumn => Columns["ConfigSection"];
            public DataColumn ConfigKeyColumn => Columns["ConfigKey"];
            public DataColumn ConfigValueColumn => Columns["ConfigValue"];
        }

        /// <summary>
        /// The constructor only forwards the builder. DataRowBuilder can only be created inside a
        /// DataTable, so rows of this type come from the table and never from a plain new.
        /// </summary>
        public class ASEConfigurationRow : DataRow
        {
            public ASEConfigurationRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Id casts straight to int and there is no IsIdNull. A row whose Id is still DBNull
            /// throws InvalidCastException here.
            /// </summary>
            public int Id { get => (int)this["Id"]; set => this["Id"] = value; }
            /// <summary>
            /// String getters turn DBNull into null and never throw, so, unlike the int getters,
            /// they need no null check before reading.
            /// </summary>
            public string ConfigSection { get => this["ConfigSection"] as string; set => this["ConfigSection"] = value; }
            public string ConfigKey { get => this["ConfigKey"] as string; set => this["ConfigKey"] = value; }
            public string ConfigValue { get => this["ConfigValue"] as string; set => this["ConfigValue"] = value; }
            public bool IsConfigSectionNull() => IsNull("ConfigSection");
            public bool IsConfigKeyNull() => IsNull("ConfigKey");
            public bool IsConfigValueNull() => IsNull("ConfigValue");
        }

        /// <summary>
        /// Each row gives a server a name, an address kept as text, and an int port; the address is
        /// not parsed here.
        /// </summary>
        public class ASEServersDataTable : TypedTable<ASEServersRow>
        {
            public ASEServersDataTable() : base("ASEServers")
            {
                AddKey("Id");
                AddColumn("ServerName", typeof(string), 255);
                AddColumn("IpAddress", typeof(string), 255);
                // ServerPort is a plain int column, and no range is applied here, so any int is
                // stored as given.
                AddColumn("ServerPort", typeof(int));
            }

            public DataColumn IdColumn => Columns["Id"];
            public DataColumn ServerNameColumn => Columns["ServerName"];
            public DataColumn IpAddressColumn => Columns["IpAddress"];
            public DataColumn ServerPortColumn => Columns["ServerPort"];
        }

        public class ASEServersRow : DataRow
        {
            public ASEServersRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int Id { get => (int)this["Id"]; set => this["Id"] = value; }
            public string ServerName { get => this["ServerName"] as string; set => this["ServerName"] = value; }
            public string IpAddress { get => this["IpAddress"] as string; set => this["IpAddress"] = value; }
            /// <summary>
            /// Reading ServerPort from a row loaded with a NULL port throws InvalidCastException,
            /// while IsServerPortNull returns true for that row, so check it first.
            /// </summary>
            public int ServerPort { get => (int)this["ServerPort"]; set => this["ServerPort"] = value; }
            public bool IsServerNameNull() => IsNull("ServerName");
            public bool IsIpAddressNull() => IsNull("IpAddress");
            public bool IsServerPortNull() => IsNull("ServerPort");
        }

        /// <summary>
        /// Ties a task to an alert by int AlertId and to a server by its name text.
        /// ServerConnection is declared without a length, unlike ServerName, Task and Status.
        /// </summary>
        public class ASETaskDataTable : TypedTable<ASETaskRow>
        {
            public ASETaskDataTable() : base("ASETask")
            {
                AddKey("Id");
                // AlertId is an int here, as in ActiveOutput. The server is named by text rather
                // than by an ASEServers id, so renaming a server leaves existing task rows
                // pointing at the old name.
                AddColumn("AlertId", typeof(int));
                AddColumn("ServerName", typeof(string), 255);
                AddColumn("ServerConnection", typeof(string));
                AddColumn("Task", typeof(string), 255);
                AddColumn("Status", typeof(string), 255);
            }

            public DataColumn IdColumn => Columns["Id"];
            public DataColumn AlertIdColumn => Columns["AlertId"];
            public DataColumn ServerNameColumn => Columns["ServerName"];
            public DataColumn ServerConnectionColumn => Columns["ServerConnection"];
            public DataColumn TaskColumn => Columns["Task"];
            public DataColumn StatusColumn => Columns["Status"];
        }

        public class ASETaskRow : DataRow
        {
            public ASETaskRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int Id { get => (int)this["Id"]; set => this["Id"] = value; }
            /// <summary>
            /// This getter casts to int. For a task row with a NULL AlertId, IsAlertIdNull returns
            /// true and this getter throws, so test it first.
            /// </summary>
            public int AlertId { get => (int)this["AlertId"]; set => this["AlertId"] = value; }
            public string ServerName { get => this["ServerName"] as string; set => this["ServerName"] = value; }
            public string ServerConnection { get => this["ServerConnection"] as string; set => this["ServerConnection"] = value; }
            public string Task { get => this["Task"] as string; set => this["Task"] = value; }
            public string Status { get => this["Status"] as string; set => this["Status"] = value; }
            public bool IsAlertIdNull() => IsNull("AlertId");
            public bool IsServerNameNull() => IsNull("ServerName");
            public bool IsServerConnectionNull() => IsNull("ServerConnection");
            public bool IsTaskNull() => IsNull("Task");
            public bool IsStatusNull() => IsNull("Status");
        }

        /// <summary>
        /// There is no AddKey call, so this table has no key column, no Id accessor and no Id
        /// property. Rows are told apart only by their four values.
        /// </summary>
        public class ActiveOutputDataTable : TypedTable<ActiveOutputRow>
        {
            public ActiveOutputDataTable() : base("ActiveOutput")
            {
                AddColumn("AlertId", typeof(int));
                // Kind and KindId come as a pair, a text kind next to an int id; GisInformation
                // uses the same pair of names.
                AddColumn("Kind", typeof(string), 255);
                AddColumn("KindId", typeof(int));
                // AseId is a plain int column, and nothing in this DataSet relates it to another
                // table.
                AddColumn("AseId", typeof(int));
            }

            public DataColumn AlertIdColumn => Columns["AlertId"];
            public DataColumn KindColumn => Columns["Kind"];
            public DataColumn KindIdColumn => Columns["KindId"];
            public DataColumn AseIdColumn => Columns["AseId"];
        }

        /// <summary>
        /// Three of the four getters are value-typed and throw on DBNull; only Kind reads DBNull as
        /// null. The four IsXNull methods let each one be tested first.
        /// </summary>
        public class ActiveOutputRow : DataRow
        {
            public ActiveOutputRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int AlertId { get => (int)this["AlertId"]; set => this["AlertId"] = value; }
            public string Kind { get => this["Kind"] as string; set => this["Kind"] = value; }
            public int KindId { get => (int)this["KindId"]; set => this["KindId"] = value; }
            public int AseId { get => (int)this["AseId"]; set => this["AseId"] = value; }
            public bool IsAlertIdNull() => IsNull("AlertId");
            public bool IsKindNull() => IsNull("Kind");
            public bool IsKindIdNull() => IsNull("KindId");
            public bool IsAseIdNull() => IsNull("AseId");
        }

        /// <summary>
        /// One row per alert. XmlSource, the three Output columns, GisInformation and
        /// NumberOfDevices are declared without a length, and every other string column takes 255.
        /// </summary>
        public class AlertsDataTable : TypedTable<AlertsRow>
        {
            public AlertsDataTable() : base("Alerts")
            {
                AddKey("Id");
                AddColumn("MessageId", typeof(string), 255);
                AddColumn("Status", typeof(string), 255);
                // Start and stop are separate DateTime columns. Either may be DBNull, and then its
                // getter throws, so IsDate_Time_StartNull and IsDate_Time_StopNull come first.
                AddColumn("Date_Time_Start", typeof(System.DateTime));
                AddColumn("Date_Time_Stop", typeof(System.DateTime));
                AddColumn("XmlSource", typeof(string));
                // DomainId matches the int Id of Domains by value only, because no relation or
                // constraint ties the two.
                AddColumn("DomainId", typeof(int));
                AddColumn("Program", typeof(string), 255);
                AddColumn("OutputSms", typeof(string));
                AddColumn("OutputEmail", typeof(string));
                AddColumn("OutputSmartphone", typeof(string));
                AddColumn("GisInformation", typeof(string));
                // SmsAccountId holds an account id as an int, and SmsAccountFrom keeps a separate
                // text value next to it. They are independent columns, each with its own null
                // check.
                AddColumn("SmsAccountId", typeof(int));
                AddColumn("SmsAccountFrom", typeof(string), 255);
                // NumberOfDevices is declared as text, not int, so a caller that needs a number
                // must parse it. int.Parse throws on null or non-digit text, while int.TryParse
                // reports failure.
                AddColumn("NumberOfDevices", typeof(string));
            }

            /// <summary>
            /// Fifteen accessors, one per column added above, including the key, each fetched by
            /// name on every call.
            /// </summary>
            public DataColumn IdColumn => Columns["Id"];
            public DataColumn MessageIdColumn => Columns["MessageId"];
            public DataColumn StatusColumn => Columns["Status"];
            public DataColumn Date_Time_StartColumn => Columns["Date_Time_Start"];
            public DataColumn Date_Time_StopColumn => Columns["Date_Time_Stop"];
            public DataColumn XmlSourceColumn => Columns["XmlSource"];
            public DataColumn DomainIdColumn => Columns["DomainId"];
            public DataColumn ProgramColumn => Columns["Program"];
            public DataColumn OutputSmsColumn => Columns["OutputSms"];
            public DataColumn OutputEmailColumn => Columns["OutputEmail"];
            public DataColumn OutputSmartphoneColumn => Columns["OutputSmartphone"];
            public DataColumn GisInformationColumn => Columns["GisInformation"];
            public DataColumn SmsAccountIdColumn => Columns["SmsAccountId"];
            public DataColumn SmsAccountFromColumn => Columns["SmsAccountFrom"];
            public DataColumn NumberOfDevicesColumn => Columns["NumberOfDevices"];
        }

        public class AlertsRow : DataRow
        {
            public AlertsRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Id is the one column with no IsIdNull, and its getter throws InvalidCastException
            /// when the field is DBNull.
            /// </summary>
            public int Id { get => (int)this["Id"]; set => this["Id"] = value; }
            public string MessageId { get => this["MessageId"] as string; set => this["MessageId"] = value; }
            public string Status { get => this["Status"] as string; set => this["Status"] = value; }
            /// <summary>
            /// DateTime getters unbox directly. For an alert stored without a start time, this
            /// throws while IsDate_Time_StartNull returns true.
            /// </summary>
            public System.DateTime Date_Time_Start { get => (System.DateTime)this["Date_Time_Start"]; set => this["Date_Time_Start"] = value; }
            public System.DateTime Date_Time_Stop { get => (System.DateTime)this["Date_Time_Stop"]; set => this["Date_Time_Stop"] = value; }
            public string XmlSource { get => this["XmlSource"] as string; set => this["XmlSource"] = value; }
            public int DomainId { get => (int)this["DomainId"]; set => this["DomainId"] = value; }
            public string Program { get => this["Program"] as string; set => this["Program"] = value; }
            public string OutputSms { get => this["OutputSms"] as string; set => this["OutputSms"] = value; }
            public string OutputEmail { get => this["OutputEmail"] as string; set => this["OutputEmail"] = value; }
            public string OutputSmartphone { get => this["OutputSmartphone"] as string; set => this["OutputSmartphone"] = value; }
            public string GisInformation { get => this["GisInformation"] as string; set => this["GisInformation"] = value; }
            public int SmsAccountId { get => (int)this["SmsAccountId"]; set => this["SmsAccountId"] = value; }
            public string SmsAccountFrom { get => this["SmsAccountFrom"] as string; set => this["SmsAccountFrom"] = value; }
            /// <summary>
            /// NumberOfDevices returns the stored text as it is: a row holding "12" gives the
            /// string "12", not the number 12.
            /// </summary>
            public string NumberOfDevices { get => this["NumberOfDevices"] as string; set => this["NumberOfDevices"] = value; }
            /// <summary>
            /// There is one IsXNull per non-key column, fourteen in all. Those for string columns
            /// are optional, since their getters already return null for DBNull, but those for
            /// DomainId, SmsAccountId and the two times guard getters that throw.
            /// </summary>
            public bool IsMessageIdNull() => IsNull("MessageId");
            public bool IsStatusNull() => IsNull("Status");
            public bool IsDate_Time_StartNull() => IsNull("Date_Time_Start");
            public bool IsDate_Time_StopNull() => IsNull("Date_Time_Stop");
            public bool IsXmlSourceNull() => IsNull("XmlSource");
            public bool IsDomainIdNull() => IsNull("DomainId");
            public bool IsProgramNull() => IsNull("Program");
            public bool IsOutputSmsNull() => IsNull("OutputSms");
            public bool IsOutputEmailNull() => IsNull("OutputEmail");
            public bool IsOutputSmartphoneNull() => IsNull("OutputSmartphone");
            public bool IsGisInformationNull() => IsNull("GisInformation");
            public bool IsSmsAccountIdNull() => IsNull("SmsAccountId");
            public bool IsSmsAccountFromNull() => IsNull("SmsAccountFrom");
            public bool IsNumberOfDevicesNull() => IsNull("NumberOfDevices");
        }

        /// <summary>
        /// A link table with no key. Each row pairs an int server id with an int backup server id
        /// and carries an int ServerIndex.
        /// </summary>
        public class BackupASEServersDataTable : TypedTable<BackupASEServersRow>
        {
            public BackupASEServersDataTable() : base("BackupASEServers")
            {
                AddColumn("ServerNameId", typeof(int));
                AddColumn("BackupServerNameId", typeof(int));
                // ServerIndex is a plain int; nothing here keeps it unique or contiguous per
                // server, so any ordering by it is done by the code that reads these rows.
                AddColumn("ServerIndex", typeof(int));
            }

            public DataColumn ServerNameIdColumn => Columns["ServerNameId"];
            public DataColumn BackupServerNameIdColumn => Columns["BackupServerNameId"];
            public DataColumn ServerIndexColumn => Columns["ServerIndex"];
        }

        public class BackupASEServersRow : DataRow
        {
            public BackupASEServersRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// All three getters cast to int. A row with a NULL BackupServerNameId throws here,
            /// while IsBackupServerNameIdNull returns true for it.
            /// </summary>
            public int ServerNameId { get => (int)this["ServerNameId"]; set => this["ServerNameId"] = value; }
            public int BackupServerNameId { get => (int)this["BackupServerNameId"]; set => this["BackupServerNameId"] = value; }
            public int ServerIndex { get => (int)this["ServerIndex"]; set => this["ServerIndex"] = value; }
            public bool IsServerNameIdNull() => IsNull("ServerNameId");
            public bool IsBackupServerNameIdNull() => IsNull("BackupServerNameId");
            public bool IsServerIndexNull() => IsNull("ServerIndex");
        }

        /// <summary>
        /// Each domain row carries its own Id key, a MsgServerDomainId and name, an SmsAccountId
        /// and a DefaultDomainEmailSettingsId.
        /// </summary>
        public class DomainsDataTable : TypedTable<DomainsRow>
        {
            public DomainsDataTable() : base("Domains")
            {
                AddKey("Id");
                // MsgServerDomainId is a separate int from the Id key, so code looking up a domain
                // must know which of the two it holds; for the same row they need not be equal.
                AddColumn("MsgServerDomainId", typeof(int));
                AddColumn("MsgServerDomainName", typeof(string), 255);
                AddColumn("SmsAccountId", typeof(int));
                // DefaultDomainEmailSettingsId holds a single settings id, while
                // KP_EmailSettings_Domains can pair one DomainId with many EmailSettingsId values,
                // so the two are stored independently.
                AddColumn("DefaultDomainEmailSettingsId", typeof(int));
            }

            public DataColumn IdColumn => Columns["Id"];
            public DataColumn MsgServerDomainIdColumn => Columns["MsgServerDomainId"];
            public DataColumn MsgServerDomainNameColumn => Columns["MsgServerDomainName"];
            public DataColumn SmsAccountIdColumn => Columns["SmsAccountId"];
            public DataColumn DefaultDomainEmailSettingsIdColumn => Columns["DefaultDomainEmailSettingsId"];
        }

        public class DomainsRow : DataRow
        {
            public DomainsRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Of the five getters, only MsgServerDomainName reads DBNull as null; the four int
            /// getters cast and throw on DBNull.
            /// </summary>
            public int Id { get => (int)this["Id"]; set => this["Id"] = value; }
            public int MsgServerDomainId { get => (int)this["MsgServerDomainId"]; set => this["MsgServerDomainId"] = value; }
            public string MsgServerDomainName { get => this["MsgServerDomainName"] as string; set => this["MsgServerDomainName"] = value; }
            public int SmsAccountId { get => (int)this["SmsAccountId"]; set => this["SmsAccountId"] = value; }
            /// <summary>
            /// This getter casts to int. For a domain stored with this column NULL,
            /// IsDefaultDomainEmailSettingsIdNull returns true and this getter throws.
            /// </summary>
            public int DefaultDomainEmailSettingsId { get => (int)this["DefaultDomainEmailSettingsId"]; set => this["DefaultDomainEmailSettingsId"] = value; }
            public bool IsMsgServerDomainIdNull() => IsNull("MsgServerDomainId");
            public bool IsMsgServerDomainNameNull() => IsNull("MsgServerDomainName");
            public bool IsSmsAccountIdNull() => IsNull("SmsAccountId");
            public bool IsDefaultDomainEmailSettingsIdNull() => IsNull("DefaultDomainEmailSettingsId");
        }

        /// <summary>
        /// The key is spelled ID, so IDColumn and the ID property use capitals. The other columns
        /// match Emails, except that EmailGuid and Date_Time stand where Emails has
        /// UniqueIdentifier_ and Edpr.
        /// </summary>
        public class EmailConfirmationsDataTable : TypedTable<EmailConfirmationsRow>
        {
            public EmailConfirmationsDataTable() : base("EmailConfirmations")
            {
                AddKey("ID");
                AddColumn("GroupId", typeof(int));
                AddColumn("EmailAddress", typeof(string), 255);
                AddColumn("UserId", typeof(int));
                AddColumn("Description", typeof(string));
                // Latitude and Longitude are double columns whose getters unbox directly. A
                // confirmation stored without coordinates throws on reading unless IsLatitudeNull
                // and IsLongitudeNull are checked first.
                AddColumn("Latitude", typeof(double));
                AddColumn("Longitude", typeof(double));
                // EmailGuid is kept as text, not as a Guid, so values compare as strings. Two
                // texts of one Guid written in different letter case are unequal under ordinal
                // comparison.
                AddColumn("EmailGuid", typeof(string), 255);
                AddColumn("Date_Time", typeof(System.DateTime));
                AddColumn("CountryCode", typeof(string), 255);
                AddColumn("LanguageCode", typeof(string), 255);
            }

            public DataColumn IDColumn => Columns["ID"];
            public DataColumn GroupIdColumn => Columns["GroupId"];
            public DataColumn EmailAddressColumn => Columns["EmailAddress"];
            public DataColumn UserIdColumn => Columns["UserId"];
            public DataColumn DescriptionColumn => Columns["Description"];
            public DataColumn LatitudeColumn => Columns["Latitude"];
            public DataColumn LongitudeColumn => Columns["Longitude"];
            public DataColumn EmailGuidColumn => Columns["EmailGuid"];
            public DataColumn Date_TimeColumn => Columns["Date_Time"];
            public DataColumn CountryCodeColumn => Columns["CountryCode"];
            public DataColumn LanguageCodeColumn => Columns["LanguageCode"];
        }

        public class EmailConfirmationsRow : DataRow
        {
            public EmailConfirmationsRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// The property and accessor keep the capitals of ID. The row indexer would still find
            /// the column under another casing, because DataColumnCollection falls back to a
            /// case-insensitive match when the name is unambiguous.
            /// </summary>
            public int ID { get => (int)this["ID"]; set => this["ID"] = value; }
            public int GroupId { get => (int)this["GroupId"]; set => this["GroupId"] = value; }
            public string EmailAddress { get => this["EmailAddress"] as string; set => this["EmailAddress"] = value; }
            public int UserId { get => (int)this["UserId"]; set => this["UserId"] = value; }
            public string Description { get => this["Description"] as string; set => this["Description"] = value; }
            public double Latitude { get => (double)this["Latitude"]; set => this["Latitude"] = value; }
            public double Longitude { get => (double)this["Longitude"]; set => this["Longitude"] = value; }
            public string EmailGuid { get => this["EmailGuid"] as string; set => this["EmailGuid"] = value; }
            /// <summary>
            /// Date_Time unboxes a DateTime and throws on DBNull, so IsDate_TimeNull comes first.
            /// </summary>
            public System.DateTime Date_Time { get => (System.DateTime)this["Date_Time"]; set => this["Date_Time"] = value; }
            public string CountryCode { get => this["CountryCode"] as string; set => this["CountryCode"] = value; }
            public string LanguageCode { get => this["LanguageCode"] as string; set => this["LanguageCode"] = value; }
            public bool IsGroupIdNull() => IsNull("GroupId");
            public bool IsEmailAddressNull() => IsNull("EmailAddress");
            public bool IsUserIdNull() => IsNull("UserId");
            public bool IsDescriptionNull() => IsNull("Description");
            public bool IsLatitudeNull() => IsNull("Latitude");
            public bool IsLongitudeNull() => IsNull("Longitude");
            public bool IsEmailGuidNull() => IsNull("EmailGuid");
            public bool IsDate_TimeNull() => IsNull("Date_Time");
            public bool IsCountryCodeNull() => IsNull("CountryCode");
            public bool IsLanguageCodeNull() => IsNull("LanguageCode");
        }

        /// <summary>
        /// Each row is a named set of alert, newsletter and email templates, with a subject prefix
        /// for each, tagged with a country and a language code.
        /// </summary>
        public class EmailSettingsDataTable : TypedTable<EmailSettingsRow>
        {
            public EmailSettingsDataTable() : base("EmailSettings")
            {
                AddKey("Id");
                AddColumn("Name", typeof(string), 255);
                AddColumn("CountryCode", typeof(string), 255);
                AddColumn("LanguageCode", typeof(string), 255);
                // The three template columns have no declared length, while the three subject
                // prefixes take 255.
                AddColumn("AlertTemplate", typeof(string));
                AddColumn("NewsletterTemplate", typeof(string));
                AddColumn("EmailTemplate", typeof(string));
                AddColumn("AlertSubjectPrefix", typeof(string), 255);
                AddColumn("NewsletterSubjectPrefix", typeof(string), 255);
                AddColumn("EmailSubjectPrefix", typeof(string), 255);
            }

            public DataColumn IdColumn => Columns["Id"];
            public DataColumn NameColumn => Columns["Name"];
            public DataColumn CountryCodeColumn => Columns["CountryCode"];
            public DataColumn LanguageCodeColumn => Columns["LanguageCode"];
            public DataColumn AlertTemplateColumn => Columns["AlertTemplate"];
            public DataColumn NewsletterTemplateColumn => Columns["NewsletterTemplate"];
            public DataColumn EmailTemplateColumn => Columns["EmailTemplate"];
            public DataColumn AlertSubjectPrefixColumn => Columns["AlertSubjectPrefix"];
            public DataColumn NewsletterSubjectPrefixColumn => Columns["NewsletterSubjectPrefix"];
            public DataColumn EmailSubjectPrefixColumn => Columns["EmailSubjectPrefix"];
        }

        public class EmailSettingsRow : DataRow
        {
            public EmailSettingsRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Only Id is value-typed here. Every other getter is a string that reads DBNull as
            /// null, so none of them throws on a missing value.
            /// </summary>
            public int Id { get => (int)this["Id"]; set => this["Id"] = value; }
            public string Name { get => this["Name"] as string; set => this["Name"] = value; }
            public string CountryCode { get => this["CountryCode"] as string; set => this["CountryCode"] = value; }
            public string LanguageCode { get => this["LanguageCode"] as string; set => this["LanguageCode"] = value; }
            public string AlertTemplate { get => this["AlertTemplate"] as string; set => this["AlertTemplate"] = value; }
            public string NewsletterTemplate { get => this["NewsletterTemplate"] as string; set => this["NewsletterTemplate"] = value; }
            public string EmailTemplate { get => this["EmailTemplate"] as string; set => this["EmailTemplate"] = value; }
            public string AlertSubjectPrefix { get => this["AlertSubjectPrefix"] as string; set => this["AlertSubjectPrefix"] = value; }
            public string NewsletterSubjectPrefix { get => this["NewsletterSubjectPrefix"] as string; set => this["NewsletterSubjectPrefix"] = value; }
            public string EmailSubjectPrefix { get => this["EmailSubjectPrefix"] as string; set => this["EmailSubjectPrefix"] = value; }
            /// <summary>
            /// There are nine null checks, one per non-key column. In this table each guards a
            /// string getter that never throws, so they only tell a DBNull field from text.
            /// </summary>
            public bool IsNameNull() => IsNull("Name");
            public bool IsCountryCodeNull() => IsNull("CountryCode");
            public bool IsLanguageCodeNull() => IsNull("LanguageCode");
            public bool IsAlertTemplateNull() => IsNull("AlertTemplate");
            public bool IsNewsletterTemplateNull() => IsNull("NewsletterTemplate");
            public bool IsEmailTemplateNull() => IsNull("EmailTemplate");
            public bool IsAlertSubjectPrefixNull() => IsNull("AlertSubjectPrefix");
            public bool IsNewsletterSubjectPrefixNull() => IsNull("NewsletterSubjectPrefix");
            public bool IsEmailSubjectPrefixNull() => IsNull("EmailSubjectPrefix");
        }

        /// <summary>
        /// Email recipients with group, user, description, location and locale. The key is spelled
        /// ID, and one column name ends in an underscore.
        /// </summary>
        public class EmailsDataTable : TypedTable<EmailsRow>
        {
            public EmailsDataTable() : base("Emails")
            {
                AddKey("ID");
                AddColumn("GroupId", typeof(int));
                AddColumn("EmailAddress", typeof(string), 255);
                AddColumn("UserId", typeof(int));
                AddColumn("Description", typeof(string));
                AddColumn("Latitude", typeof(double));
                AddColumn("Longitude", typeof(double));
                // UniqueIdentifier_ keeps its trailing underscore in the column, the accessor and
                // the property, while Smartphone and SocialMediaAccounts use UniqueIdentifier
                // without it. Shared code must use the right spelling for each table.
                AddColumn("UniqueIdentifier_", typeof(string), 255);
                AddColumn("CountryCode", typeof(string), 255);
                AddColumn("LanguageCode", typeof(string), 255);
                // Edpr is a 255-length string, and a column with the same name and length is also
                // declared in Sms, Smartphone and SocialMediaAccounts.
                AddColumn("Edpr", typeof(string), 255);
            }

            public DataColumn IDColumn => Columns["ID"];
            public DataColumn GroupIdColumn => Columns["GroupId"];
            public DataColumn EmailAddressColumn => Columns["EmailAddress"];
            public DataColumn UserIdColumn => Columns["UserId"];
            public DataColumn DescriptionColumn => Columns["Description"];
            public DataColumn LatitudeColumn => Columns["Latitude"];
            public DataColumn LongitudeColumn => Columns["Longitude"];
            public DataColumn UniqueIdentifier_Column => Columns["UniqueIdentifier_"];
            public DataColumn CountryCodeColumn => Columns["CountryCode"];
            public DataColumn LanguageCodeColumn => Columns["LanguageCode"];
            public DataColumn EdprColumn => Columns["Edpr"];
        }

        public class EmailsRow : DataRow
        {
            public EmailsRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int ID { get => (int)this["ID"]; set => this["ID"] = value; }
            /// <summary>
            /// GroupId and UserId cast to int and throw on DBNull. For a recipient stored with no
            /// group, IsGroupIdNull returns true and this getter throws.
            /// </summary>
            public int GroupId { get => (int)this["GroupId"]; set => this["GroupId"] = value; }
            public string EmailAddress { get => this["EmailAddress"] as string; set => this["EmailAddress"] = value; }
            public int UserId { get => (int)this["UserId"]; set => this["UserId"] = value; }
            public string Description { get => this["Description"] as string; set => this["Description"] = value; }
            /// <summary>
            /// Latitude and Longitude unbox doubles. A recipient with no location throws here,
            /// while IsLatitudeNull and IsLongitudeNull return true.
            /// </summary>
            public double Latitude { get => (double)this["Latitude"]; set => this["Latitude"] = value; }
            public double Longitude { get => (double)this["Longitude"]; set => this["Longitude"] = value; }
            /// <summary>
            /// The indexer string keeps the underscore. Without it, no column matches and the
            /// DataRow indexer throws ArgumentException.
            /// </summary>
            public string UniqueIdentifier_ { get => this["UniqueIdentifier_"] as string; set => this["UniqueIdentifier_"] = value; }
            public string CountryCode { get => this["CountryCode"] as string; set => this["CountryCode"] = value; }
            public string LanguageCode { get => this["LanguageCode"] as string; set => this["LanguageCode"] = value; }
            public string Edpr { get => this["Edpr"] as string; set => this["Edpr"] = value; }
            public bool IsGroupIdNull() => IsNull("GroupId");
            public bool IsEmailAddressNull() => IsNull("EmailAddress");
            public bool IsUserIdNull() => IsNull("UserId");
            public bool IsDescriptionNull() => IsNull("Description");
            public bool IsLatitudeNull() => IsNull("Latitude");
            public bool IsLongitudeNull() => IsNull("Longitude");
            public bool IsUniqueIdentifier_Null() => IsNull("UniqueIdentifier_");
            public bool IsCountryCodeNull() => IsNull("CountryCode");
            public bool IsLanguageCodeNull() => IsNull("LanguageCode");
            public bool IsEdprNull() => IsNull("Edpr");
        }

        /// <summary>
        /// Event rows with a kind, a description and a DateTimeEvent time, referring to an alert
        /// through AlertId.
        /// </summary>
        public class EventsDataTable : TypedTable<EventsRow>
        {
            public EventsDataTable() : base("Events")
            {
                AddKey("Id");
                // AlertId is a 255-length string here, unlike the int AlertId of ASETask and
                // ActiveOutput. Matching it with Alerts.Id needs a conversion between 42 and "42".
                AddColumn("AlertId", typeof(string), 255);
                AddColumn("Kind", typeof(string), 255);
                AddColumn("Description", typeof(string));
                AddColumn("DateTimeEvent", typeof(System.DateTime));
            }

            public DataColumn IdColumn => Columns["Id"];
            public DataColumn AlertIdColumn => Columns["AlertId"];
            public DataColumn KindColumn => Columns["Kind"];
            public DataColumn DescriptionColumn => Columns["Description"];
            public DataColumn DateTimeEventColumn => Columns["DateTimeEvent"];
        }

        public class EventsRow : DataRow
        {
            public EventsRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int Id { get => (int)this["Id"]; set => this["Id"] = value; }
            /// <summary>
            /// The getter returns the alert reference as a string. int.TryParse converts it without
            /// throwing, whereas int.Parse throws on null or non-numeric text.
            /// </summary>
            public string AlertId { get => this["AlertId"] as string; set => this["AlertId"] = value; }
            public string Kind { get => this["Kind"] as string; set => this["Kind"] = value; }
            public string Description { get => this["Description"] as string; set => this["Description"] = value; }
            /// <summary>
            /// DateTimeEvent unboxes a DateTime and throws InvalidCastException on DBNull;
            /// IsDateTimeEventNull tests it first.
            /// </summary>
            public System.DateTime DateTimeEvent { get => (System.DateTime)this["DateTimeEvent"]; set => this["DateTimeEvent"] = value; }
            public bool IsAlertIdNull() => IsNull("AlertId");
            public bool IsKindNull() => IsNull("Kind");
            public bool IsDescriptionNull() => IsNull("Description");
            public bool IsDateTimeEventNull() => IsNull("DateTimeEvent");
        }

        /// <summary>
        /// Named locations with Latitude, Longitude and Radius, attached to something through the
        /// Kind and KindId pair also found in ActiveOutput.
        /// </summary>
        public class GisInformationDataTable : TypedTable<GisInformationRow>
        {
            public GisInformationDataTable() : base("GisInformation")
            {
                AddKey("Id");
                AddColumn("Kind", typeof(string), 255);
                AddColumn("KindId", typeof(int));
                AddColumn("Latitude", typeof(double));
                AddColumn("Longitude", typeof(double));
                // Radius is a double stored next to the two coordinates, and no range is applied
                // here.
                AddColumn("Radius", typeof(double));
                AddColumn("Name", typeof(string), 255);
            }

            public DataColumn IdColumn => Columns["Id"];
            public DataColumn KindColumn => Columns["Kind"];
            public DataColumn KindIdColumn => Columns["KindId"];
            public DataColumn LatitudeColumn => Columns["Latitude"];
            public DataColumn LongitudeColumn => Columns["Longitude"];
            public DataColumn RadiusColumn => Columns["Radius"];
            public DataColumn NameColumn => Columns["Name"];
        }

        public class GisInformationRow : DataRow
        {
            public GisInformationRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int Id { get => (int)this["Id"]; set => this["Id"] = value; }
            public string Kind { get => this["Kind"] as string; set => this["Kind"] = value; }
            public int KindId { get => (int)this["KindId"]; set => this["KindId"] = value; }
            /// <summary>
            /// Latitude, Longitude and Radius unbox doubles. For a row whose Radius is NULL,
            /// IsRadiusNull returns true and Radius throws, while the other two may still read.
            /// </summary>
            public double Latitude { get => (double)this["Latitude"]; set => this["Latitude"] = value; }
            public double Longitude { get => (double)this["Longitude"]; set => this["Longitude"] = value; }
            public double Radius { get => (double)this["Radius"]; set => this["Radius"] = value; }
            public string Name { get => this["Name"] as string; set => this["Name"] = value; }
            public bool IsKindNull() => IsNull("Kind");
            public bool IsKindIdNull() => IsNull("KindId");
            public bool IsLatitudeNull() => IsNull("Latitude");
            public bool IsLongitudeNull() => IsNull("Longitude");
            public bool IsRadiusNull() => IsNull("Radius");
            public bool IsNameNull() => IsNull("Name");
        }

        /// <summary>
        /// Groups tied to a domain, with a name, a description, an int Alias and a ProgramType
        /// text. The key is spelled ID.
        /// </summary>
        public class GroupsDataTable : TypedTable<GroupsRow>
        {
            public GroupsDataTable() : base("Groups")
            {
                AddKey("ID");
                AddColumn("GroupName", typeof(string), 255);
                AddColumn("Description", typeof(string));
                // Alias is an int column here, as in SmartphoneApps, SmsAccounts and SmtpServers,
                // not a text name.
                AddColumn("Alias", typeof(int));
                AddColumn("DomainId", typeof(int));
                AddColumn("ProgramType", typeof(string), 255);
            }

            public DataColumn IDColumn => Columns["ID"];
            public DataColumn GroupNameColumn => Columns["GroupName"];
            public DataColumn DescriptionColumn => Columns["Description"];
            public DataColumn AliasColumn => Columns["Alias"];
            public DataColumn DomainIdColumn => Columns["DomainId"];
            public DataColumn ProgramTypeColumn => Columns["ProgramType"];
        }

        public class GroupsRow : DataRow
        {
            public GroupsRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int ID { get => (int)this["ID"]; set => this["ID"] = value; }
            public string GroupName { get => this["GroupName"] as string; set => this["GroupName"] = value; }
            public string Description { get => this["Description"] as string; set => this["Description"] = value; }
            /// <summary>
            /// Alias and DomainId cast to int and throw on DBNull; IsAliasNull and IsDomainIdNull
            /// guard them.
            /// </summary>
            public int Alias { get => (int)this["Alias"]; set => this["Alias"] = value; }
            public int DomainId { get => (int)this["DomainId"]; set => this["DomainId"] = value; }
            public string ProgramType { get => this["ProgramType"] as string; set => this["ProgramType"] = value; }
            public bool IsGroupNameNull() => IsNull("GroupName");
            public bool IsDescriptionNull() => IsNull("Description");
            public bool IsAliasNull() => IsNull("Alias");
            public bool IsDomainIdNull() => IsNull("DomainId");
            public bool IsProgramTypeNull() => IsNull("ProgramType");
        }

        /// <summary>
        /// A link table with no AddKey. Each row pairs a ServerNameId with an MSServerId and gives
        /// the pair an int ServerIndex. No key or unique constraint is declared here, so nothing in
        /// this definition stops the same pair appearing twice.
        /// </summary>
        public class KP_ASEServers_MSServersDataTable : TypedTable<KP_ASEServers_MSServersRow>
        {
            public KP_ASEServers_MSServersDataTable() : base("KP_ASEServers_MSServers")
            {
                AddColumn("ServerNameId", typeof(int));
                AddColumn("MSServerId", typeof(int));
                AddColumn("ServerIndex", typeof(int));
            }

            public DataColumn ServerNameIdColumn => Columns["ServerNameId"];
            public DataColumn MSServerIdColumn => Columns["MSServerId"];
            public DataColumn ServerIndexColumn => Columns["ServerIndex"];
        }

        public class KP_ASEServers_MSServersRow : DataRow
        {
            public KP_ASEServers_MSServersRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Each of the three getters casts to int and throws on DBNull. For a row with a NULL
            /// ServerIndex, only that getter throws and IsServerIndexNull returns true.
            /// </summary>
            public int ServerNameId { get => (int)this["ServerNameId"]; set => this["ServerNameId"] = value; }
            public int MSServerId { get => (int)this["MSServerId"]; set => this["MSServerId"] = value; }
            public int ServerIndex { get => (int)this["ServerIndex"]; set => this["ServerIndex"] = value; }
            public bool IsServerNameIdNull() => IsNull("ServerNameId");
            public bool IsMSServerIdNull() => IsNull("MSServerId");
            public bool IsServerIndexNull() => IsNull("ServerIndex");
        }

        /// <summary>
        /// Two int columns with no key, so one ServerNameId can appear with many TemplateId values
        /// and one TemplateId with many ServerNameId values.
        /// </summary>
        public class KP_ASEServers_TemplatesDataTable : TypedTable<KP_ASEServers_TemplatesRow>
        {
            public KP_ASEServers_TemplatesDataTable() : base("KP_ASEServers_Templates")
            {
                AddColumn("ServerNameId", typeof(int));
                AddColumn("TemplateId", typeof(int));
            }

            public DataColumn ServerNameIdColumn => Columns["ServerNameId"];
            public DataColumn TemplateIdColumn => Columns["TemplateId"];
        }

        public class KP_ASEServers_TemplatesRow : DataRow
        {
            public KP_ASEServers_TemplatesRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Both getters cast to int and throw InvalidCastException on DBNull; the two IsXNull
            /// methods test them first.
            /// </summary>
            public int ServerNameId { get => (int)this["ServerNameId"]; set => this["ServerNameId"] = value; }
            public int TemplateId { get => (int)this["TemplateId"]; set => this["TemplateId"] = value; }
            public bool IsServerNameIdNull() => IsNull("ServerNameId");
            public bool IsTemplateIdNull() => IsNull("TemplateId");
        }

        /// <summary>
        /// Pairs EmailSettingsId with DomainId, with no key declared. This is separate from the
        /// single DefaultDomainEmailSettingsId that Domains keeps per domain.
        /// </summary>
        public class KP_EmailSettings_DomainsDataTable : TypedTable<KP_EmailSettings_DomainsRow>
        {
            public KP_EmailSettings_DomainsDataTable() : base("KP_EmailSettings_Domains")
            {
                AddColumn("EmailSettingsId", typeof(int));
                AddColumn("DomainId", typeof(int));
            }

            public DataColumn EmailSettingsIdColumn => Columns["EmailSettingsId"];
            public DataColumn DomainIdColumn => Columns["DomainId"];
        }

        public class KP_EmailSettings_DomainsRow : DataRow
        {
            public KP_EmailSettings_DomainsRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// This getter casts to int. A row with a NULL EmailSettingsId throws here, while
            /// IsEmailSettingsIdNull returns true.
            /// </summary>
            public int EmailSettingsId { get => (int)this["EmailSettingsId"]; set => this["EmailSettingsId"] = value; }
            public int DomainId { get => (int)this["DomainId"]; set => this["DomainId"] = value; }
            public bool IsEmailSettingsIdNull() => IsNull("EmailSettingsId");
            public bool IsDomainIdNull() => IsNull("DomainId");
        }

        /// <summary>
        /// Pairs SiteId with GroupId as two ints with no key, so a site can be listed with several
        /// groups and a group with several sites.
        /// </summary>
        public class KP_Sites_GroupsDataTable : TypedTable<KP_Sites_GroupsRow>
        {
            public KP_Sites_GroupsDataTable() : base("KP_Sites_Groups")
            {
                AddColumn("SiteId", typeof(int));
                AddColumn("GroupId", typeof(int));
            }

            public DataColumn SiteIdColumn => Columns["SiteId"];
            public DataColumn GroupIdColumn => Columns["GroupId"];
        }

        public class KP_Sites_GroupsRow : DataRow
        {
            public KP_Sites_GroupsRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Both getters cast to int and throw on DBNull, so check IsSiteIdNull and
            /// IsGroupIdNull first.
            /// </summary>
            public int SiteId { get => (int)this["SiteId"]; set => this["SiteId"] = value; }
            public int GroupId { get => (int)this["GroupId"]; set => this["GroupId"] = value; }
            public bool IsSiteIdNull() => IsNull("SiteId");
            public bool IsGroupIdNull() => IsNull("GroupId");
        }

        /// <summary>
        /// Pairs SmartphoneId with GroupId as two ints with no key; a device may appear under many
        /// groups.
        /// </summary>
        public class KP_Smartphones_GroupsDataTable : TypedTable<KP_Smartphones_GroupsRow>
        {
            public KP_Smartphones_GroupsDataTable() : base("KP_Smartphones_Groups")
            {
                AddColumn("SmartphoneId", typeof(int));
                AddColumn("GroupId", typeof(int));
            }

            public DataColumn SmartphoneIdColumn => Columns["SmartphoneId"];
            public DataColumn GroupIdColumn => Columns["GroupId"];
        }

        public class KP_Smartphones_GroupsRow : DataRow
        {
            public KP_Smartphones_GroupsRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Both getters unbox ints; a NULL in either field throws here, while the matching
            /// IsXNull returns true.
            /// </summary>
            public int SmartphoneId { get => (int)this["SmartphoneId"]; set => this["SmartphoneId"] = value; }
            public int GroupId { get => (int)this["GroupId"]; set => this["GroupId"] = value; }
            public bool IsSmartphoneIdNull() => IsNull("SmartphoneId");
            public bool IsGroupIdNull() => IsNull("GroupId");
        }

        /// <summary>
        /// Pairs SmtpServerId with DomainId as two ints with no key; several servers can be listed
        /// for one domain.
        /// </summary>
        public class KP_SmtpServers_DomainsDataTable : TypedTable<KP_SmtpServers_DomainsRow>
        {
            public KP_SmtpServers_DomainsDataTable() : base("KP_SmtpServers_Domains")
            {
                AddColumn("SmtpServerId", typeof(int));
                AddColumn("DomainId", typeof(int));
            }

            public DataColumn SmtpServerIdColumn => Columns["SmtpServerId"];
            public DataColumn DomainIdColumn => Columns["DomainId"];
        }

        public class KP_SmtpServers_DomainsRow : DataRow
        {
            public KP_SmtpServers_DomainsRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Both getters cast to int; check IsSmtpServerIdNull or IsDomainIdNull before reading
            /// a field that may be NULL.
            /// </summary>
            public int SmtpServerId { get => (int)this["SmtpServerId"]; set => this["SmtpServerId"] = value; }
            public int DomainId { get => (int)this["DomainId"]; set => this["DomainId"] = value; }
            public bool IsSmtpServerIdNull() => IsNull("SmtpServerId");
            public bool IsDomainIdNull() => IsNull("DomainId");
        }

        /// <summary>
        /// Pairs SocialMediaAccountId with GroupId as two ints with no key declared.
        /// </summary>
        public class KP_SocialMediaAccounts_GroupsDataTable : TypedTable<KP_SocialMediaAccounts_GroupsRow>
        {
            public KP_SocialMediaAccounts_GroupsDataTable() : base("KP_SocialMediaAccounts_Groups")
            {
                AddColumn("SocialMediaAccountId", typeof(int));
                AddColumn("GroupId", typeof(int));
            }

            public DataColumn SocialMediaAccountIdColumn => Columns["SocialMediaAccountId"];
            public DataColumn GroupIdColumn => Columns["GroupId"];
        }

        public class KP_SocialMediaAccounts_GroupsRow : DataRow
        {
            public KP_SocialMediaAccounts_GroupsRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Both getters cast to int and throw InvalidCastException when the field is DBNull.
            /// </summary>
            public int SocialMediaAccountId { get => (int)this["SocialMediaAccountId"]; set => this["SocialMediaAccountId"] = value; }
            public int GroupId { get => (int)this["GroupId"]; set => this["GroupId"] = value; }
            public bool IsSocialMediaAccountIdNull() => IsNull("SocialMediaAccountId");
            public bool IsGroupIdNull() => IsNull("GroupId");
        }

        /// <summary>
        /// Named servers with a Url. The Url is declared without a length and is not parsed or
        /// checked as a URI here.
        /// </summary>
        public class MSServersDataTable : TypedTable<MSServersRow>
        {
            public MSServersDataTable() : base("MSServers")
            {
                AddKey("Id");
                AddColumn("Name", typeof(string), 255);
                AddColumn("Url", typeof(string));
            }

            public DataColumn IdColumn => Columns["Id"];
            public DataColumn NameColumn => Columns["Name"];
            public DataColumn UrlColumn => Columns["Url"];
        }

        public class MSServersRow : DataRow
        {
            public MSServersRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Only Id is value-typed. Name and Url read DBNull as null and never throw.
            /// </summary>
            public int Id { get => (int)this["Id"]; set => this["Id"] = value; }
            public string Name { get => this["Name"] as string; set => this["Name"] = value; }
            public string Url { get => this["Url"] as string; set => this["Url"] = value; }
            public bool IsNameNull() => IsNull("Name");
            public bool IsUrlNull() => IsNull("Url");
        }

        /// <summary>
        /// Sites with a MsgServerSiteId, a SiteName, three default group ids and a DomainId. The
        /// key is spelled ID.
        /// </summary>
        public class SitesDataTable : TypedTable<SitesRow>
        {
            public SitesDataTable() : base("Sites")
            {
                AddKey("ID");
                AddColumn("MsgServerSiteId", typeof(int));
                AddColumn("SiteName", typeof(string), 255);
                // DefaultGroupId, DefaultGroupMsId and DefaultGroupAsId are three separate int
                // columns, each with its own null check, so each can be set or left DBNull on its
                // own.
                AddColumn("DefaultGroupId", typeof(int));
                AddColumn("DefaultGroupMsId", typeof(int));
                AddColumn("DefaultGroupAsId", typeof(int));
                AddColumn("DomainId", typeof(int));
            }

            public DataColumn IDColumn => Columns["ID"];
            public DataColumn MsgServerSiteIdColumn => Columns["MsgServerSiteId"];
            public DataColumn SiteNameColumn => Columns["SiteName"];
            public DataColumn DefaultGroupIdColumn => Columns["DefaultGroupId"];
            public DataColumn DefaultGroupMsIdColumn => Columns["DefaultGroupMsId"];
            public DataColumn DefaultGroupAsIdColumn => Columns["DefaultGroupAsId"];
            public DataColumn DomainIdColumn => Columns["DomainId"];
        }

        public class SitesRow : DataRow
        {
            public SitesRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int ID { get => (int)this["ID"]; set => this["ID"] = value; }
            public int MsgServerSiteId { get => (int)this["MsgServerSiteId"]; set => this["MsgServerSiteId"] = value; }
            public string SiteName { get => this["SiteName"] as string; set => this["SiteName"] = value; }
            /// <summary>
            /// Each of these int getters throws on DBNull. For a site with only DefaultGroupId set,
            /// DefaultGroupId returns its value, while DefaultGroupMsId throws and
            /// IsDefaultGroupMsIdNull returns true.
            /// </summary>
            public int DefaultGroupId { get => (int)this["DefaultGroupId"]; set => this["DefaultGroupId"] = value; }
            public int DefaultGroupMsId { get => (int)this["DefaultGroupMsId"]; set => this["DefaultGroupMsId"] = value; }
            public int DefaultGroupAsId { get => (int)this["DefaultGroupAsId"]; set => this["DefaultGroupAsId"] = value; }
            public int DomainId { get => (int)this["DomainId"]; set => this["DomainId"] = value; }
            public bool IsMsgServerSiteIdNull() => IsNull("MsgServerSiteId");
            public bool IsSiteNameNull() => IsNull("SiteName");
            public bool IsDefaultGroupIdNull() => IsNull("DefaultGroupId");
            public bool IsDefaultGroupMsIdNull() => IsNull("DefaultGroupMsId");
            public bool IsDefaultGroupAsIdNull() => IsNull("DefaultGroupAsId");
            public bool IsDomainIdNull() => IsNull("DomainId");
        }

        /// <summary>
        /// Devices with location and radius, locale, kind, identifiers, device and app details, a
        /// PushId, three time stamps, a failure count, an app name and Edpr.
        /// </summary>
        public class SmartphoneDataTable : TypedTable<SmartphoneRow>
        {
            public SmartphoneDataTable() : base("Smartphone")
            {
                AddKey("Id");
                AddColumn("Latitude", typeof(double));
                AddColumn("Longitude", typeof(double));
                AddColumn("Radius", typeof(double));
                AddColumn("Description", typeof(string));
                AddColumn("CountryCode", typeof(string), 255);
                AddColumn("LanguageCode", typeof(string), 255);
                AddColumn("Kind", typeof(string), 255);
                AddColumn("UniqueIdentifier", typeof(string), 255);
                AddColumn("DeviceId", typeof(string), 255);
                AddColumn("DeviceName", typeof(string), 255);
                AddColumn("AppId", typeof(string), 255);
                AddColumn("AppVersion", typeof(string), 255);
                // PushId has no declared length, unlike the other device and app strings, which
                // take 255.
                AddColumn("PushId", typeof(string));
                // CreationDateTime, LocationDateTime and LastTimeUpdated are separate DateTime
                // columns, each unboxed by its own getter and each with its own null check.
                AddColumn("CreationDateTime", typeof(System.DateTime));
                AddColumn("LocationDateTime", typeof(System.DateTime));
                AddColumn("LastTimeUpdated", typeof(System.DateTime));
                // NumberOfFails is an int column. Increasing it means reading the property, adding
                // one and writing it back, so 2 read becomes 3 written, and the read throws if the
                // field is DBNull.
                AddColumn("NumberOfFails", typeof(int));
                // SmartphoneAppName is stored as text, and no relation ties it to the
                // SmartphoneApps table; matching is by string value.
                AddColumn("SmartphoneAppName", typeof(string), 255);
                AddColumn("Edpr", typeof(string), 255);
            }

            public DataColumn IdColumn => Columns["Id"];
            public DataColumn LatitudeColumn => Columns["Latitude"];
            public DataColumn LongitudeColumn => Columns["Longitude"];
            public DataColumn RadiusColumn => Columns["Radius"];
            public DataColumn DescriptionColumn => Columns["Description"];
            public DataColumn CountryCodeColumn => Columns["CountryCode"];
            public DataColumn LanguageCodeColumn => Columns["LanguageCode"];
            public DataColumn KindColumn => Columns["Kind"];
            public DataColumn UniqueIdentifierColumn => Columns["UniqueIdentifier"];
            public DataColumn DeviceIdColumn => Columns["DeviceId"];
            public DataColumn DeviceNameColumn => Columns["DeviceName"];
            public DataColumn AppIdColumn => Columns["AppId"];
            public DataColumn AppVersionColumn => Columns["AppVersion"];
            public DataColumn PushIdColumn => Columns["PushId"];
            public DataColumn CreationDateTimeColumn => Columns["CreationDateTime"];
            public DataColumn LocationDateTimeColumn => Columns["LocationDateTime"];
            public DataColumn LastTimeUpdatedColumn => Columns["LastTimeUpdated"];
            public DataColumn NumberOfFailsColumn => Columns["NumberOfFails"];
            public DataColumn SmartphoneAppNameColumn => Columns["SmartphoneAppName"];
            public DataColumn EdprColumn => Columns["Edpr"];
        }

        public class SmartphoneRow : DataRow
        {
            public SmartphoneRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Id has no null check. Latitude, Longitude and Radius below unbox doubles and throw
            /// InvalidCastException on DBNull.
            /// </summary>
            public int Id { get => (int)this["Id"]; set => this["Id"] = value; }
            public double Latitude { get => (double)this["Latitude"]; set => this["Latitude"] = value; }
            public double Longitude { get => (double)this["Longitude"]; set => this["Longitude"] = value; }
            public double Radius { get => (double)this["Radius"]; set => this["Radius"] = value; }
            public string Description { get => this["Description"] as string; set => this["Description"] = value; }
            public string CountryCode { get => this["CountryCode"] as string; set => this["CountryCode"] = value; }
            public string LanguageCode { get => this["LanguageCode"] as string; set => this["LanguageCode"] = value; }
            public string Kind { get => this["Kind"] as string; set => this["Kind"] = value; }
            public string UniqueIdentifier { get => this["UniqueIdentifier"] as string; set => this["UniqueIdentifier"] = value; }
            public string DeviceId { get => this["DeviceId"] as string; set => this["DeviceId"] = value; }
            public string DeviceName { get => this["DeviceName"] as string; set => this["DeviceName"] = value; }
            public string AppId { get => this["AppId"] as string; set => this["AppId"] = value; }
            public string AppVersion { get => this["AppVersion"] as string; set => this["AppVersion"] = value; }
            public string PushId { get => this["PushId"] as string; set => this["PushId"] = value; }
            /// <summary>
            /// All three DateTime getters unbox directly. For a device that has never reported a
            /// location, LocationDateTime may be DBNull, and then IsLocationDateTimeNull returns
            /// true and this getter throws.
            /// </summary>
            public System.DateTime CreationDateTime { get => (System.DateTime)this["CreationDateTime"]; set => this["CreationDateTime"] = value; }
            public System.DateTime LocationDateTime { get => (System.DateTime)this["LocationDateTime"]; set => this["LocationDateTime"] = value; }
            public System.DateTime LastTimeUpdated { get => (System.DateTime)this["LastTimeUpdated"]; set => this["LastTimeUpdated"] = value; }
            /// <summary>
            /// This getter casts to int. A device row with a NULL NumberOfFails throws here, so
            /// test IsNumberOfFailsNull before incrementing.
            /// </summary>
            public int NumberOfFails { get => (int)this["NumberOfFails"]; set => this["NumberOfFails"] = value; }
            public string SmartphoneAppName { get => this["SmartphoneAppName"] as string; set => this["SmartphoneAppName"] = value; }
            public string Edpr { get => this["Edpr"] as string; set => this["Edpr"] = value; }
            /// <summary>
            /// There are nineteen null checks, one per non-key column. Those for strings are
            /// optional, because their getters return null, while those for the doubles, dates and
            /// NumberOfFails guard getters that throw.
            /// </summary>
            public bool IsLatitudeNull() => IsNull("Latitude");
            public bool IsLongitudeNull() => IsNull("Longitude");
            public bool IsRadiusNull() => IsNull("Radius");
            public bool IsDescriptionNull() => IsNull("Description");
            public bool IsCountryCodeNull() => IsNull("CountryCode");
            public bool IsLanguageCodeNull() => IsNull("LanguageCode");
            public bool IsKindNull() => IsNull("Kind");
            public bool IsUniqueIdentifierNull() => IsNull("UniqueIdentifier");
            public bool IsDeviceIdNull() => IsNull("DeviceId");
            public bool IsDeviceNameNull() => IsNull("DeviceName");
            public bool IsAppIdNull() => IsNull("AppId");
            public bool IsAppVersionNull() => IsNull("AppVersion");
            public bool IsPushIdNull() => IsNull("PushId");
            public bool IsCreationDateTimeNull() => IsNull("CreationDateTime");
            public bool IsLocationDateTimeNull() => IsNull("LocationDateTime");
            public bool IsLastTimeUpdatedNull() => IsNull("LastTimeUpdated");
            public bool IsNumberOfFailsNull() => IsNull("NumberOfFails");
            public bool IsSmartphoneAppNameNull() => IsNull("SmartphoneAppName");
            public bool IsEdprNull() => IsNull("Edpr");
        }

        /// <summary>
        /// Push settings per smartphone app: an iOS certificate with its name, password, production
        /// flag and topic, an Android key, two FCM switches, a payload, a Firebase configuration
        /// and a GIS switch per platform.
        /// </summary>
        public class SmartphoneAppsDataTable : TypedTable<SmartphoneAppsRow>
        {
            public SmartphoneAppsDataTable() : base("SmartphoneApps")
            {
                AddKey("Id");
                AddColumn("SmartphoneAppName", typeof(string), 255);
                AddColumn("UniqueAppName", typeof(string), 255);
                AddColumn("Alias", typeof(int));
                // IphoneCertificate is the only byte[] column in this DataSet. Its getter uses "as
                // byte[]", so a missing certificate reads as null.
                AddColumn("IphoneCertificate", typeof(byte[]));
                AddColumn("IphoneCertificateName", typeof(string), 255);
                AddColumn("IphonePassword", typeof(string), 255);
                // IphoneIsProduction, UseFCM, UseFcmIos, GisEnabledAndroid and GisEnabledIOS are
                // bool columns. Each getter unboxes, so DBNull throws instead of reading as false.
                AddColumn("IphoneIsProduction", typeof(bool));
                AddColumn("IphoneTopic", typeof(string), 255);
                // AndroidApiKey, Payload and FirebaseConfig have no declared length, while the iOS
                // name, password and topic strings take 255.
                AddColumn("AndroidApiKey", typeof(string));
                AddColumn("UseFCM", typeof(bool));
                AddColumn("UseFcmIos", typeof(bool));
                AddColumn("Payload", typeof(string));
                AddColumn("FirebaseConfig", typeof(string));
                AddColumn("GisEnabledAndroid", typeof(bool));
                AddColumn("GisEnabledIOS", typeof(bool));
            }

            public DataColumn IdColumn => Columns["Id"];
            public DataColumn SmartphoneAppNameColumn => Columns["SmartphoneAppName"];
            public DataColumn UniqueAppNameColumn => Columns["UniqueAppName"];
            public DataColumn AliasColumn => Columns["Alias"];
            public DataColumn IphoneCertificateColumn => Columns["IphoneCertificate"];
            public DataColumn IphoneCertificateNameColumn => Columns["IphoneCertificateName"];
            public DataColumn IphonePasswordColumn => Columns["IphonePassword"];
            public DataColumn IphoneIsProductionColumn => Columns["IphoneIsProduction"];
            public DataColumn IphoneTopicColumn => Columns["IphoneTopic"];
            public DataColumn AndroidApiKeyColumn => Columns["AndroidApiKey"];
            public DataColumn UseFCMColumn => Columns["UseFCM"];
            public DataColumn UseFcmIosColumn => Columns["UseFcmIos"];
            public DataColumn PayloadColumn => Columns["Payload"];
            public DataColumn FirebaseConfigColumn => Columns["FirebaseConfig"];
            public DataColumn GisEnabledAndroidColumn => Columns["GisEnabledAndroid"];
            public DataColumn GisEnabledIOSColumn => Columns["GisEnabledIOS"];
        }

        public class SmartphoneAppsRow : DataRow
        {
            public SmartphoneAppsRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int Id { get => (int)this["Id"]; set => this["Id"] = value; }
            public string SmartphoneAppName { get => this["SmartphoneAppName"] as string; set => this["SmartphoneAppName"] = value; }
            public string UniqueAppName { get => this["UniqueAppName"] as string; set => this["UniqueAppName"] = value; }
            public int Alias { get => (int)this["Alias"]; set => this["Alias"] = value; }
            /// <summary>
            /// DBNull reads back as null. An empty array of length 0 is still a non-null value, so
            /// code testing for a certificate checks both null and Length.
            /// </summary>
            public byte[] IphoneCertificate { get => this["IphoneCertificate"] as byte[]; set => this["IphoneCertificate"] = value; }
            public string IphoneCertificateName { get => this["IphoneCertificateName"] as string; set => this["IphoneCertificateName"] = value; }
            public string IphonePassword { get => this["IphonePassword"] as string; set => this["IphonePassword"] = value; }
            /// <summary>
            /// This getter unboxes a bool. For an app row with IphoneIsProduction NULL, it throws
            /// InvalidCastException while IsIphoneIsProductionNull returns true.
            /// </summary>
            public bool IphoneIsProduction { get => (bool)this["IphoneIsProduction"]; set => this["IphoneIsProduction"] = value; }
            public string IphoneTopic { get => this["IphoneTopic"] as string; set => this["IphoneTopic"] = value; }
            public string AndroidApiKey { get => this["AndroidApiKey"] as string; set => this["AndroidApiKey"] = value; }
            /// <summary>
            /// UseFCM and UseFcmIos are separate flags, both read by unboxing, so each needs its
            /// own IsXNull test on rows that may lack it.
            /// </summary>
            public bool UseFCM { get => (bool)this["UseFCM"]; set => this["UseFCM"] = value; }
            public bool UseFcmIos { get => (bool)this["UseFcmIos"]; set => this["UseFcmIos"] = value; }
            public string Payload { get => this["Payload"] as string; set => this["Payload"] = value; }
            public string FirebaseConfig { get => this["FirebaseConfig"] as string; set => this["FirebaseConfig"] = value; }
            /// <summary>
            /// The per-platform GIS flags unbox as bool, so DBNull throws here rather than meaning
            /// disabled.
            /// </summary>
            public bool GisEnabledAndroid { get => (bool)this["GisEnabledAndroid"]; set => this["GisEnabledAndroid"] = value; }
            public bool GisEnabledIOS { get => (bool)this["GisEnabledIOS"]; set => this["GisEnabledIOS"] = value; }
            public bool IsSmartphoneAppNameNull() => IsNull("SmartphoneAppName");
            public bool IsUniqueAppNameNull() => IsNull("UniqueAppName");
            public bool IsAliasNull() => IsNull("Alias");
            /// <summary>
            /// There are fifteen null checks, one per non-key column. The five bool checks and the
            /// Alias check guard getters that throw; the rest only tell DBNull from a value.
            /// </summary>
            public bool IsIphoneCertificateNull() => IsNull("IphoneCertificate");
            public bool IsIphoneCertificateNameNull() => IsNull("IphoneCertificateName");
            public bool IsIphonePasswordNull() => IsNull("IphonePassword");
            public bool IsIphoneIsProductionNull() => IsNull("IphoneIsProduction");
            public bool IsIphoneTopicNull() => IsNull("IphoneTopic");
            public bool IsAndroidApiKeyNull() => IsNull("AndroidApiKey");
            public bool IsUseFCMNull() => IsNull("UseFCM");
            public bool IsUseFcmIosNull() => IsNull("UseFcmIos");
            public bool IsPayloadNull() => IsNull("Payload");
            public bool IsFirebaseConfigNull() => IsNull("FirebaseConfig");
            public bool IsGisEnabledAndroidNull() => IsNull("GisEnabledAndroid");
            public bool IsGisEnabledIOSNull() => IsNull("GisEnabledIOS");
        }

        /// <summary>
        /// A position history for devices: a SmartphoneId with Latitude, Longitude and
        /// LocationDateTime, one row per stored position.
        /// </summary>
        public class SmartphoneLocationHistoryDataTable : TypedTable<SmartphoneLocationHistoryRow>
        {
            public SmartphoneLocationHistoryDataTable() : base("SmartphoneLocationHistory")
            {
                AddKey("Id");
                // SmartphoneId is an int that matches Smartphone.Id by value only, because no
                // relation is declared.
                AddColumn("SmartphoneId", typeof(int));
                AddColumn("Latitude", typeof(double));
                AddColumn("Longitude", typeof(double));
                AddColumn("LocationDateTime", typeof(System.DateTime));
            }

            public DataColumn IdColumn => Columns["Id"];
            public DataColumn SmartphoneIdColumn => Columns["SmartphoneId"];
            public DataColumn LatitudeColumn => Columns["Latitude"];
            public DataColumn LongitudeColumn => Columns["Longitude"];
            public DataColumn LocationDateTimeColumn => Columns["LocationDateTime"];
        }

        public class SmartphoneLocationHistoryRow : DataRow
        {
            public SmartphoneLocationHistoryRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int Id { get => (int)this["Id"]; set => this["Id"] = value; }
            public int SmartphoneId { get => (int)this["SmartphoneId"]; set => this["SmartphoneId"] = value; }
            /// <summary>
            /// Latitude and Longitude unbox doubles and throw on DBNull; IsLatitudeNull and
            /// IsLongitudeNull test them first.
            /// </summary>
            public double Latitude { get => (double)this["Latitude"]; set => this["Latitude"] = value; }
            public double Longitude { get => (double)this["Longitude"]; set => this["Longitude"] = value; }
            /// <summary>
            /// This getter unboxes a DateTime. Rows are not sorted by it here, so any time order
            /// comes from a sort or query by the caller.
            /// </summary>
            public System.DateTime LocationDateTime { get => (System.DateTime)this["LocationDateTime"]; set => this["LocationDateTime"] = value; }
            public bool IsSmartphoneIdNull() => IsNull("SmartphoneId");
            public bool IsLatitudeNull() => IsNull("Latitude");
            public bool IsLongitudeNull() => IsNull("Longitude");
            public bool IsLocationDateTimeNull() => IsNull("LocationDateTime");
        }

        /// <summary>
        /// SMS recipients with the same columns as Emails, except that GSMNumber stands in place of
        /// EmailAddress. The key is spelled ID.
        /// </summary>
        public class SmsDataTable : TypedTable<SmsRow>
        {
            public SmsDataTable() : base("Sms")
            {
                AddKey("ID");
                AddColumn("GroupId", typeof(int));
                // GSMNumber is a 255-length string that is not normalised or checked here, so two
                // spellings of one number are two different values.
                AddColumn("GSMNumber", typeof(string), 255);
                AddColumn("UserId", typeof(int));
                AddColumn("Description", typeof(string));
                AddColumn("Latitude", typeof(double));
                AddColumn("Longitude", typeof(double));
                AddColumn("UniqueIdentifier_", typeof(string), 255);
                AddColumn("CountryCode", typeof(string), 255);
                AddColumn("LanguageCode", typeof(string), 255);
                AddColumn("Edpr", typeof(string), 255);
            }

            public DataColumn IDColumn => Columns["ID"];
            public DataColumn GroupIdColumn => Columns["GroupId"];
            public DataColumn GSMNumberColumn => Columns["GSMNumber"];
            public DataColumn UserIdColumn => Columns["UserId"];
            public DataColumn DescriptionColumn => Columns["Description"];
            public DataColumn LatitudeColumn => Columns["Latitude"];
            public DataColumn LongitudeColumn => Columns["Longitude"];
            public DataColumn UniqueIdentifier_Column => Columns["UniqueIdentifier_"];
            public DataColumn CountryCodeColumn => Columns["CountryCode"];
            public DataColumn LanguageCodeColumn => Columns["LanguageCode"];
            public DataColumn EdprColumn => Columns["Edpr"];
        }

        public class SmsRow : DataRow
        {
            public SmsRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int ID { get => (int)this["ID"]; set => this["ID"] = value; }
            /// <summary>
            /// GroupId and UserId cast to int. For a row with a NULL UserId, this getter works,
            /// UserId throws, and IsUserIdNull returns true.
            /// </summary>
            public int GroupId { get => (int)this["GroupId"]; set => this["GroupId"] = value; }
            public string GSMNumber { get => this["GSMNumber"] as string; set => this["GSMNumber"] = value; }
            public int UserId { get => (int)this["UserId"]; set => this["UserId"] = value; }
            public string Description { get => this["Description"] as string; set => this["Description"] = value; }
            /// <summary>
            /// Latitude and Longitude unbox doubles; a recipient stored without coordinates throws
            /// here unless the IsXNull checks come first.
            /// </summary>
            public double Latitude { get => (double)this["Latitude"]; set => this["Latitude"] = value; }
            public double Longitude { get => (double)this["Longitude"]; set => this["Longitude"] = value; }
            public string UniqueIdentifier_ { get => this["UniqueIdentifier_"] as string; set => this["UniqueIdentifier_"] = value; }
            public string CountryCode { get => this["CountryCode"] as string; set => this["CountryCode"] = value; }
            public string LanguageCode { get => this["LanguageCode"] as string; set => this["LanguageCode"] = value; }
            public string Edpr { get => this["Edpr"] as string; set => this["Edpr"] = value; }
            public bool IsGroupIdNull() => IsNull("GroupId");
            public bool IsGSMNumberNull() => IsNull("GSMNumber");
            public bool IsUserIdNull() => IsNull("UserId");
            public bool IsDescriptionNull() => IsNull("Description");
            public bool IsLatitudeNull() => IsNull("Latitude");
            public bool IsLongitudeNull() => IsNull("Longitude");
            public bool IsUniqueIdentifier_Null() => IsNull("UniqueIdentifier_");
            public bool IsCountryCodeNull() => IsNull("CountryCode");
            public bool IsLanguageCodeNull() => IsNull("LanguageCode");
            public bool IsEdprNull() => IsNull("Edpr");
        }

        /// <summary>
        /// Provider accounts for SMS with a name, an int Alias and Provider, Parameters text, user
        /// name and password, a Sender, a MaximumNumberOfSms limit and a DomainId.
        /// </summary>
        public class SmsAccountsDataTable : TypedTable<SmsAccountsRow>
        {
            public SmsAccountsDataTable() : base("SmsAccounts")
            {
                AddKey("Id");
                AddColumn("Name", typeof(string), 255);
                AddColumn("Alias", typeof(int));
                // Provider is stored as an int, and nothing here maps it to a name.
                AddColumn("Provider", typeof(int));
                // Parameters has no declared length, unlike the 255-length UserName, Password and
                // Sender.
                AddColumn("Parameters", typeof(string));
                AddColumn("UserName", typeof(string), 255);
                AddColumn("Password", typeof(string), 255);
                AddColumn("Sender", typeof(string), 255);
                // MaximumNumberOfSms is stored as given, with no range applied. A DBNull value
                // must be told apart with IsMaximumNumberOfSmsNull, because the getter throws
                // rather than returning 0.
                AddColumn("MaximumNumberOfSms", typeof(int));
                AddColumn("DomainId", typeof(int));
            }

            public DataColumn IdColumn => Columns["Id"];
            public DataColumn NameColumn => Columns["Name"];
            public DataColumn AliasColumn => Columns["Alias"];
            public DataColumn ProviderColumn => Columns["Provider"];
            public DataColumn ParametersColumn => Columns["Parameters"];
            public DataColumn UserNameColumn => Columns["UserName"];
            public DataColumn PasswordColumn => Columns["Password"];
            public DataColumn SenderColumn => Columns["Sender"];
            public DataColumn MaximumNumberOfSmsColumn => Columns["MaximumNumberOfSms"];
            public DataColumn DomainIdColumn => Columns["DomainId"];
        }

        public class SmsAccountsRow : DataRow
        {
            public SmsAccountsRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int Id { get => (int)this["Id"]; set => this["Id"] = value; }
            public string Name { get => this["Name"] as string; set => this["Name"] = value; }
            public int Alias { get => (int)this["Alias"]; set => this["Alias"] = value; }
            /// <summary>
            /// This getter unboxes an int; a DBNull Provider throws InvalidCastException, while
            /// IsProviderNull returns true.
            /// </summary>
            public int Provider { get => (int)this["Provider"]; set => this["Provider"] = value; }
            public string Parameters { get => this["Parameters"] as string; set => this["Parameters"] = value; }
            public string UserName { get => this["UserName"] as string; set => this["UserName"] = value; }
            public string Password { get => this["Password"] as string; set => this["Password"] = value; }
            public string Sender { get => this["Sender"] as string; set => this["Sender"] = value; }
            /// <summary>
            /// For a row holding 500, this returns 500; for NULL it throws rather than returning 0.
            /// </summary>
            public int MaximumNumberOfSms { get => (int)this["MaximumNumberOfSms"]; set => this["MaximumNumberOfSms"] = value; }
            public int DomainId { get => (int)this["DomainId"]; set => this["DomainId"] = value; }
            public bool IsNameNull() => IsNull("Name");
            public bool IsAliasNull() => IsNull("Alias");
            public bool IsProviderNull() => IsNull("Provider");
            public bool IsParametersNull() => IsNull("Parameters");
            public bool IsUserNameNull() => IsNull("UserName");
            public bool IsPasswordNull() => IsNull("Password");
            public bool IsSenderNull() => IsNull("Sender");
            public bool IsMaximumNumberOfSmsNull() => IsNull("MaximumNumberOfSms");
            public bool IsDomainIdNull() => IsNull("DomainId");
        }

        /// <summary>
        /// The key is spelled Id here, while Sms spells it ID. Code reading both tables uses
        /// IdColumn for this one and IDColumn for Sms.
        /// </summary>
        public class SmsConfirmationsDataTable : TypedTable<SmsConfirmationsRow>
        {
            public SmsConfirmationsDataTable() : base("SmsConfirmations")
            {
                AddKey("Id");
                AddColumn("GroupId", typeof(int));
                AddColumn("GSMNumber", typeof(string), 255);
                AddColumn("UserId", typeof(int));
                AddColumn("Description", typeof(string));
                AddColumn("Latitude", typeof(double));
                AddColumn("Longitude", typeof(double));
                // Keyword and Date_Time stand where Sms has UniqueIdentifier_ and Edpr; Keyword is
                // a 255-length string.
                AddColumn("Keyword", typeof(string), 255);
                AddColumn("Date_Time", typeof(System.DateTime));
                AddColumn("CountryCode", typeof(string), 255);
                AddColumn("LanguageCode", typeof(string), 255);
            }

            public DataColumn IdColumn => Columns["Id"];
            public DataColumn GroupIdColumn => Columns["GroupId"];
            public DataColumn GSMNumberColumn => Columns["GSMNumber"];
            public DataColumn UserIdColumn => Columns["UserId"];
            public DataColumn DescriptionColumn => Columns["Description"];
            public DataColumn LatitudeColumn => Columns["Latitude"];
            public DataColumn LongitudeColumn => Columns["Longitude"];
            public DataColumn KeywordColumn => Columns["Keyword"];
            public DataColumn Date_TimeColumn => Columns["Date_Time"];
            public DataColumn CountryCodeColumn => Columns["CountryCode"];
            public DataColumn LanguageCodeColumn => Columns["LanguageCode"];
        }

        public class SmsConfirmationsRow : DataRow
        {
            public SmsConfirmationsRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int Id { get => (int)this["Id"]; set => this["Id"] = value; }
            public int GroupId { get => (int)this["GroupId"]; set => this["GroupId"] = value; }
            public string GSMNumber { get => this["GSMNumber"] as string; set => this["GSMNumber"] = value; }
            public int UserId { get => (int)this["UserId"]; set => this["UserId"] = value; }
            public string Description { get => this["Description"] as string; set => this["Description"] = value; }
            /// <summary>
            /// Latitude and Longitude unbox doubles and throw on DBNull, so IsLatitudeNull and
            /// IsLongitudeNull come first.
            /// </summary>
            public double Latitude { get => (double)this["Latitude"]; set => this["Latitude"] = value; }
            public double Longitude { get => (double)this["Longitude"]; set => this["Longitude"] = value; }
            public string Keyword { get => this["Keyword"] as string; set => this["Keyword"] = value; }
            /// <summary>
            /// This getter unboxes a DateTime; check IsDate_TimeNull first on rows that may lack
            /// it.
            /// </summary>
            public System.DateTime Date_Time { get => (System.DateTime)this["Date_Time"]; set => this["Date_Time"] = value; }
            public string CountryCode { get => this["CountryCode"] as string; set => this["CountryCode"] = value; }
            public string LanguageCode { get => this["LanguageCode"] as string; set => this["LanguageCode"] = value; }
            public bool IsGroupIdNull() => IsNull("GroupId");
            public bool IsGSMNumberNull() => IsNull("GSMNumber");
            public bool IsUserIdNull() => IsNull("UserId");
            public bool IsDescriptionNull() => IsNull("Description");
            public bool IsLatitudeNull() => IsNull("Latitude");
            public bool IsLongitudeNull() => IsNull("Longitude");
            public bool IsKeywordNull() => IsNull("Keyword");
            public bool IsDate_TimeNull() => IsNull("Date_Time");
            public bool IsCountryCodeNull() => IsNull("CountryCode");
            public bool IsLanguageCodeNull() => IsNull("LanguageCode");
        }

        /// <summary>
        /// Log rows with an int GroupAlias, a UrlInfo text and a Date_Time stamp.
        /// </summary>
        public class SmsLoggingDataTable : TypedTable<SmsLoggingRow>
        {
            public SmsLoggingDataTable() : base("SmsLogging")
            {
                AddKey("Id");
                AddColumn("GroupAlias", typeof(int));
                // UrlInfo is the only string column in this table and has no declared length.
                AddColumn("UrlInfo", typeof(string));
                AddColumn("Date_Time", typeof(System.DateTime));
            }

            public DataColumn IdColumn => Columns["Id"];
            public DataColumn GroupAliasColumn => Columns["GroupAlias"];
            public DataColumn UrlInfoColumn => Columns["UrlInfo"];
            public DataColumn Date_TimeColumn => Columns["Date_Time"];
        }

        public class SmsLoggingRow : DataRow
        {
            public SmsLoggingRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int Id { get => (int)this["Id"]; set => this["Id"] = value; }
            /// <summary>
            /// GroupAlias unboxes an int and throws on DBNull; IsGroupAliasNull returns true for
            /// such a row.
            /// </summary>
            public int GroupAlias { get => (int)this["GroupAlias"]; set => this["GroupAlias"] = value; }
            public string UrlInfo { get => this["UrlInfo"] as string; set => this["UrlInfo"] = value; }
            public System.DateTime Date_Time { get => (System.DateTime)this["Date_Time"]; set => this["Date_Time"] = value; }
            public bool IsGroupAliasNull() => IsNull("GroupAlias");
            public bool IsUrlInfoNull() => IsNull("UrlInfo");
            public bool IsDate_TimeNull() => IsNull("Date_Time");
        }

        /// <summary>
        /// SMTP server settings with a host and port, an authentication flag, user name and
        /// password, a MailFrom sender, a default flag, an int Alias, an SmtpServerName and an SSL
        /// flag. The key is spelled ID.
        /// </summary>
        public class SmtpServersDataTable : TypedTable<SmtpServersRow>
        {
            public SmtpServersDataTable() : base("SmtpServers")
            {
                AddKey("ID");
                AddColumn("SmtpServer", typeof(string), 255);
                AddColumn("SmtpPort", typeof(int));
                // SmtpAut, SmtpDefault and EnableSSL are bool columns unboxed by their getters, so
                // an unset flag throws instead of reading as false.
                AddColumn("SmtpAut", typeof(bool));
                AddColumn("SmtpUsername", typeof(string), 255);
                AddColumn("SmtpPassword", typeof(string), 255);
                AddColumn("MailFrom", typeof(string), 255);
                // SmtpDefault is a flag on each row. Nothing in this table limits it to one row,
                // so a reader that finds several true rows has to choose among them.
                AddColumn("SmtpDefault", typeof(bool));
                AddColumn("Alias", typeof(int));
                AddColumn("SmtpServerName", typeof(string), 255);
                AddColumn("EnableSSL", typeof(bool));
            }

            public DataColumn IDColumn => Columns["ID"];
            public DataColumn SmtpServerColumn => Columns["SmtpServer"];
            public DataColumn SmtpPortColumn => Columns["SmtpPort"];
            public DataColumn SmtpAutColumn => Columns["SmtpAut"];
            public DataColumn SmtpUsernameColumn => Columns["SmtpUsername"];
            public DataColumn SmtpPasswordColumn => Columns["SmtpPassword"];
            public DataColumn MailFromColumn => Columns["MailFrom"];
            public DataColumn SmtpDefaultColumn => Columns["SmtpDefault"];
            public DataColumn AliasColumn => Columns["Alias"];
            public DataColumn SmtpServerNameColumn => Columns["SmtpServerName"];
            public DataColumn EnableSSLColumn => Columns["EnableSSL"];
        }

        public class SmtpServersRow : DataRow
        {
            public SmtpServersRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int ID { get => (int)this["ID"]; set => this["ID"] = value; }
            public string SmtpServer { get => this["SmtpServer"] as string; set => this["SmtpServer"] = value; }
            /// <summary>
            /// SmtpPort unboxes an int. A row with a NULL port throws here, so test IsSmtpPortNull
            /// before reading it.
            /// </summary>
            public int SmtpPort { get => (int)this["SmtpPort"]; set => this["SmtpPort"] = value; }
            public bool SmtpAut { get => (bool)this["SmtpAut"]; set => this["SmtpAut"] = value; }
            public string SmtpUsername { get => this["SmtpUsername"] as string; set => this["SmtpUsername"] = value; }
            public string SmtpPassword { get => this["SmtpPassword"] as string; set => this["SmtpPassword"] = value; }
            public string MailFrom { get => this["MailFrom"] as string; set => this["MailFrom"] = value; }
            public bool SmtpDefault { get => (bool)this["SmtpDefault"]; set => this["SmtpDefault"] = value; }
            public int Alias { get => (int)this["Alias"]; set => this["Alias"] = value; }
            public string SmtpServerName { get => this["SmtpServerName"] as string; set => this["SmtpServerName"] = value; }
            /// <summary>
            /// EnableSSL unboxes a bool. On DBNull it throws, while IsEnableSSLNull returns true.
            /// </summary>
            public bool EnableSSL { get => (bool)this["EnableSSL"]; set => this["EnableSSL"] = value; }
            public bool IsSmtpServerNull() => IsNull("SmtpServer");
            public bool IsSmtpPortNull() => IsNull("SmtpPort");
            public bool IsSmtpAutNull() => IsNull("SmtpAut");
            public bool IsSmtpUsernameNull() => IsNull("SmtpUsername");
            public bool IsSmtpPasswordNull() => IsNull("SmtpPassword");
            public bool IsMailFromNull() => IsNull("MailFrom");
            public bool IsSmtpDefaultNull() => IsNull("SmtpDefault");
            public bool IsAliasNull() => IsNull("Alias");
            public bool IsSmtpServerNameNull() => IsNull("SmtpServerName");
            public bool IsEnableSSLNull() => IsNull("EnableSSL");
        }

        /// <summary>
        /// Social media accounts with location and radius, locale, kind, post text, creation time,
        /// app name and Edpr. The identifier column here has no trailing underscore.
        /// </summary>
        public class SocialMediaAccountsDataTable : TypedTable<SocialMediaAccountsRow>
        {
            public SocialMediaAccountsDataTable() : base("SocialMediaAccounts")
            {
                AddKey("Id");
                AddColumn("UniqueIdentifier", typeof(string), 255);
                AddColumn("Latitude", typeof(double));
                AddColumn("Longitude", typeof(double));
                AddColumn("Radius", typeof(double));
                AddColumn("Description", typeof(string));
                AddColumn("CountryCode", typeof(string), 255);
                AddColumn("LanguageCode", typeof(string), 255);
                AddColumn("Kind", typeof(string), 255);
                // PostInformation has no declared length, unlike the 255-length Kind and
                // SocialMediaAppName.
                AddColumn("PostInformation", typeof(string));
                AddColumn("CreationDateTime", typeof(System.DateTime));
                // SocialMediaAppName is plain text, and no relation ties it to the SocialMediaApps
                // table.
                AddColumn("SocialMediaAppName", typeof(string), 255);
                AddColumn("Edpr", typeof(string), 255);
            }

            public DataColumn IdColumn => Columns["Id"];
            public DataColumn UniqueIdentifierColumn => Columns["UniqueIdentifier"];
            public DataColumn LatitudeColumn => Columns["Latitude"];
            public DataColumn LongitudeColumn => Columns["Longitude"];
            public DataColumn RadiusColumn => Columns["Radius"];
            public DataColumn DescriptionColumn => Columns["Description"];
            public DataColumn CountryCodeColumn => Columns["CountryCode"];
            public DataColumn LanguageCodeColumn => Columns["LanguageCode"];
            public DataColumn KindColumn => Columns["Kind"];
            public DataColumn PostInformationColumn => Columns["PostInformation"];
            public DataColumn CreationDateTimeColumn => Columns["CreationDateTime"];
            public DataColumn SocialMediaAppNameColumn => Columns["SocialMediaAppName"];
            public DataColumn EdprColumn => Columns["Edpr"];
        }

        public class SocialMediaAccountsRow : DataRow
        {
            public SocialMediaAccountsRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int Id { get => (int)this["Id"]; set => this["Id"] = value; }
            public string UniqueIdentifier { get => this["UniqueIdentifier"] as string; set => this["UniqueIdentifier"] = value; }
            /// <summary>
            /// Latitude, Longitude and Radius unbox doubles; DBNull in any of them throws
            /// InvalidCastException.
            /// </summary>
            public double Latitude { get => (double)this["Latitude"]; set => this["Latitude"] = value; }
            public double Longitude { get => (double)this["Longitude"]; set => this["Longitude"] = value; }
            public double Radius { get => (double)this["Radius"]; set => this["Radius"] = value; }
            public string Description { get => this["Description"] as string; set => this["Description"] = value; }
            public string CountryCode { get => this["CountryCode"] as string; set => this["CountryCode"] = value; }
            public string LanguageCode { get => this["LanguageCode"] as string; set => this["LanguageCode"] = value; }
            public string Kind { get => this["Kind"] as string; set => this["Kind"] = value; }
            public string PostInformation { get => this["PostInformation"] as string; set => this["PostInformation"] = value; }
            /// <summary>
            /// This getter unboxes a DateTime; check IsCreationDateTimeNull first.
            /// </summary>
            public System.DateTime CreationDateTime { get => (System.DateTime)this["CreationDateTime"]; set => this["CreationDateTime"] = value; }
            public string SocialMediaAppName { get => this["SocialMediaAppName"] as string; set => this["SocialMediaAppName"] = value; }
            public string Edpr { get => this["Edpr"] as string; set => this["Edpr"] = value; }
            public bool IsUniqueIdentifierNull() => IsNull("UniqueIdentifier");
            public bool IsLatitudeNull() => IsNull("Latitude");
            public bool IsLongitudeNull() => IsNull("Longitude");
            public bool IsRadiusNull() => IsNull("Radius");
            public bool IsDescriptionNull() => IsNull("Description");
            public bool IsCountryCodeNull() => IsNull("CountryCode");
            public bool IsLanguageCodeNull() => IsNull("LanguageCode");
            public bool IsKindNull() => IsNull("Kind");
            public bool IsPostInformationNull() => IsNull("PostInformation");
            public bool IsCreationDateTimeNull() => IsNull("CreationDateTime");
            public bool IsSocialMediaAppNameNull() => IsNull("SocialMediaAppName");
            public bool IsEdprNull() => IsNull("Edpr");
        }

        /// <summary>
        /// Per-app API credentials, four 255-length key and secret strings, next to a Name and a
        /// UniqueAppName.
        /// </summary>
        public class SocialMediaAppsDataTable : TypedTable<SocialMediaAppsRow>
        {
            public SocialMediaAppsDataTable() : base("SocialMediaApps")
            {
                AddKey("Id");
                AddColumn("Name", typeof(string), 255);
                AddColumn("UniqueAppName", typeof(string), 255);
                AddColumn("TwitterConsumerKey", typeof(string), 255);
                AddColumn("TwitterConsumerSecret", typeof(string), 255);
                AddColumn("FacebookApiKey", typeof(string), 255);
                AddColumn("FacebookApiSecret", typeof(string), 255);
            }

            public DataColumn IdColumn => Columns["Id"];
            public DataColumn NameColumn => Columns["Name"];
            public DataColumn UniqueAppNameColumn => Columns["UniqueAppName"];
            public DataColumn TwitterConsumerKeyColumn => Columns["TwitterConsumerKey"];
            public DataColumn TwitterConsumerSecretColumn => Columns["TwitterConsumerSecret"];
            public DataColumn FacebookApiKeyColumn => Columns["FacebookApiKey"];
            public DataColumn FacebookApiSecretColumn => Columns["FacebookApiSecret"];
        }

        public class SocialMediaAppsRow : DataRow
        {
            public SocialMediaAppsRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Only Id is value-typed. The six string getters read DBNull as null and never throw.
            /// </summary>
            public int Id { get => (int)this["Id"]; set => this["Id"] = value; }
            public string Name { get => this["Name"] as string; set => this["Name"] = value; }
            public string UniqueAppName { get => this["UniqueAppName"] as string; set => this["UniqueAppName"] = value; }
            public string TwitterConsumerKey { get => this["TwitterConsumerKey"] as string; set => this["TwitterConsumerKey"] = value; }
            public string TwitterConsumerSecret { get => this["TwitterConsumerSecret"] as string; set => this["TwitterConsumerSecret"] = value; }
            public string FacebookApiKey { get => this["FacebookApiKey"] as string; set => this["FacebookApiKey"] = value; }
            public string FacebookApiSecret { get => this["FacebookApiSecret"] as string; set => this["FacebookApiSecret"] = value; }
            public bool IsNameNull() => IsNull("Name");
            public bool IsUniqueAppNameNull() => IsNull("UniqueAppName");
            public bool IsTwitterConsumerKeyNull() => IsNull("TwitterConsumerKey");
            public bool IsTwitterConsumerSecretNull() => IsNull("TwitterConsumerSecret");
            public bool IsFacebookApiKeyNull() => IsNull("FacebookApiKey");
            public bool IsFacebookApiSecretNull() => IsNull("FacebookApiSecret");
        }

        /// <summary>
        /// Template entries with an int Identifier, a Path declared without a length, a Kind, and
        /// country and language codes.
        /// </summary>
        public class TemplatesDataTable : TypedTable<TemplatesRow>
        {
            public TemplatesDataTable() : base("Templates")
            {
                AddKey("Id");
                // Identifier is an int distinct from the Id key, so a lookup must state which of
                // the two it uses.
                AddColumn("Identifier", typeof(int));
                AddColumn("Path", typeof(string));
                AddColumn("Kind", typeof(string), 255);
                AddColumn("CountryCode", typeof(string), 255);
                AddColumn("LanguageCode", typeof(string), 255);
            }

            public DataColumn IdColumn => Columns["Id"];
            public DataColumn IdentifierColumn => Columns["Identifier"];
            public DataColumn PathColumn => Columns["Path"];
            public DataColumn KindColumn => Columns["Kind"];
            public DataColumn CountryCodeColumn => Columns["CountryCode"];
            public DataColumn LanguageCodeColumn => Columns["LanguageCode"];
        }

        public class TemplatesRow : DataRow
        {
            public TemplatesRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int Id { get => (int)this["Id"]; set => this["Id"] = value; }
            /// <summary>
            /// This getter unboxes an int. For a template row with a NULL Identifier, it throws
            /// while IsIdentifierNull returns true.
            /// </summary>
            public int Identifier { get => (int)this["Identifier"]; set => this["Identifier"] = value; }
            public string Path { get => this["Path"] as string; set => this["Path"] = value; }
            public string Kind { get => this["Kind"] as string; set => this["Kind"] = value; }
            public string CountryCode { get => this["CountryCode"] as string; set => this["CountryCode"] = value; }
            public string LanguageCode { get => this["LanguageCode"] as string; set => this["LanguageCode"] = value; }
            /// <summary>
            /// There are five null checks for five non-key columns; only IsIdentifierNull guards a
            /// getter that throws.
            /// </summary>
            public bool IsIdentifierNull() => IsNull("Identifier");
            public bool IsPathNull() => IsNull("Path");
            public bool IsKindNull() => IsNull("Kind");
            public bool IsCountryCodeNull() => IsNull("CountryCode");
            public bool IsLanguageCodeNull() => IsNull("LanguageCode");
        }
    }
}
