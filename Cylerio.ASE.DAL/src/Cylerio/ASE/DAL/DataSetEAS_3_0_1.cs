/*
 * Builds a DataSet named DataSetEAS_3_0_1 with two tables: ASEConfiguration, whose rows hold a
 * section, key and value as strings, and Alerts, whose rows hold a message id, a status, start and
 * stop times and an XML text. The constructor adds both tables. Each table class declares its
 * columns by name, and the matching row class reads and writes fields through those same names, so
 * renaming a column means changing the table constructor, the column accessor and the row property
 * together.
 */
using System.Data;

namespace Cylerio.ASE.DAL
{
    /// <summary>
    /// An older schema, as far as the upgrade steps from it read it.
    /// </summary>
    public class DataSetEAS_3_0_1 : DataSet
    {
        public DataSetEAS_3_0_1()
        {
            DataSetName = "DataSetEAS_3_0_1";
            Tables.Add(new ASEConfigurationDataTable());
            Tables.Add(new AlertsDataTable());
        }

        public class ASEConfigurationDataTable : TypedTable<ASEConfigurationRow>
        {
            public ASEConfigurationDataTable() : base("ASEConfiguration")
            {
                AddKey("Id");
                AddColumn("ConfigSection", typeof(string), 255);
                AddColumn("ConfigKey", typeof(string), 255);
                // ConfigValue is added without the 255 that ConfigSection and ConfigKey get, as is
                // XmlSource in Alerts.
                AddColumn("ConfigValue", typeof(string));
            }

            /// <summary>
            /// Each accessor looks the column up by name on every call, and DataColumnCollection's
            /// string indexer returns null rather than throwing when no column has that name.
            /// </summary>
            public DataColumn IdColumn => Columns["Id"];
            public DataColumn ConfigSectionColumn => Columns["ConfigSection"];
            public DataColumn ConfigKeyColumn => Columns["ConfigKey"];
            public DataColumn ConfigValueColumn => Columns["ConfigValue"];
        }

        public class ASEConfigurationRow : DataRow
        {
            /// <summary>
            /// A DataRowBuilder can only come from a DataTable, so rows of this type are made
            /// through the table and not with new.
            /// </summary>
            public ASEConfigurationRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// The Id getter casts directly, so it throws InvalidCastException on DBNull, and there
            /// is no IsIdNull method to check first.
            /// </summary>
            public int Id { get => (int)this["Id"]; set => this["Id"] = value; }
            public string ConfigSection { get => this["ConfigSection"] as string; set => this["ConfigSection"] = value; }
            public string ConfigKey { get => this["ConfigKey"] as string; set => this["ConfigKey"] = value; }
            public string ConfigValue { get => this["ConfigValue"] as string; set => this["ConfigValue"] = value; }
            public bool IsConfigSectionNull() => IsNull("ConfigSection");
            public bool IsConfigKeyNull() => IsNull("ConfigKey");
            public bool IsConfigValueNull() => IsNull("ConfigValue");
        }

        public class AlertsDataTable : TypedTable<AlertsRow>
        {
            public AlertsDataTable() : base("Alerts")
            {
                // Both tables here key on a column named Id, while Sites in DataSetEAS_2_3 uses
                // ID.
                AddKey("Id");
                AddColumn("MessageId", typeof(string), 255);
                AddColumn("Status", typeof(string), 255);
                AddColumn("Date_Time_Start", typeof(System.DateTime));
                AddColumn("Date_Time_Stop", typeof(System.DateTime));
                AddColumn("XmlSource", typeof(string));
            }

            public DataColumn IdColumn => Columns["Id"];
            public DataColumn MessageIdColumn => Columns["MessageId"];
            public DataColumn StatusColumn => Columns["Status"];
            public DataColumn Date_Time_StartColumn => Columns["Date_Time_Start"];
            public DataColumn Date_Time_StopColumn => Columns["Date_Time_Stop"];
            public DataColumn XmlSourceColumn => Columns["XmlSource"];
        }

        public class AlertsRow : DataRow
        {
            public AlertsRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int Id { get => (int)this["Id"]; set => this["Id"] = value; }
            public string MessageId { get => this["MessageId"] as string; set => this["MessageId"] = value; }
            public string Status { get => this["Status"] as string; set => this["Status"] = value; }
            /// <summary>
            /// Unlike the string properties, the DateTime getters throw InvalidCastException when
            /// the field is DBNull, so test IsDate_Time_StartNull or IsDate_Time_StopNull first.
            /// </summary>
            public System.DateTime Date_Time_Start { get => (System.DateTime)this["Date_Time_Start"]; set => this["Date_Time_Start"] = value; }
            public System.DateTime Date_Time_Stop { get => (System.DateTime)this["Date_Time_Stop"]; set => this["Date_Time_Stop"] = value; }
            public string XmlSource { get => this["XmlSource"] as string; set => this["XmlSource"] = value; }
            public bool IsMessageIdNull() => IsNull("MessageId");
            public bool IsStatusNull() => IsNull("Status");
            public bool IsDate_Time_StartNull() => IsNull("Date_Time_Start");
            public bool IsDate_Time_StopNull() => IsNull("Date_Time_Stop");
            public bool IsXmlSourceNull() => IsNull("XmlSource");
        }
    }
}
