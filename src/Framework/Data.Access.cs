/*
 * Turns table names and where-clause lists into parameterised SQL and runs it through an ADO.NET
 * provider. DatabaseFactory reads the SolreraDataAccess section on each call and builds a DbAccess
 * wrapped in a SqlDatabase. SqlDatabase writes SELECTs with bracket-quoted names and @pN
 * placeholders, and DbAccess runs each one on a fresh connection, reading all rows into memory.
 * DbAccess turns a DbException into an error string, which SqlDatabase's table reads raise as
 * DataException. QueryString writes the chart queries over @p0 (the unit) and @p1 (the date) and
 * the export query.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace SoldeVex.PriveBex.Data.Access
{
	/// <summary>
	/// A named value handed to a query; names are "@p0", "@p1", ... as the builders below write them.
	/// </summary>
	public class DbParameter
	{
		/// <summary>
		/// Must match a placeholder in the SQL text; CreateCommand passes it unchanged as the
		/// ADO.NET parameter name.
		/// </summary>
		public string Name { get; set; }
		public object Value { get; set; }
	}

	public enum DatabaseType
	{
		SQLServer
	}

	/// <summary>
	/// The business files name one operator several ways; the names of one operator share one value.
	/// </summary>
	public enum WhereClauseOperator
	{
		/// <summary>
		/// Aliases share a value, so the switch in ConstructSQLQueryWhereClause needs only one case
		/// per value; e.g. OperatorGreaterEqual is 2 and lands in the GreatThanOrEqual case.
		/// </summary>
		Equal = 0, Equals = 0, OpEqual = 0, OperatorEqual = 0,
		LessThanOrEqual = 1, LessThanEqual = 1, LessThanAndEqual = 1, LessThanOrEqualsTo = 1, OpLowerEqualThan = 1, OperatorSmallerEqual = 1,
		GreatThanOrEqual = 2, GreaterThanOrEqual = 2, GreaterThanEqual = 2, GreaterThanAndEqual = 2, OpGreaterEqualThan = 2, OperatorGreaterEqual = 2,
		/// <summary>
		/// Like sends the value unchanged, so the caller supplies any % or _ wildcards; Contains
		/// and StartsWith add % themselves.
		/// </summary>
		Like = 3,
		Contains = 4,
		StartsWith = 5
	}

	public class WhereClause
	{
		public string FieldName { get; set; }
		public WhereClauseOperator Operator { get; set; }
		/// <summary>
		/// A null value becomes SQL NULL, and under SQL's NULL rules a comparison with it matches
		/// no row.
		/// </summary>
		public object TargetValue { get; set; }
	}

	public class TableStructure
	{
		public string FieldName { get; set; }
	}

	public interface IDatabase
	{
		IEnumerable<Dictionary<string, object>> GetData(string tableName, List<WhereClause> where);
		int GetDataCountExistRecord(string tableName, List<WhereClause> where);
		string ConstructSQLQueryWhereClause(List<WhereClause> where, ref DbParameter[] parameters);
		IEnumerable<TableStructure> GetTableStructure(string tableName);
		IEnumerable<Dictionary<string, object>> GetDataDictionaryByQuery(string sql, out string error, DbParameter[] parameters = null);
		DataSet GetDataSetByQuery(bool useTransaction, string sql, ref string error, DbParameter[] parameters = null);
	}

	public static class DatabaseFactory
	{
		public static IDatabase Create()
		{
			// Creates a new SqlDatabase and DbAccess on each call; nothing is cached, so the
			// configuration is read again every time.
			return new SqlDatabase(CreateAccess());
		}

		internal static DbAccess CreateAccess()
		{
			// If the section is absent or of another type, the as-cast yields null and the next
			// line throws NullReferenceException.
			DataConfigSection config = ConfigurationManager.GetSection("SolreraDataAccess") as DataConfigSection;
			return new DbAccess(config.DatabaseType, config.Server, config.Database, config.User, config.Password);
		}
	}

	/// <summary>
	/// The "SolreraDataAccess" section of the host's configuration.
	/// </summary>
	public class DataConfigSection : ConfigurationSection
	{
		[ConfigurationProperty("DatabaseType", DefaultValue = DatabaseType.SQLServer)]
		public DatabaseType DatabaseType { get { return (DatabaseType)this["DatabaseType"]; } set { this["DatabaseType"] = value; } }

		[ConfigurationProperty("Server")]
		public string Server { get { return (string)this["Server"]; } set { this["Server"] = value; } }

		[ConfigurationProperty("Database")]
		public string Database { get { return (string)this["Database"]; } set { this["Database"] = value; } }

		[ConfigurationProperty("User")]
		public string User { get { return (string)this["User"]; } set { this["User"] = value; } }

		[ConfigurationProperty("Password")]
		public string Password { get { return (string)this["Password"]; } set { this["Password"] = value; } }
	}

	/// <summary>
	/// Runs SQL through the ADO.NET provider that the host registered for the database type.
	/// </summary>
	public class DbAccess
	{
		private readonly DbProviderFactory factory;
		private readonly string connectionString;

		public DbAccess(DatabaseType databaseType, string server, string database, string user, string password)
		{
			// The provider is always looked up under the invariant name System.Data.SqlClient. The
			// host must register a factory under that name before the first DatabaseFactory call,
			// as Program.Main does, or GetFactory throws ArgumentException.
			factory = DbProviderFactories.GetFactory("System.Data.SqlClient");
			DbConnectionStringBuilder builder = factory.CreateConnectionStringBuilder() ?? new DbConnectionStringBuilder();
			builder["Server"] = server;
			builder["Database"] = database;
			// Without a user, no credentials are added and password goes unused.
			if (!string.IsNullOrEmpty(user))
			{
				builder["User ID"] = user;
				builder["Password"] = password;
			}
			connectionString = builder.ConnectionString;
		}

		/// <summary>
		/// Reads all rows into a list of dictionaries keyed by column name, opening and closing its
		/// own connection. Only DbException is caught. Its message goes into error, and the rows
		/// read before the failure are still returned, so callers must check error rather than the
		/// row count.
		/// </summary>
		public List<Dictionary<string, object>> ExecuteToDictionary(DbParameter[] inParams, ref DbParameter[] outParams, string sql, ref string error)
		{
			List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
			try
			{
				using (DbConnection connection = Open())
				using (DbCommand command = CreateCommand(connection, sql, inParams))
				using (DbDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						Dictionary<string, object> row = new Dictionary<string, object>();
						for (int i = 0; i < reader.FieldCount; i++)
							row[reader.GetName(i)] = reader.GetValue(i);
						rows.Add(row);
					}
				}
			}
			catch (DbException e)
			{
				error = e.Message;
			}
			return rows;
		}

		/// <summary>
		/// Works like ExecuteToDictionary, but fills a one-table DataSet whose columns are all
		/// typed string.
		/// </summary>
		public DataSet ExecuteToDataSet(DbParameter[] inParams, string sql, ref string error)
		{
			DataSet dataSet = new DataSet();
			DataTable table = new DataTable();
			dataSet.Tables.Add(table);
			try
			{
				using (DbConnection connection = Open())
				using (DbCommand command = CreateCommand(connection, sql, inParams))
				using (DbDataReader reader = command.ExecuteReader())
				{
					for (int i = 0; i < reader.FieldCount; i++)
						table.Columns.Add(reader.GetName(i), typeof(string));
					while (reader.Read())
					{
						DataRow row = table.NewRow();
						for (int i = 0; i < reader.FieldCount; i++)
							row[i] = reader.IsDBNull(i) ? (object)DBNull.Value : Convert.ToString(reader.GetValue(i));
						table.Rows.Add(row);
					}
				}
			}
			catch (DbException e)
			{
				// The DataSet is still returned, with whatever columns and rows were added before
				// the failure.
				error = e.Message;
			}
			return dataSet;
		}

		/// <summary>
		/// Nothing is caught here, so a provider error reaches the caller as an exception.
		/// </summary>
		public List<string> ReadColumnNames(string sql)
		{
			using (DbConnection connection = Open())
			using (DbCommand command = CreateCommand(connection, sql, null))
			using (DbDataReader reader = command.ExecuteReader())
				return Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToList();
		}

		private DbConnection Open()
		{
			DbConnection connection = factory.CreateConnection();
			connection.ConnectionString = connectionString;
			connection.Open();
			return connection;
		}

		private static DbCommand CreateCommand(DbConnection connection, string sql, DbParameter[] parameters)
		{
			DbCommand command = connection.CreateCommand();
			command.CommandText = sql;
			foreach (DbParameter parameter in parameters ?? new DbParameter[0])
			{
				// Fully qualified because this namespace's own DbParameter type hides the ADO.NET
				// one.
				System.Data.Common.DbParameter value = command.CreateParameter();
				value.ParameterName = parameter.Name;
				// ADO.NET needs DBNull.Value, not null, to send SQL NULL.
				value.Value = parameter.Value ?? DBNull.Value;
				command.Parameters.Add(value);
			}
			return command;
		}
	}

	/// <summary>
	/// The IDatabase that DatabaseFactory hands out: table reads with parameterised WHERE clauses.
	/// </summary>
	public class SqlDatabase : IDatabase
	{
		private readonly DbAccess access;

		public SqlDatabase(DbAccess access)
		{
			this.access = access;
		}

		public IEnumerable<Dictionary<string, object>> GetData(string tableName, List<WhereClause> where)
		{
			DbParameter[] parameters = new DbParameter[0];
			// Table and field names are bracket-quoted, and values travel only as parameters; e.g.
			// table PHROM0002 with one Equal clause on ObjectID gives SELECT * FROM [PHROM0002]
			// WHERE [ObjectID] = @p0.
			string sql = "SELECT * FROM " + QuoteName(tableName) + ConstructSQLQueryWhereClause(where, ref parameters);
			return Execute(sql, parameters);
		}

		public int GetDataCountExistRecord(string tableName, List<WhereClause> where)
		{
			DbParameter[] parameters = new DbParameter[0];
			string sql = "SELECT COUNT(*) AS Total FROM " + QuoteName(tableName) + ConstructSQLQueryWhereClause(where, ref parameters);
			// COUNT(*) always returns one row, so First does not throw on an empty table.
			return Convert.ToInt32(Execute(sql, parameters).First()["Total"]);
		}

		/// <summary>
		/// Returns " WHERE [Field] op @pN AND ..." (or "" without clauses) and appends the values to parameters.
		/// </summary>
		public string ConstructSQLQueryWhereClause(List<WhereClause> where, ref DbParameter[] parameters)
		{
			// Existing parameters are kept, and numbering continues from their count: with @p0
			// already present, the first clause here becomes @p1.
			List<DbParameter> values = (parameters ?? new DbParameter[0]).ToList();
			List<string> conditions = new List<string>();
			foreach (WhereClause clause in where ?? new List<WhereClause>())
			{
				string name = "@p" + values.Count;
				object value = clause.TargetValue;
				string op;
				switch (clause.Operator)
				{
					case WhereClauseOperator.LessThanOrEqual: op = "<="; break;
					case WhereClauseOperator.GreatThanOrEqual: op = ">="; break;
					case WhereClauseOperator.Like: op = "LIKE"; break;
					// A value "ab" becomes "%ab%"; a null value concatenates as empty, giving
					// "%%".
					case WhereClauseOperator.Contains: op = "LIKE"; value = "%" + value + "%"; break;
					case WhereClauseOperator.StartsWith: op = "LIKE"; value = value + "%"; break;
					// Equal, and any value outside the named ones, fall through to =.
					default: op = "="; break;
				}
				values.Add(new DbParameter { Name = name, Value = value });
				conditions.Add(QuoteName(clause.FieldName) + " " + op + " " + name);
			}
			parameters = values.ToArray();
			// Clauses are only ever joined with AND, and a null list is treated like an empty one.
			return conditions.Count == 0 ? "" : " WHERE " + string.Join(" AND ", conditions);
		}

		public IEnumerable<TableStructure> GetTableStructure(string tableName)
		{
			// WHERE 1 = 0 returns no rows, but the reader still reports the columns, so the names
			// come back without reading any data.
			return access.ReadColumnNames("SELECT * FROM " + QuoteName(tableName) + " WHERE 1 = 0")
				.Select(name => new TableStructure { FieldName = name }).ToList();
		}

		public IEnumerable<Dictionary<string, object>> GetDataDictionaryByQuery(string sql, out string error, DbParameter[] parameters = null)
		{
			// Unlike GetData, a database error comes back in error rather than as an exception,
			// together with the rows read up to that point.
			error = "";
			DbParameter[] outParameters = new DbParameter[0];
			return access.ExecuteToDictionary(parameters, ref outParameters, sql, ref error);
		}

		public DataSet GetDataSetByQuery(bool useTransaction, string sql, ref string error, DbParameter[] parameters = null)
		{
			return access.ExecuteToDataSet(parameters, sql, ref error);
		}

		private List<Dictionary<string, object>> Execute(string sql, DbParameter[] parameters)
		{
			string error = "";
			DbParameter[] outParameters = new DbParameter[0];
			List<Dictionary<string, object>> rows = access.ExecuteToDictionary(parameters, ref outParameters, sql, ref error);
			// Turns the error string into a DataException, which is what GetObjectChild catches
			// for reads made through GetData.
			if (error != "")
				throw new DataException(error);
			return rows;
		}

		internal static string QuoteName(string name)
		{
			// Doubling ] keeps the name inside one bracket pair, e.g. a]b becomes [a]]b]; a null
			// name throws NullReferenceException.
			return "[" + name.Replace("]", "]]") + "]";
		}
	}
}

namespace SoldeVex.PriveBex.Data.Access
{
	/// <summary>
	/// The SQL of the chart and export queries; each hands its values back in parameters.
	/// </summary>
	public interface IQueryString
	{
		string QueryRootDescripton(string objectID, string startDate, string endDate, ref DbParameter[] parameters);
		string QueryGetPositionInUnit(string objectID, string startDate, string endDate, ref DbParameter[] parameters);
		string QueryGetUnitChild(string objectID, string startDate, string endDate, ref DbParameter[] parameters);
		string QuerySelectDataExportORMMasterData(string tableName, string periodSt, string periodEnd, string objStart, string objEnd, string createBy, string createSt, string createEnd, string changeBy, string changeSt, string changeEnd, string filter, ref DbParameter[] parameters);
	}

	public static class QueryFactory
	{
		public static IQueryString Get()
		{
			return new QueryString();
		}
	}

	public class QueryString : IQueryString
	{
		// The chart queries read every record as valid on the chart's start date (@p1).
		private const string ValidOn = " AND {0}.StartDate <= @p1 AND {0}.EndDate >= @p1";

		/// <summary>A unit's details with the columns a chart template can name.</summary>
		private static readonly string UnitColumns = "o.ObjectID, o.ObjectDescription, o.Abbreviation, u.OrganizationLevel, u.CostCenter, u.City";
		/// <summary>
		/// Callers append the validity and class filters on o themselves, after any further joins.
		/// </summary>
		private static readonly string Units = " FROM PHROM0001 o LEFT JOIN PHROM0004 u ON u.ObjectID = o.ObjectID" + string.Format(ValidOn, "u");

		/// <summary>The holder (EmployeeID, FullName) of each position, by PositionID.</summary>
		private static readonly string Holders = "(SELECT e.ObjectID AS PositionID, a.EmployeeID, a.FullName FROM PHROM0002 e"
			+ " JOIN PHRPA0001 a ON a.EmployeeID = e.RelationshipObject" + string.Format(ValidOn, "a")
			+ " WHERE e.ObjectClass = 'P' AND e.RelationshipClass = 'E' AND e.RelationshipDirectory = 'A'" + string.Format(ValidOn, "e") + ")";

		/// <summary>The positions below a unit (@p0): PositionHead '1' or '0', the holder, Parent, the supervisors.</summary>
		private static readonly string Positions = "SELECT p.ObjectID, p.ObjectDescription, p.Abbreviation,"
			+ " CASE WHEN p.PositionHead = '1' THEN '1' ELSE '0' END AS PositionHead, p.ObjectID AS Position, r.ObjectID AS Parent,"
			+ " d.CostCenter, d.Job, d.WorkLocation, d.AdditionalSupervisor1, d.AdditionalSupervisor2, d.AdditionalSupervisor3,"
			+ " COALESCE(h.EmployeeID, '') AS EmployeeID, COALESCE(h.FullName, '') AS FullName"
			+ " FROM PHROM0002 r JOIN PHROM0001 p ON p.ObjectID = r.RelationshipObject AND p.ObjectClass = 'P'" + string.Format(ValidOn, "p")
			+ " LEFT JOIN PHROM0006 d ON d.ObjectID = p.ObjectID" + string.Format(ValidOn, "d")
			+ " LEFT JOIN " + Holders + " h ON h.PositionID = p.ObjectID"
			+ " WHERE r.ObjectID = @p0 AND r.ObjectClass = 'O' AND r.RelationshipClass = 'P' AND r.RelationshipDirectory = 'A'" + string.Format(ValidOn, "r");

		/// <summary>The unit and the holder of its head position.</summary>
		public string QueryRootDescripton(string objectID, string startDate, string endDate, ref DbParameter[] parameters)
		{
			// The LEFT JOIN ON 1 = 1 pairs the unit row with every head position that has a
			// holder. With none, there is one row with '' for EmployeeID and FullName; two such
			// heads give two unit rows. @p0 and @p1 serve both the outer query and the Positions
			// subquery.
			parameters = ChartParameters(objectID, startDate);
			return "SELECT " + UnitColumns + ", COALESCE(h.EmployeeID, '') AS EmployeeID, COALESCE(h.FullName, '') AS FullName" + Units
				+ " LEFT JOIN (SELECT EmployeeID, FullName FROM (" + Positions + ") pos WHERE PositionHead = '1' AND EmployeeID <> '') h ON 1 = 1"
				+ " WHERE o.ObjectID = @p0 AND o.ObjectClass = 'O'" + string.Format(ValidOn, "o");
		}

		public string QueryGetPositionInUnit(string objectID, string startDate, string endDate, ref DbParameter[] parameters)
		{
			parameters = ChartParameters(objectID, startDate);
			// Returns one row per position below @p0 that is valid on @p1, with Parent set to the
			// unit. A position with two holders valid on the date appears twice. PositionHead
			// becomes '0' for NULL or any value other than '1'.
			return Positions;
		}

		/// <summary>The units directly below a unit.</summary>
		public string QueryGetUnitChild(string objectID, string startDate, string endDate, ref DbParameter[] parameters)
		{
			parameters = ChartParameters(objectID, startDate);
			// Child units are the RelationshipObject of @p0's direction-A, class-O relationship
			// rows valid on @p1; the child unit itself must also be valid on @p1.
			return "SELECT " + UnitColumns + Units + " JOIN PHROM0002 r ON r.RelationshipObject = o.ObjectID AND r.ObjectID = @p0 AND r.ObjectClass = 'O'"
				+ " AND r.RelationshipClass = 'O' AND r.RelationshipDirectory = 'A'" + string.Format(ValidOn, "r")
				+ " WHERE o.ObjectClass = 'O'" + string.Format(ValidOn, "o");
		}

		private static DbParameter[] ChartParameters(string objectID, string startDate)
		{
			// The order is positional: the SQL above uses @p0 for the unit and @p1 for the start
			// date.
			return new[] { new DbParameter { Name = "@p0", Value = objectID }, new DbParameter { Name = "@p1", Value = startDate } };
		}

		/// <summary>
		/// The rows of a table (one the database has) valid in the period, in the ObjectID range, created
		/// and changed by and between the given values, limited to the comma list of ObjectIDs in filter
		/// (empty: none). An empty argument adds no filter.
		/// </summary>
		public string QuerySelectDataExportORMMasterData(string tableName, string periodSt, string periodEnd, string objStart, string objEnd, string createBy, string createSt, string createEnd, string changeBy, string changeSt, string changeEnd, string filter, ref DbParameter[] parameters)
		{
			string error;
			parameters = new DbParameter[0];
			IDatabase db = DatabaseFactory.Create();
			DbParameter[] nameParameter = { new DbParameter { Name = "@p0", Value = tableName } };
			// The name is compared only as a parameter, and only the name that the catalogue
			// returns goes into the SQL text.
			Dictionary<string, object> table = db.GetDataDictionaryByQuery("SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = @p0", out error, nameParameter).FirstOrDefault();
			if (table == null)
				throw new ArgumentException("Unknown table " + tableName + ". " + error, "tableName");

			List<WhereClause> where = new List<WhereClause>();
			// These two clauses keep records whose validity overlaps the period: ending on or
			// after its start and starting on or before its end.
			AddFilter(where, "EndDate", WhereClauseOperator.GreaterThanOrEqual, periodSt);
			AddFilter(where, "StartDate", WhereClauseOperator.LessThanOrEqual, periodEnd);
			AddFilter(where, "ObjectID", WhereClauseOperator.GreaterThanOrEqual, objStart);
			AddFilter(where, "ObjectID", WhereClauseOperator.LessThanOrEqual, objEnd);
			AddFilter(where, "CreateBy", WhereClauseOperator.Equal, createBy);
			AddFilter(where, "CreateDate", WhereClauseOperator.GreaterThanOrEqual, createSt);
			AddFilter(where, "CreateDate", WhereClauseOperator.LessThanOrEqual, createEnd);
			AddFilter(where, "ChangeBy", WhereClauseOperator.Equal, changeBy);
			AddFilter(where, "ChangeDate", WhereClauseOperator.GreaterThanOrEqual, changeSt);
			AddFilter(where, "ChangeDate", WhereClauseOperator.LessThanOrEqual, changeEnd);
			string sql = "SELECT * FROM " + SqlDatabase.QuoteName(table["TABLE_NAME"].ToString())
				+ db.ConstructSQLQueryWhereClause(where, ref parameters);

			List<DbParameter> values = parameters.ToList();
			List<string> names = new List<string>();
			// Filter IDs are numbered after the clause parameters. Example: objStart "A" and
			// filter "10,,20" give @p0 = A, @p1 = 10 and @p2 = 20, with the empty entry dropped.
			// The SQL then ends WHERE [ObjectID] >= @p0 AND [ObjectID] IN (@p1, @p2). Entries are
			// not trimmed, so "10, 20" passes " 20".
			foreach (string id in (filter ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				names.Add("@p" + values.Count);
				values.Add(new DbParameter { Name = names.Last(), Value = id });
			}
			parameters = values.ToArray();
			// Without clauses the built SQL has no WHERE yet, hence WHERE instead of AND; 1 = 0
			// makes an empty filter return no rows.
			return sql + (where.Count == 0 ? " WHERE " : " AND ") + (names.Count == 0 ? "1 = 0" : "[ObjectID] IN (" + string.Join(", ", names) + ")");
		}

		private static void AddFilter(List<WhereClause> where, string field, WhereClauseOperator op, string value)
		{
			if (!string.IsNullOrEmpty(value))
				where.Add(new WhereClause { FieldName = field, Operator = op, TargetValue = value });
		}
	}
}
