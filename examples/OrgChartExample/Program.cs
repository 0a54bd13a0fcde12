// The host's part for the README example: registers the SQL Server stand-in, builds a new database
// from db/schema.sql and a seed file, prints the key-date tree of a unit and writes its chart.
// Usage: OrgChartExample <seed.sql> <token> <unit> <yyyyMMdd>
using System;
using System.IO;
using System.Text.Json;
using Microsoft.Data.Sqlite;
using SoldeVex.PriveBex.Business.ORM;

public static class Program
{
	public static int Main(string[] args)
	{
		if (args.Length != 4)
		{
			Console.Error.WriteLine("usage: OrgChartExample <seed.sql> <token> <unit> <yyyyMMdd>");
			return 2;
		}
		SqlServerStandIn.SqlClientFactory.Register();
		File.Delete("example.db");
		using (var connection = new SqliteConnection("Data Source=example.db"))
		{
			connection.Open();
			using (var command = connection.CreateCommand())
			{
				command.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "db", "schema.sql")) + File.ReadAllText(args[0]);
				command.ExecuteNonQuery();
			}
		}
		Directory.CreateDirectory("chart");

		string error = "";
		var tree = ORM.Instance.GetObjectORM("O", args[2], "ORG", args[3], "", args[1], ref error);
		Console.WriteLine(error != "" ? error : JsonSerializer.Serialize(tree, new JsonSerializerOptions { WriteIndented = true }));

		var chart = OrganizationChart.Instance.GenerateItemChart(args[3], "", args[2], "T1", false, "H-V", "1", args[1]);
		if (!chart.success)
		{
			Console.Error.WriteLine(chart.message.text);
			return 1;
		}
		Console.WriteLine(chart.data);
		Console.WriteLine(File.ReadAllText((string)chart.data));
		return 0;
	}
}
