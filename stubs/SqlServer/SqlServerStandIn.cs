// STAND-IN for SQL Server, which can't be had here. Not the real SqlClient: a small ADO.NET
// provider that a host registers as "System.Data.SqlClient". Its connection is a SQLite
// connection on the file named by the connection string's Server, and its commands rewrite the
// T-SQL that the ORM business layer sends into SQLite before it runs.
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
	public sealed class SqlClientFactory : DbProviderFactory
	{
		public static readonly SqlClientFactory Instance = new SqlClientFactory();

		/// <summary>Registers the stand-in under the provider name the data layer asks for.</summary>
		public static void Register()
		{
			DbProviderFactories.RegisterFactory("System.Data.SqlClient", Instance);
		}

		public override DbConnection CreateConnection() { return new SqlConnection(); }
		public override DbCommand CreateCommand() { return new SqlCommand(); }
		public override DbParameter CreateParameter() { return new SqliteParameter(); }
		public override DbConnectionStringBuilder CreateConnectionStringBuilder() { return new DbConnectionStringBuilder(); }
	}

	public class SqlConnection : SqliteConnection
	{
		/// <summary>Takes a SQL Server connection string; its Server is the database file.</summary>
		public override string ConnectionString
		{
			get { return base.ConnectionString; }
			set
			{
				DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = value ?? "" };
				base.ConnectionString = builder.TryGetValue("Server", out object server)
					? new SqliteConnectionStringBuilder { DataSource = (string)server }.ConnectionString
					: value;
			}
		}

		public override SqliteCommand CreateCommand()
		{
			return new SqlCommand { Connection = this };
		}
	}

	public class SqlCommand : SqliteCommand
	{
		public override string CommandText
		{
			get { return base.CommandText; }
			set { base.CommandText = TSql.Rewrite(value ?? ""); }
		}
	}

	/// <summary>Turns the T-SQL of the business layer into SQLite.</summary>
	public static class TSql
	{
		private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;

		public static string Rewrite(string sql)
		{
			sql = Regex.Replace(sql, @"\s+WITH\s*\(\s*NOLOCK\s*\)", "", Options);
			sql = Regex.Replace(sql, @"\bdbo\.", "", Options);
			sql = Regex.Replace(sql, @"\bINFORMATION_SCHEMA\.TABLES\b", "(SELECT name AS TABLE_NAME FROM sqlite_master WHERE type = 'table')", Options);
			sql = Regex.Replace(sql, @"\bGetObjectChildAll\(\s*('(?:[^']|'')*')\s*,\s*('(?:[^']|'')*')\s*,\s*('(?:[^']|'')*')\s*,\s*('(?:[^']|'')*')\s*\)", ChildAll, Options);

			// Table variables become temp tables.
			List<string> tables = new List<string>();
			sql = Regex.Replace(sql, @"\bDECLARE\s+@(\w+)\s+TABLE\s*\(", m =>
			{
				tables.Add(m.Groups[1].Value);
				return ";DROP TABLE IF EXISTS temp.tv_" + m.Groups[1].Value + ";CREATE TEMP TABLE tv_" + m.Groups[1].Value + "(";
			}, Options);
			foreach (string table in tables)
				sql = Regex.Replace(sql, "@" + table + @"\b", "tv_" + table);

			// Declared scalars live in a one-row temp table.
			List<string> scalars = new List<string>();
			sql = Regex.Replace(sql, @"\bDECLARE\s+(@\w+\s+\w+(?:\(\d+\))?(?:\s*,\s*@\w+\s+\w+(?:\(\d+\))?)*)", m =>
			{
				List<string> names = Regex.Matches(m.Groups[1].Value, @"@(\w+)").Select(x => x.Groups[1].Value).ToList();
				scalars.AddRange(names);
				return ";DROP TABLE IF EXISTS temp.tv_vars;CREATE TEMP TABLE tv_vars(" + string.Join(",", names) + ");INSERT INTO tv_vars DEFAULT VALUES;";
			}, Options);
			if (scalars.Count > 0)
			{
				// "(SELECT @a = x, @b = y FROM ...)" sets the variables from the query.
				string assign = @"\(\s*SELECT\s+(DISTINCT\s+)?((?:@\w+\s*=\s*[\w.]+\s*,\s*)*@\w+\s*=\s*[\w.]+)\s+(FROM\s(?:[^()']|'(?:[^']|'')*')*)\)";
				sql = Regex.Replace(sql, assign, m =>
				{
					MatchCollection pairs = Regex.Matches(m.Groups[2].Value, @"@(\w+)\s*=\s*([\w.]+)");
					return ";UPDATE tv_vars SET (" + string.Join(",", pairs.Select(p => p.Groups[1].Value)) + ") = (SELECT "
						+ m.Groups[1].Value + string.Join(",", pairs.Select(p => p.Groups[2].Value)) + " " + m.Groups[3].Value + " LIMIT 1);";
				}, Options);
				foreach (string scalar in scalars)
					sql = Regex.Replace(sql, "@" + scalar + @"\b", "(SELECT " + scalar + " FROM tv_vars)");
			}

			// Statements of a batch get separators.
			sql = Regex.Replace(sql, @"(?<!;)\s*\bINSERT\s+INTO\b", ";INSERT INTO", Options);
			return sql.TrimStart(';', ' ');
		}

		/// <summary>dbo.GetObjectChildAll(obj, class, relClass, date): every descendant (direction A) valid on the date, as rel_obj.</summary>
		private static string ChildAll(Match m)
		{
			string obj = m.Groups[1].Value, cls = m.Groups[2].Value, relClass = m.Groups[3].Value, date = m.Groups[4].Value;
			return "(WITH RECURSIVE tree(rel_obj, cls) AS ("
				+ "SELECT RelationshipObject, RelationshipClass FROM PHROM0002 WHERE ObjectID = " + obj + " AND ObjectClass = " + cls
				+ " AND RelationshipClass = " + relClass + " AND RelationshipDirectory = 'A' AND StartDate <= " + date + " AND EndDate >= " + date
				+ " UNION SELECT r.RelationshipObject, r.RelationshipClass FROM PHROM0002 r JOIN tree ON r.ObjectID = tree.rel_obj AND r.ObjectClass = tree.cls"
				+ " WHERE r.RelationshipClass = " + relClass + " AND r.RelationshipDirectory = 'A' AND r.StartDate <= " + date + " AND r.EndDate >= " + date
				+ ") SELECT rel_obj FROM tree)";
		}
	}
}
