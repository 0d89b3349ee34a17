using System;
using System.Data;

namespace Cylerio.ASE.DAL
{
    /// <summary>
    /// Base of the typed tables: a table of TRow rows whose columns are declared by name and type.
    /// A key column is the table's auto-increment primary key.
    /// </summary>
    public abstract class TypedTable<TRow> : TypedTableBase<TRow> where TRow : DataRow
    {
        protected TypedTable(string tableName)
        {
            TableName = tableName;
        }

        protected void AddKey(string columnName)
        {
            var column = Columns.Add(columnName, typeof(int));
            column.AutoIncrement = true;
            column.AllowDBNull = false;
            PrimaryKey = new[] { column };
        }

        protected void AddColumn(string columnName, Type type, int maxLength = -1)
        {
            var column = Columns.Add(columnName, type);
            if (maxLength > 0)
            {
                column.MaxLength = maxLength;
            }
        }

        public TRow NewTypedRow()
        {
            return (TRow)NewRow();
        }

        protected override Type GetRowType()
        {
            return typeof(TRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return (TRow)Activator.CreateInstance(typeof(TRow), builder);
        }
    }
}
