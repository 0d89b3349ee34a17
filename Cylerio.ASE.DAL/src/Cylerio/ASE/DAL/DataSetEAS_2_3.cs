/*
 * Builds a DataSet named DataSetEAS_2_3 with a single Sites table and gives typed access to its
 * columns and rows. Each SitesRow property reads or writes its field by column name, so the names
 * in SitesDataTable's constructor, the column accessors and the row properties must stay in step.
 */
using System.Data;

namespace Cylerio.ASE.DAL
{
    /// <summary>
    /// An older schema, as far as the upgrade steps from it read it.
    /// </summary>
    public class DataSetEAS_2_3 : DataSet
    {
        public DataSetEAS_2_3()
        {
            DataSetName = "DataSetEAS_2_3";
            Tables.Add(new SitesDataTable());
        }

        public class SitesDataTable : TypedTable<SitesRow>
        {
            public SitesDataTable() : base("Sites")
            {
                // ID is added through AddKey rather than AddColumn, and the row has no IsIDNull
                // check for it.
                AddKey("ID");
                AddColumn("MsgServerSiteId", typeof(int));
                AddColumn("SiteName", typeof(string), 255);
                AddColumn("Keyword", typeof(string), 255);
                AddColumn("SmsAccountId", typeof(int));
            }

            public DataColumn IDColumn => Columns["ID"];
            public DataColumn MsgServerSiteIdColumn => Columns["MsgServerSiteId"];
            public DataColumn SiteNameColumn => Columns["SiteName"];
            public DataColumn KeywordColumn => Columns["Keyword"];
            public DataColumn SmsAccountIdColumn => Columns["SmsAccountId"];
        }

        public class SitesRow : DataRow
        {
            public SitesRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// The int casts throw InvalidCastException when the field holds DBNull, so call the
            /// matching Is...Null method first; the string getters use as and return null for
            /// DBNull instead.
            /// </summary>
            public int ID { get => (int)this["ID"]; set => this["ID"] = value; }
            public int MsgServerSiteId { get => (int)this["MsgServerSiteId"]; set => this["MsgServerSiteId"] = value; }
            public string SiteName { get => this["SiteName"] as string; set => this["SiteName"] = value; }
            public string Keyword { get => this["Keyword"] as string; set => this["Keyword"] = value; }
            public int SmsAccountId { get => (int)this["SmsAccountId"]; set => this["SmsAccountId"] = value; }
            public bool IsMsgServerSiteIdNull() => IsNull("MsgServerSiteId");
            public bool IsSiteNameNull() => IsNull("SiteName");
            public bool IsKeywordNull() => IsNull("Keyword");
            public bool IsSmsAccountIdNull() => IsNull("SmsAccountId");
        }
    }
}
