/*
 * Builds a DataSet named DataSetAseB with two typed tables: ordered queue rules, each with an
 * action, conditions and parameters, and GIS text attached to alerts. Each table declares its
 * columns in its constructor and returns them through DataColumn accessors. Its row class reads
 * and writes the same names through the row indexer, so a column name must match in all three
 * places.
 */
using System.Data;

namespace Cylerio.ASE.DAL
{
    /// <summary>
    /// The typed tables of the queue rules and of the GIS information of alerts.
    /// </summary>
    public class DataSetAseB : DataSet
    {
        public DataSetAseB()
        {
            DataSetName = "DataSetAseB";
            Tables.Add(new QueueRulesDataTable());
            // The two tables go in under different names, because adding a second table with an
            // existing name would throw DuplicateNameException.
            Tables.Add(new Alerts_GisinformationDataTable());
        }

        public class QueueRulesDataTable : TypedTable<QueueRulesRow>
        {
            public QueueRulesDataTable() : base("QueueRules")
            {
                AddKey("Id");
                AddColumn("QueueAction", typeof(string), 255);
                AddColumn("QueueConditions", typeof(string));
                AddColumn("QueueParameters", typeof(string));
                // OrderNumber is a plain int column and the table does not sort by it, so any rule
                // order comes from a caller reading this value.
                AddColumn("OrderNumber", typeof(int));
            }

            public DataColumn IdColumn => Columns["Id"];
            public DataColumn QueueActionColumn => Columns["QueueAction"];
            public DataColumn QueueConditionsColumn => Columns["QueueConditions"];
            public DataColumn QueueParametersColumn => Columns["QueueParameters"];
            public DataColumn OrderNumberColumn => Columns["OrderNumber"];
        }

        public class QueueRulesRow : DataRow
        {
            public QueueRulesRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Id casts the field straight to int and has no IsIdNull check, so a DBNull Id throws
            /// InvalidCastException; OrderNumber behaves the same, but IsOrderNumberNull can guard
            /// it.
            /// </summary>
            public int Id { get => (int)this["Id"]; set => this["Id"] = value; }
            /// <summary>
            /// String getters use "as string", so a DBNull field reads back as null instead of
            /// throwing.
            /// </summary>
            public string QueueAction { get => this["QueueAction"] as string; set => this["QueueAction"] = value; }
            public string QueueConditions { get => this["QueueConditions"] as string; set => this["QueueConditions"] = value; }
            public string QueueParameters { get => this["QueueParameters"] as string; set => this["QueueParameters"] = value; }
            public int OrderNumber { get => (int)this["OrderNumber"]; set => this["OrderNumber"] = value; }
            public bool IsQueueActionNull() => IsNull("QueueAction");
            public bool IsQueueConditionsNull() => IsNull("QueueConditions");
            public bool IsQueueParametersNull() => IsNull("QueueParameters");
            public bool IsOrderNumberNull() => IsNull("OrderNumber");
        }

        public class Alerts_GisinformationDataTable : TypedTable<Alerts_GisinformationRow>
        {
            public Alerts_GisinformationDataTable() : base("Alerts_Gisinformation")
            {
                AddKey("Id");
                AddColumn("AlertId", typeof(int));
                AddColumn("GisInformation", typeof(string));
            }

            public DataColumn IdColumn => Columns["Id"];
            public DataColumn AlertIdColumn => Columns["AlertId"];
            public DataColumn GisInformationColumn => Columns["GisInformation"];
        }

        public class Alerts_GisinformationRow : DataRow
        {
            public Alerts_GisinformationRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int Id { get => (int)this["Id"]; set => this["Id"] = value; }
            /// <summary>
            /// AlertId casts to int, so IsAlertIdNull must be checked first on a row where the
            /// alert link may be NULL.
            /// </summary>
            public int AlertId { get => (int)this["AlertId"]; set => this["AlertId"] = value; }
            public string GisInformation { get => this["GisInformation"] as string; set => this["GisInformation"] = value; }
            public bool IsAlertIdNull() => IsNull("AlertId");
            public bool IsGisInformationNull() => IsNull("GisInformation");
        }
    }
}
