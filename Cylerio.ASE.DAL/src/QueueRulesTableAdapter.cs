/*
 * Stores queue rules (action, conditions, parameters, order number) and reads them back sorted by
 * order number. Most methods run on a connection the caller supplies, and the constructor sets
 * KeepConnectionOpen; only the batch delete opens its own connection. Rows are mapped to QueueRule
 * objects, skipping any that fail to map. The upgrade method renames three legacy action names by
 * reading the rules and calling UpdateQuery on the same connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Cylerio.ASE.DataModel;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DAL.TableAdapters
{
	public class QueueRulesTableAdapter : DataTableAdapter<DataSetAseB.QueueRulesDataTable>
	{
		#region Fields

		private readonly string _idColumnName;
		private readonly string _actionColumnName;
		private readonly string _conditionColumnName;
		private readonly string _parametersColumnName;
		private readonly string _orderNumberColumnName;

		#endregion Fields

		#region Constructor

		public QueueRulesTableAdapter(DatabaseType databaseType): base(databaseType)
		{
			DataSetAseB.QueueRulesDataTable table = new DataSetAseB.QueueRulesDataTable();
			_idColumnName = table.IdColumn.ColumnName;
			_actionColumnName = table.QueueActionColumn.ColumnName;
			_conditionColumnName = table.QueueConditionsColumn.ColumnName;
			_parametersColumnName = table.QueueParametersColumn.ColumnName;
			_orderNumberColumnName = table.OrderNumberColumn.ColumnName;

			KeepConnectionOpen = true;
		}

		#endregion Constructor

		#region Public methods

		/// <summary>
		/// Inserts one rule with its four value columns and no id, on the caller's connection, and
		/// returns what ExecuteNonQuery reports for the statement.
		/// </summary>
		public int InsertAndReturnIdQuery(QueueRule queueRule, DbConnection dbConnection)
		{
			DbCommand command = dbConnection.CreateCommand();
			command.CommandText = queryBuilder.CreateInsertQueryWithParameters(tableName, new[] { _actionColumnName, _conditionColumnName, _parametersColumnName, _orderNumberColumnName });
			CreateParameter(command, queueRule.Action, "@" + _actionColumnName);
			CreateParameter(command, queueRule.Conditions, "@" + _conditionColumnName);
			CreateParameter(command, queueRule.Parameters, "@" + _parametersColumnName);
			CreateParameter(command, queueRule.OrderNumber, "@" + _orderNumberColumnName);
			return command.ExecuteNonQuery();
		}

		/// <summary>
		/// Sets the four value columns for the rule that matches queueRule.Id; the id is bound
		/// last, under the id column's parameter name.
		/// </summary>
		public int UpdateQuery(QueueRule queueRule, DbConnection dbConnection)
		{
			DbCommand command = dbConnection.CreateCommand();
			string condition = queryBuilder.CreateEqualsConditionWithParameter(_idColumnName, null);
			command.CommandText = queryBuilder.CreateUpdateQueryWithParameters(tableName, new[] { _actionColumnName, _conditionColumnName, _parametersColumnName, _orderNumberColumnName }, condition);
			CreateParameter(command, queueRule.Action, "@" + _actionColumnName);
			CreateParameter(command, queueRule.Conditions, "@" + _conditionColumnName);
			CreateParameter(command, queueRule.Parameters, "@" + _parametersColumnName);
			CreateParameter(command, queueRule.OrderNumber, "@" + _orderNumberColumnName);
			CreateParameter(command, queueRule.Id, "@" + _idColumnName);
			return command.ExecuteNonQuery();
		}

		/// <summary>
		/// Reads all rules in ascending order-number order on the caller's connection; an empty
		/// table yields an empty list.
		/// </summary>
		public List<QueueRule> GetQueueRuleList(DbConnection dbConnection)
		{
			DataSetAseB.QueueRulesDataTable table = new DataSetAseB.QueueRulesDataTable();

			DbCommand command = dbConnection.CreateCommand();
			string query = $"SELECT * FROM {tableName} ORDER BY {_orderNumberColumnName};";
			command.CommandText = query;
			using (DbDataAdapter dataAdapter = CreateDataAdapter())
			{
				dataAdapter.SelectCommand = command;
				dataAdapter.Fill(table);
			}
			return CreateQueueRuleList(table);
		}

		/// <summary>
		/// Throws ArgumentNullException for both a null and an empty list, so callers must check
		/// before calling. Otherwise it deletes, on a new connection, every row whose id is in the
		/// list.
		/// </summary>
		public int DeleteQueueRulesById(List<int> idList)
		{
			if (idList == null || idList.Count == 0)
			{
				throw (new ArgumentNullException());
			}

			using (DbConnection dbConnection = CreateNewConnection(true))
			{
				DbCommand command = dbConnection.CreateCommand();
				// A string array holding idList.Count nulls sets the size of the IN list; the ids
				// themselves are bound by CreateParameterList.
				string condition = queryBuilder.CreateConditionWithInWithParameters(_idColumnName, new string[idList.Count], false, true);
				string query = queryBuilder.CreateDeleteQuery(tableName, condition);
				command.CommandText = query;
				CreateParameterList(idList, command, _idColumnName);
				return command.ExecuteNonQuery();
			}
		}
		/// <summary>
		/// Renames the legacy actions create, delete and updategis, compared in lower case, to
		/// their Smartphone_ forms and writes back only the rules it changed; other actions are
		/// left as they are. Exceptions are logged and not rethrown.
		/// </summary>
		public bool UpgradeTableTo3_18_0_0(DbConnection dbConnection)
		{
			try
			{
				List<QueueRule> queueRules = GetQueueRuleList(dbConnection);
				if (queueRules != null)
				{
					foreach (QueueRule queueRule in queueRules)
					{
						// success records whether the action matched one of the three legacy
						// names, so rules that did not match are not written back.
						bool success = true;
						if (queueRule.Action.ToLower() == "create")
						{
							queueRule.Action = "Smartphone_Create";
						}
						else if (queueRule.Action.ToLower() == "delete")
						{
							queueRule.Action = "Smartphone_Delete";
						}
						else if (queueRule.Action.ToLower() == "updategis")
						{
							queueRule.Action = "Smartphone_UpdateGis";
						}
						else
						{
							success = false;
						}

						if (success)
						{
							UpdateQuery(queueRule, dbConnection);
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.LogException(ex);
			}

			return false;
		}
		#endregion Public methods

		#region Private methods

		/// <summary>
		/// Copies the row into a QueueRule; an exception from reading a column, such as a DBNull in
		/// a typed column, is logged and null is returned.
		/// </summary>
		private static QueueRule CreateQueueRule(DataSetAseB.QueueRulesRow row)
		{
			try
			{
				QueueRule queueRule = new QueueRule
				{
					Id = row.Id,
					Action = row.QueueAction,
					Conditions = row.QueueConditions,
					OrderNumber = row.OrderNumber,
					Parameters = row.QueueParameters,
				};

				return queueRule;
			}
			catch (Exception ex)
			{
				Logger.LogException(ex);
			}

			return null;
		}

		/// <summary>
		/// Maps rows in table order and drops those that came back null, so one bad row does not
		/// stop the rest from loading.
		/// </summary>
		private List<QueueRule> CreateQueueRuleList(DataSetAseB.QueueRulesDataTable table)
		{
			List<QueueRule> returnList = new List<QueueRule>();
			if (table != null && table.Rows != null && table.Rows.Count > 0)
			{
				returnList.AddRange(table.Rows.Cast<DataSetAseB.QueueRulesRow>().Select(CreateQueueRule).Where(template => template != null));
			}
			return returnList;
		}

		#endregion Private methods
	}
}
