/*
 * Tests the Excel export and upload of position details on the TreeTests organization. The
 * constructor adds a position P3 in a unit O3 outside O1, the metadata and relation path for class
 * P, an import menu MUPL, authorization entries limited to O1, and the message texts. Export is
 * read back with NPOI, and upload reads a workbook written by ExcelExport.
 */
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using SoldeVex.PriveBex.Core.Application.Message;
using SoldeVex.PriveBex.Core.ExportImportExcel;
using Xunit;

namespace SoldeVex.PriveBex.Business.ORM.Tests
{
	/// <summary>Position details (PHROM0006) of the organization of TreeTests; the user may change positions below O1 only.</summary>
	public class ExcelTests : TestDb
	{
		public ExcelTests()
		{
			TreeTests.SeedOrganization();
			Insert("PHROM0001", new { ObjectID = "P3", ObjectClass = "P", ObjectDescription = "Elsewhere", StartDate = "20000101", EndDate = "99991231" });
			Insert("PHROM0001", new { ObjectID = "O3", ObjectClass = "O", StartDate = "20000101", EndDate = "99991231" });
			Relate("O", "O3", "P", "P3", type: "002");
			// All seeded detail rows are set to class P so they match the P filter used by export
			// and upload, as the P3 row does.
			Query("UPDATE PHROM0006 SET ObjectClass = 'P'");
			Insert("PHROM0006", new { ObjectID = "P3", ObjectClass = "P", Job = "J-ELSE", StartDate = "20000101", EndDate = "99991231" });
			Insert("PCMEPORMMDLIST", new { ObjectClass = "P", Language = "EN", TableName = "PHROM0006", RelationStructureCode = "O-P" });
			Insert("PCMEPORMRELSTRPAT", new { RelationStructureCode = "O-P", ObjectClass = "O", RelationDirectory = "A", RelationType = "001", RelationObjectClass = "P" });
			// Maps class P to the menu MUPL, whose SUSERAUTH entry below limits uploads to O1.
			Insert("PCMEPGENPARAM", new { Parameter = "PHROMMDTYPE_IMPORT_MODULE", Module = "ORM", Value1 = "P", Value2 = "MUPL" });
			// With authorization switched on, P3 under O3 is outside both users' O1 entries.
			Insert("PCMEPAPPCONFIG", new { ConfigName = "SYSAUHTORIZATION", Active = "1", Value = "true" });
			Insert("SUSERAUTH", new { UserID = "U1", MenuID = "M1", ObjectClass = "O", FieldName = "ObjectID", Value = "O1" });
			Insert("SUSERAUTH", new { UserID = "U1", MenuID = "MUPL", ObjectClass = "P", FieldName = "ObjectID", Value = "O1" });
			Insert("SMESSAGE", new { MessageID = "ORMUPLOADAUTH", LangId = "EN", MessageText = "No access to {0}" });
			Insert("SMESSAGE", new { MessageID = "000005", LangId = "EN", MessageText = "Error: {0}" });
			// Export writes into upload/, and the upload test also places its input workbooks
			// there.
			Directory.CreateDirectory("upload");
		}

		/// <summary>
		/// Reads the first sheet of an .xls file into rows of strings. LastRowNum is the last
		/// index, hence +1, while NPOI's LastCellNum is already one past the last cell. A missing
		/// row or cell, or a non-text cell, makes the read throw.
		/// </summary>
		private static string[][] ReadSheet(string path)
		{
			using (var file = File.OpenRead(path))
			{
				var sheet = new HSSFWorkbook(file).GetSheetAt(0);
				return Enumerable.Range(0, sheet.LastRowNum + 1)
					.Select(r => Enumerable.Range(0, sheet.GetRow(r).LastCellNum).Select(c => sheet.GetRow(r).GetCell(c).StringCellValue).ToArray()).ToArray();
			}
		}

		[Fact]
		public void ExportWritesTheAuthorizedRowsOrAnEmptyTemplate()
		{
			var message = new SolreraMessage();
			var result = Orm.ExportORMMDType("P", "PHROM0006", "20000101", "", "", "", "", "", "", "", "", "", true, ref message, "M1", Token);
			Assert.True(result.success, result.message.text);
			// Authorization leaves P3 out, so only P1 and P2 are exported.
			Assert.Equal("upload/PHROM0006.xls", result.data);
			var sheet = ReadSheet((string)result.data);
			int job = System.Array.IndexOf(sheet[0], "Job"), id = System.Array.IndexOf(sheet[0], "ObjectID");
			Assert.Equal(new[] { "P1:J-DIR", "P2:J-CLK" }, sheet.Skip(1).Select(r => r[id] + ":" + r[job]).OrderBy(x => x));

			result = Orm.ExportORMMDType("P", "PHROM0006", "20000101", "", "", "", "", "", "", "", "", "", false, ref message, "M1", Token);
			sheet = ReadSheet((string)result.data);
			// With the flag false, export writes an empty template: the table's columns as headers
			// and one row of empty cells.
			Assert.Contains("AdditionalSupervisor1", sheet[0]);
			Assert.All(Assert.Single(sheet.Skip(1)), cell => Assert.Equal("", cell));
		}

		[Fact]
		public void UploadSavesTheRowsTheUserMayChangeAndReportsTheOthers()
		{
			var table = new DataTable();
			foreach (var column in new[] { "StartDate", "EndDate", "ObjectID", "ObjectClass", "Job" })
				table.Columns.Add(column);
			table.Rows.Add("20000101", "99991231", "P1", "P", "NEW1");
			table.Rows.Add("20000101", "99991231", "P3", "P", "NEW3");
			table.Rows.Add("20000101", "99991231", "P2", "P", "NEW2");
			new ExcelExport().ExportDataTable(table, "upload/in.xls");

			var message = new SolreraMessage();
			// With the last flag true, two rows count as good but no NEW job is written.
			var result = Orm.UploadORMMDTypeNew("PHROM0006", "upload/in.xls", Token, false, true, ref message);
			Assert.Equal(2, result.totalSucces);
			Assert.Empty(Query("SELECT * FROM PHROM0006 WHERE Job LIKE 'NEW%'"));

			result = Orm.UploadORMMDTypeNew("PHROM0006", "upload/in.xls", Token, false, false, ref message);
			// With the flag false, P1 and P2 are saved and P3, outside O1, counts as the one
			// error.
			Assert.Equal((2, 1), (result.totalSucces, result.totalError));
			Assert.Equal(new object[] { "P1", "P2" }, Query("SELECT ObjectID FROM PHROM0006 WHERE Job LIKE 'NEW%' ORDER BY ObjectID").Select(r => r["ObjectID"]));
			// Entry 1 matches P3, the second input row.
			object refused = ((ArrayList)result.data)[1];
			Assert.Equal("No access to P3", refused.GetType().GetProperty("Message").GetValue(refused));

			File.WriteAllText("upload/bad.xls", "not a workbook");
			result = Orm.UploadORMMDTypeNew("PHROM0006", "upload/bad.xls", Token, false, false, ref message);
			// A file that is not a workbook is reported through message 000005 with no row saved.
			Assert.StartsWith("Error: ", result.message.text);
			Assert.Equal(0, result.totalSucces);
		}
	}
}
