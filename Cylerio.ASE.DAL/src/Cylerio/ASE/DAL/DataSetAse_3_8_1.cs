/*
 * Describes a DataSet holding only a SmartphoneApps table, with an Id key, an app name and a
 * password column, for reading data stored in that shape.
 */
using System.Data;

namespace Cylerio.ASE.DAL
{
    /// <summary>
    /// An older schema, as far as the upgrade steps from it read it.
    /// </summary>
    public class DataSetAse_3_8_1 : DataSet
    {
        public DataSetAse_3_8_1()
        {
            DataSetName = "DataSetAse_3_8_1";
            Tables.Add(new SmartphoneAppsDataTable());
        }

        /// <summary>
        /// This nested class is a separate type from DataSetEAS.SmartphoneAppsDataTable even though
        /// the two share a name and three columns, so rows of one cannot be passed where the other
        /// is expected.
        /// </summary>
        public class SmartphoneAppsDataTable : TypedTable<SmartphoneAppsRow>
        {
            public SmartphoneAppsDataTable() : base("SmartphoneApps")
            {
                AddKey("Id");
                AddColumn("SmartphoneAppName", typeof(string), 255);
                AddColumn("IphonePassword", typeof(string), 255);
            }

            public DataColumn IdColumn => Columns["Id"];
            public DataColumn SmartphoneAppNameColumn => Columns["SmartphoneAppName"];
            public DataColumn IphonePasswordColumn => Columns["IphonePassword"];
        }

        public class SmartphoneAppsRow : DataRow
        {
            public SmartphoneAppsRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Id casts straight to int with no IsIdNull check, so a DBNull Id throws
            /// InvalidCastException. The two string getters return null instead.
            /// </summary>
            public int Id { get => (int)this["Id"]; set => this["Id"] = value; }
            public string SmartphoneAppName { get => this["SmartphoneAppName"] as string; set => this["SmartphoneAppName"] = value; }
            public string IphonePassword { get => this["IphonePassword"] as string; set => this["IphonePassword"] = value; }
            public bool IsSmartphoneAppNameNull() => IsNull("SmartphoneAppName");
            public bool IsIphonePasswordNull() => IsNull("IphonePassword");
        }
    }
}
