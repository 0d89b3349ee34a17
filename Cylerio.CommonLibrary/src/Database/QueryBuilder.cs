/*
 * Assembles SQL strings by concatenation; only the identity query and the ALTER keyword depend on
 * the database type. CombineConditions strips any leading "WHERE ", drops blank conditions and
 * puts it back once, and Join drops empty pieces and trims the rest, so a missing condition or
 * ORDER BY leaves no stray spaces. Values reach the text either as parameter names, which callers
 * such as DataTableAdapter fill, or as literals from ToLiteral.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace Cylerio.CommonLibrary.Database
{
    /// <summary>
    /// Builds the SQL text of the table adapters. Parameters are named "@" + column (numbered from
    /// 0 when there are several). A condition starts with "WHERE " when includeWhere is true;
    /// CombineConditions and the query methods accept pieces with or without it, drop empty ones
    /// and put "WHERE " in front once.
    /// </summary>
    public class QueryBuilder
    {
        /// <summary>
        /// Ends in a space; StripWhere matches it case-insensitively and trims what follows.
        /// </summary>
        private const string Where = "WHERE ";
        private readonly DatabaseType databaseType;

        public QueryBuilder(DatabaseType databaseType)
        {
            this.databaseType = databaseType;
        }

        #region Queries

        public string CreateSelectQuery(string[] columnNames, string tableName, string condition = null, string orderBy = null, bool useWhere = true, bool endQuery = false)
        {
            // Null or empty columns give "*": CreateSelectQuery(null, "Jobs", "WHERE Id=@Id",
            // "ORDER BY Id DESC") gives "SELECT * FROM Jobs WHERE Id=@Id ORDER BY Id DESC".
            var columns = columnNames == null || columnNames.Length == 0 ? "*" : string.Join(", ", columnNames);
            return Join("SELECT " + columns + " FROM " + tableName, CombineConditions(new List<string> { condition }), orderBy);
        }

        public string CreateInsertQueryWithParameters(string tableName, params string[] columnNames)
        {
            // ("Jobs", "Id", "Name") gives "INSERT INTO Jobs (Id, Name) VALUES (@Id, @Name)".
            return "INSERT INTO " + tableName + " (" + string.Join(", ", columnNames) + ") VALUES (" +
                   string.Join(", ", columnNames.Select(column => "@" + column)) + ")";
        }

        /// <summary>
        /// One row of values for each of numberOfRows, with parameters "@" + column + row.
        /// </summary>
        public string CreateInsertQueryWithParameters(string tableName, string[] columnNames, int numberOfRows, bool endQuery = true)
        {
            // Columns A and B with 2 rows give "VALUES (@A0, @B0), (@A1, @B1)".
            var rows = Enumerable.Range(0, numberOfRows)
                .Select(row => "(" + string.Join(", ", columnNames.Select(column => "@" + column + row)) + ")");
            return "INSERT INTO " + tableName + " (" + string.Join(", ", columnNames) + ") VALUES " + string.Join(", ", rows);
        }

        public string CreateInsertSelectQuery(string tableName, string[] columnNames, string selectQuery)
        {
            return "INSERT INTO " + tableName + " (" + string.Join(", ", columnNames) + ") " + selectQuery;
        }

        public string CreateUpdateQueryWithParameters(string tableName, string[] columnNames, string condition)
        {
            return CreateUpdateQueryWithParameters(tableName, columnNames.Select(column => new KeyValuePair<string, string>(column, null)).ToArray(), condition);
        }

        /// <summary>
        /// Each column is set to the parameter given with it, or to "@" + column when none is.
        /// </summary>
        public string CreateUpdateQueryWithParameters(string tableName, KeyValuePair<string, string>[] columnParameters, string condition)
        {
            // A given parameter is used as written: ("Name", null) gives Name=@Name, ("Count",
            // "Count+1") gives Count=Count+1.
            var assignments = columnParameters.Select(pair => pair.Key + "=" + (pair.Value ?? "@" + pair.Key));
            return Join("UPDATE " + tableName + " SET " + string.Join(", ", assignments), CombineConditions(new List<string> { condition }));
        }

        public string CreateUpdateQuery(string tableName, string[] columnNames, object[] values, string condition)
        {
            // Values are paired with columns by index, so values must be at least as long as
            // columnNames.
            var assignments = columnNames.Select((column, i) => column + "=" + ToLiteral(values[i]));
            return Join("UPDATE " + tableName + " SET " + string.Join(", ", assignments), CombineConditions(new List<string> { condition }));
        }

        public string CreateDeleteQuery(string tableName, string condition)
        {
            // A null condition gives a bare DELETE, which DeleteAllRows relies on.
            return Join("DELETE FROM " + tableName, CombineConditions(new List<string> { condition }));
        }

        public string CreateDropTableQuery(string tableName)
        {
            return "DROP TABLE " + tableName;
        }

        public string CreateSelectIdentityQuery()
        {
            // MySQL uses LAST_INSERT_ID(); every other type uses @@IDENTITY.
            return databaseType == DatabaseType.MySql ? "SELECT LAST_INSERT_ID()" : "SELECT @@IDENTITY";
        }

        public string CreateLeftJoinQuery(string leftTableName, string rightTableName, string onCondition)
        {
            return leftTableName + " LEFT JOIN " + rightTableName + " ON " + onCondition;
        }

        #endregion

        #region Conditions

        public string CreateEqualsCondition(string columnName, object value, bool includeWhere = true)
        {
            // The value becomes a literal: ("Name", "O'Neil") gives "WHERE Name='O''Neil'".
            return Condition(columnName + "=" + ToLiteral(value), includeWhere);
        }

        public string CreateEqualsConditionWithParameter(string columnName, string parameterName = null, bool caseSensitive = false, bool useAndWhereClause = true)
        {
            // Only the parameter loses the table prefix: "j.Id" gives "j.Id=@Id".
            return Condition(columnName + "=" + (parameterName ?? "@" + BareName(columnName)), useAndWhereClause);
        }

        public string CreateIsSmallerConditionWithParameter(string columnName, string parameterName = null, bool includeWhere = true)
        {
            return Condition(columnName + "<" + (parameterName ?? "@" + BareName(columnName)), includeWhere);
        }

        public string CreateConditionWithIn(string columnName, object[] values, bool isNot = false, bool includeWhere = true)
        {
            // {1, 2} gives "Id IN (1, 2)"; an empty array joins to "" and takes the 1=0 branch
            // below.
            return CreateConditionWithIn(columnName, string.Join(", ", values.Select(ToLiteral)), isNot, includeWhere);
        }

        public string CreateConditionWithIn(string columnName, string subQuery, bool isNot = false, bool includeWhere = true)
        {
            // IN () is not valid SQL: an empty list matches nothing, and NOT IN of it everything.
            if (string.IsNullOrWhiteSpace(subQuery))
            {
                return Condition(isNot ? "1=1" : "1=0", includeWhere);
            }

            return Condition(columnName + (isNot ? " NOT IN (" : " IN (") + subQuery + ")", includeWhere);
        }

        /// <summary>
        /// A parameter for each name; a null name becomes "@" + column + its index.
        /// </summary>
        public string CreateConditionWithInWithParameters(string columnName, string[] parameterNames, bool isNot = false, bool includeWhere = true)
        {
            // ("j.Id", 3) gives "j.Id IN (@Id0, @Id1, @Id2)"; 0 names give "1=0".
            var names = parameterNames.Select((name, i) => name ?? "@" + BareName(columnName) + i);
            return CreateConditionWithIn(columnName, string.Join(", ", names), isNot, includeWhere);
        }

        public string CreateConditionWithInWithParameters(string columnName, int count, bool isNot = false, bool includeWhere = true)
        {
            // All entries of the new array are null, so every name is generated.
            return CreateConditionWithInWithParameters(columnName, new string[count], isNot, includeWhere);
        }

        /// <summary>
        /// Joins the non-empty conditions with AND behind one "WHERE ".
        /// </summary>
        public string CombineConditions(List<string> conditions, bool includeWhere = true)
        {
            // A null list counts as empty.
            var parts = (conditions ?? new List<string>()).Where(condition => !string.IsNullOrWhiteSpace(condition))
                .Select(StripWhere).ToList();
            if (parts.Count == 0)
            {
                return string.Empty;
            }

            // Several parts are parenthesized so an OR inside one keeps its meaning: "WHERE A=1",
            // "" and "B=2 OR C=3" give "WHERE (A=1) AND (B=2 OR C=3)".
            return Where + (parts.Count == 1 ? parts[0] : string.Join(" AND ", parts.Select(part => "(" + part + ")")));
        }

        public string OrderBy(List<KeyValuePair<string, bool>> columns)
        {
            // True means ascending: [("Id", false)] gives "ORDER BY Id DESC".
            return "ORDER BY " + string.Join(", ", columns.Select(column => column.Key + (column.Value ? " ASC" : " DESC")));
        }

        #endregion

        #region Table definitions

        public string CreateColumn(DataColumn column)
        {
            // Auto-increment columns are made NOT NULL even when AllowDBNull is set; DataColumn's
            // default MaxLength of -1 leads to LONGTEXT.
            var definition = CreateColumn(ToDbType(column.DataType), column.ColumnName, column.AllowDBNull && !column.AutoIncrement, column.MaxLength);
            return column.AutoIncrement ? definition + " AUTO_INCREMENT" : definition;
        }

        /// <summary>
        /// A string of no given length is LONGTEXT, else VARCHAR of that length.
        /// </summary>
        public string CreateColumn(DbType dbType, string columnName, bool isNullable, int maxLength = -1)
        {
            string type;
            switch (dbType)
            {
                case DbType.Int32:
                    type = "INT";
                    break;
                case DbType.Int64:
                    type = "BIGINT";
                    break;
                case DbType.Boolean:
                    // Stored as 0 or 1, the form ToLiteral writes for bool.
                    type = "TINYINT(1)";
                    break;
                case DbType.DateTime:
                    type = "DATETIME";
                    break;
                case DbType.Double:
                    type = "DOUBLE";
                    break;
                case DbType.Binary:
                    type = "LONGBLOB";
                    break;
                default:
                    // Every type ToDbType maps to String lands here, e.g. decimal; MaxLength 255
                    // gives VARCHAR(255).
                    type = maxLength > 0 ? "VARCHAR(" + maxLength + ")" : "LONGTEXT";
                    break;
            }

            // E.g. "Name VARCHAR(64) NOT NULL".
            return columnName + " " + type + (isNullable ? " NULL" : " NOT NULL");
        }

        public string AlterTableColumnQuery(string tableName, string column, AlterTableType alterTableType = AlterTableType.Add)
        {
            switch (alterTableType)
            {
                case AlterTableType.Add:
                    return "ALTER TABLE " + tableName + " ADD " + column;
                case AlterTableType.Alter:
                    // The column is a full definition; MySQL uses MODIFY, the others ALTER COLUMN.
                    return "ALTER TABLE " + tableName + (databaseType == DatabaseType.MySql ? " MODIFY " : " ALTER COLUMN ") + column;
                case AlterTableType.Modify:
                    return "ALTER TABLE " + tableName + " MODIFY " + column;
                case AlterTableType.Change:
                    // CHANGE needs the old name before the new definition; the definition's first
                    // word is used, so "Note LONGTEXT NULL" gives "CHANGE Note Note LONGTEXT NULL"
                    // and the name stays.
                    return "ALTER TABLE " + tableName + " CHANGE " + column.Split(' ')[0] + " " + column;
                default:
                    // Drop and any other value end here.
                    return "ALTER TABLE " + tableName + " DROP COLUMN " + column;
            }
        }

        public string CreateUniqueConstraintQuery(string constraintName, params string[] columnNames)
        {
            // Suits the constraints array of DataTableAdapter.CreateTable.
            return "CONSTRAINT " + constraintName + " UNIQUE (" + string.Join(", ", columnNames) + ")";
        }

        public static DbType ToDbType(Type type)
        {
            // Exact type matches only; anything else maps to String.
            if (type == typeof(int)) return DbType.Int32;
            if (type == typeof(long)) return DbType.Int64;
            if (type == typeof(bool)) return DbType.Boolean;
            if (type == typeof(DateTime)) return DbType.DateTime;
            if (type == typeof(double)) return DbType.Double;
            if (type == typeof(byte[])) return DbType.Binary;
            return DbType.String;
        }

        #endregion

        private static string Condition(string condition, bool includeWhere)
        {
            return includeWhere ? Where + condition : condition;
        }

        private static string StripWhere(string condition)
        {
            condition = condition.Trim();
            // "  where A=1 " gives "A=1".
            return condition.StartsWith(Where, StringComparison.OrdinalIgnoreCase) ? condition.Substring(Where.Length).Trim() : condition;
        }

        private static string BareName(string columnName)
        {
            // Without a dot, LastIndexOf gives -1, so the whole name is kept.
            return columnName.Substring(columnName.LastIndexOf('.') + 1);
        }

        private static string Join(params string[] parts)
        {
            return string.Join(" ", parts.Where(part => !string.IsNullOrWhiteSpace(part)).Select(part => part.Trim()));
        }

        private static string ToLiteral(object value)
        {
            switch (value)
            {
                case null:
                case DBNull _:
                    // Null and DBNull both give SQL NULL.
                    return "NULL";
                case bool b:
                    return b ? "1" : "0";
                case DateTime dateTime:
                    // Invariant culture, seconds precision; fractions of a second are dropped.
                    return "'" + dateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
                case string text:
                    // Backslashes are doubled before quotes, so the quotes added by the second
                    // Replace are not doubled again.
                    return "'" + text.Replace("\\", "\\\\").Replace("'", "''") + "'";
                case Enum enumValue:
                    // Quoted by name, e.g. 'Android'.
                    return "'" + enumValue + "'";
                case IFormattable number:
                    // DateTime and enums are IFormattable too, so their cases must come before
                    // this one; invariant culture keeps 1.5 as "1.5" where the current culture
                    // uses a comma.
                    return number.ToString(null, CultureInfo.InvariantCulture);
                default:
                    // Other objects are quoted and escaped like strings, via ToString.
                    return "'" + value.ToString().Replace("\\", "\\\\").Replace("'", "''") + "'";
            }
        }
    }
}
