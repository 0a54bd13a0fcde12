/*
 * Gives each test a SQLite file database: the first test constructed in a run builds it from
 * db/schema.sql, and every construction then empties each table listed in sqlite_master. Tests
 * seed rows through Insert and Relate and read them back through Query. Each helper opens and
 * disposes its own connection through Open. The static created flag and the single shared file are
 * why test parallelization is turned off for the whole assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SoldeVex.PriveBex.Business.ORM.Tests
{
	/// <summary>
	/// The database of App.config (a file for the SQL Server stand-in), emptied before each test.
	/// </summary>
	public abstract class TestDb
	{
		public const string DbFile = "orm-test.db";
		public const string Token = "tok-1";
		/// <summary>The key date the tests read on.</summary>
		protected const string Day = "20240615";
		/// <summary>
		/// Static, so it lasts for the whole test process: the file is deleted and the schema
		/// script run only once, not once per test class.
		/// </summary>
		private static bool created;

		protected TestDb()
		{
			SqlServerStandIn.SqlClientFactory.Register();
			if (!created)
			{
				// A file left by an earlier run is removed so that the schema script starts from
				// an empty database.
				if (File.Exists(DbFile))
					File.Delete(DbFile);
				Run(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "db", "schema.sql")));
				created = true;
			}
			// Runs on every construction, so each test starts with empty tables while the schema
			// is kept.
			foreach (string table in Tables())
				Run("DELETE FROM " + table);
		}

		protected static ORM Orm { get { return ORM.Instance; } }

		/// <summary>Inserts one row; the anonymous object's properties are the columns.</summary>
		protected static void Insert(string table, object row)
		{
			// The public properties name both the columns and the parameters. For example, new { A
			// = 1, B = "x" } yields INSERT INTO t (A,B) VALUES (@A,@B).
			var props = row.GetType().GetProperties();
			using (var connection = Open())
			using (var command = connection.CreateCommand())
			{
				command.CommandText = "INSERT INTO " + table + " (" + string.Join(",", props.Select(p => p.Name)) + ") VALUES ("
					+ string.Join(",", props.Select(p => "@" + p.Name)) + ")";
				foreach (var p in props)
					command.Parameters.AddWithValue("@" + p.Name, p.GetValue(row) ?? DBNull.Value);
				command.ExecuteNonQuery();
			}
		}

		/// <summary>A relationship in both directions: parent -A-> child and child -B-> parent.</summary>
		protected static void Relate(string parentClass, string parent, string childClass, string child, string type = "002", string start = "20000101", string end = "99991231")
		{
			// Writes two PHROM0002 rows: direction A from parent to child, then direction B back.
			// By default they are valid from 20000101 to 99991231.
			Insert("PHROM0002", new { StartDate = start, EndDate = end, ObjectID = parent, ObjectClass = parentClass, RelationshipDirectory = "A", RelationshipType = type, RelationshipClass = childClass, RelationshipObject = child });
			Insert("PHROM0002", new { StartDate = start, EndDate = end, ObjectID = child, ObjectClass = childClass, RelationshipDirectory = "B", RelationshipType = type, RelationshipClass = parentClass, RelationshipObject = parent });
		}

		protected static List<Dictionary<string, object>> Query(string sql)
		{
			var rows = new List<Dictionary<string, object>>();
			using (var connection = Open())
			using (var command = connection.CreateCommand())
			{
				command.CommandText = sql;
				using (var reader = command.ExecuteReader())
					while (reader.Read())
						rows.Add(Enumerable.Range(0, reader.FieldCount).ToDictionary(reader.GetName, reader.GetValue));
			}
			return rows;
		}

		private static IEnumerable<string> Tables()
		{
			// ToList reads every name before the caller starts issuing DELETE statements.
			return Query("SELECT name FROM sqlite_master WHERE type = 'table'").Select(r => (string)r["name"]).ToList();
		}

		private static void Run(string sql)
		{
			using (var connection = Open())
			using (var command = connection.CreateCommand())
			{
				command.CommandText = sql;
				command.ExecuteNonQuery();
			}
		}

		private static SqliteConnection Open()
		{
			var connection = new SqliteConnection("Data Source=" + DbFile);
			connection.Open();
			return connection;
		}
	}
}
