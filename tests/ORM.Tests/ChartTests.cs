using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace SoldeVex.PriveBex.Business.ORM.Tests
{
	/// <summary>
	/// Unit U1 (level 1): head H1 held by Ann, staff S1 vacant reporting also to HX, the head of UX
	/// (held by Dan) outside U1. Child unit U2 (level 2): head H2 held by Bob. Child unit U3: head
	/// H3 vacant with Cid acting, reporting also to H1.
	/// </summary>
	public class ChartTests : TestDb
	{
		private static OrganizationChart Chart { get { return OrganizationChart.Instance; } }

		public ChartTests()
		{
			Insert("SUSERSESSION", new { Token, UserID = "U1", LangId = "EN" });
			foreach (var u in new[] { new { Id = "U1", Name = "Board", Level = "1", Cc = "CC1" }, new { Id = "U2", Name = "Sales", Level = "2", Cc = "CC2" }, new { Id = "U3", Name = "Audit", Level = "2", Cc = "CC3" }, new { Id = "UX", Name = "Group", Level = "0", Cc = "CCX" } })
			{
				Insert("PHROM0001", new { ObjectID = u.Id, ObjectClass = "O", ObjectDescription = u.Name, StartDate = "20000101", EndDate = "99991231" });
				Insert("PHROM0004", new { ObjectID = u.Id, ObjectClass = "O", OrganizationLevel = u.Level, CostCenter = u.Cc, StartDate = "20000101", EndDate = "99991231" });
			}
			Relate("O", "U1", "O", "U2", type: "001");
			Relate("O", "U1", "O", "U3", type: "001");
			foreach (var p in new[] { new { Id = "H1", Unit = "U1", Name = "Chair", Head = "1", Sup = "" }, new { Id = "S1", Unit = "U1", Name = "Secretary", Head = "0", Sup = "HX" },
				new { Id = "H2", Unit = "U2", Name = "Sales head", Head = "1", Sup = "" }, new { Id = "H3", Unit = "U3", Name = "Audit head", Head = "1", Sup = "H1" }, new { Id = "HX", Unit = "UX", Name = "Group head", Head = "1", Sup = "" } })
			{
				Insert("PHROM0001", new { ObjectID = p.Id, ObjectClass = "P", ObjectDescription = p.Name, PositionHead = p.Head, StartDate = "20000101", EndDate = "99991231" });
				Insert("PHROM0006", new { ObjectID = p.Id, ObjectClass = "P", Job = "J-" + p.Id, AdditionalSupervisor1 = p.Sup, StartDate = "20000101", EndDate = "99991231" });
				Relate("O", p.Unit, "P", p.Id, type: "002");
			}
			foreach (var e in new[] { new { Id = "E1", Name = "Ann", Pos = "H1" }, new { Id = "E2", Name = "Bob", Pos = "H2" }, new { Id = "E3", Name = "Cid", Pos = "" }, new { Id = "E4", Name = "Dan", Pos = "HX" } })
			{
				Insert("PHRPA0001", new { EmployeeID = e.Id, FullName = e.Name, Picture = e.Id == "E1" ? "ann.png" : "", StartDate = "20000101", EndDate = "99991231" });
				Insert("PHRPA0002", new { EmployeeID = e.Id, EmployeeStatus = "01", Position = e.Pos, StartDate = "20000101", EndDate = "99991231" });
				if (e.Pos != "")
					Relate("P", e.Pos, "E", e.Id, type: "008");
			}
			Insert("PHRPA0055", new { EmployeeID = "E3", Position = "H3", Organization = "U3", StartDate = "20240101", EndDate = "20241231" });
			Insert("PHROMCHART", new { Template = "T1", Description = "Default" });
			Insert("PHROMCHARTCOLOR", new { Template = "T1", OrganizationLevel = "1", Color = "Navy" });
			Insert("PHROMCHARTCOLOR", new { Template = "T1", OrganizationLevel = "2", Color = "Green" });
			foreach (var head in new[] { "1", "0" })
			{
				Insert("PHROMCHARTPARAM", new { Template = "T1", Active = "1", PositionHead = head, Section = "Title", ParamType = "Employee" });
				Insert("PHROMCHARTPARAM", new { Template = "T1", Active = "1", PositionHead = head, Section = "Description", ParamType = "ObjectDescription" });
				Insert("PHROMCHARTPARAM", new { Template = "T1", Active = "1", PositionHead = head, Section = "Custom1", ParamType = head == "1" ? "CostCenter" : "Job" });
				Insert("PHROMCHARTPARAM", new { Template = "T1", Active = "1", PositionHead = head, Section = "Custom2", ParamType = head == "1" ? "Job" : "CostCenter" });
			}
			Insert("SFILECATALOG", new { FileName = "ann.png", FileData = Png(Color.Red) });
			Insert("SFILECATALOG", new { FileName = "nophoto.gif", FileData = Png(Color.Gray) });
			Directory.CreateDirectory("chart");
		}

		private static byte[] Png(Color color)
		{
			using (var bitmap = new Bitmap(200, 300))
			using (var stream = new MemoryStream())
			{
				using (var graphics = Graphics.FromImage(bitmap))
					graphics.Clear(color);
				bitmap.Save(stream, ImageFormat.Png);
				return stream.ToArray();
			}
		}

		/// <summary>The boxes of a chart script, each as its fields (id, parent, title, ...).</summary>
		private static Dictionary<string, string>[] Items(string script)
		{
			string items = script.Substring(0, script.IndexOf("var annotations", StringComparison.Ordinal));
			return items.Split("new primitives.orgdiagram.ItemConfig(").Skip(1)
				.Select(box => Regex.Matches(box, @"(\w+):\s*(?:""([^""]*)""|([^,\r\n]*)),").ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value + m.Groups[3].Value)).ToArray();
		}

		private static string Generate(bool download, string staff = "1", string unit = "U1")
		{
			var result = Chart.GenerateItemChart(Day, "", unit, "T1", download, "H-V", staff, Token);
			Assert.True(result.success, result.message.text);
			var check = Process.Start(new ProcessStartInfo("node", "--check " + result.data) { RedirectStandardError = true });
			string error = check.StandardError.ReadToEnd();
			check.WaitForExit();
			Assert.True(check.ExitCode == 0, error);
			return File.ReadAllText((string)result.data);
		}

		[Fact]
		public void ChartScriptHasABoxPerPositionWithTitlesFieldsColorsAndReportingLines()
		{
			string script = Generate(false);
			var boxes = Items(script);
			Assert.Equal(new[] { "0::E1 - Ann:Chair:CC1:J-H1:Navy", "1:0:Vacant:Secretary:J-S1:CC1:Navy", "3:0:E4 - Dan:Group head:CCX:J-HX:black",
				"4:0:E2 - Bob:Sales head:CC2:J-H2:Green", "6:0:* E3-Cid:Audit head:CC3:J-H3:Green" },
				boxes.Select(b => string.Join(":", b["id"], b["parent"] == "null" ? "" : b["parent"], b["title"], b["description"], b["Custom1"], b["Custom2"], b["itemTitleColor"].Split('.').Last())));
			Assert.Equal("/Devt/GetFileData?FileName=ann.png&download=false", boxes[0]["image"]);
			Assert.False(boxes[1].ContainsKey("image"));
			var connectors = Regex.Matches(script, @"fromItem:(\d+) ,\s*toItem: (\d+),").Select(m => m.Groups[1].Value + ">" + m.Groups[2].Value);
			Assert.Equal(new[] { "1>3", "6>0" }, connectors);

			Assert.Equal(script, Generate(false));
			Assert.DoesNotContain(Items(Generate(false, staff: "0")), b => b["title"] == "Vacant");
			var missing = Chart.GenerateItemChart(Day, "", "U9", "T1", false, "H-V", "1", Token);
			Assert.Equal((false, "Root Not Found"), (missing.success, missing.message.text));
		}

		[Fact]
		public void DownloadEmbedsPhotoThumbnailsAndThePdfScript()
		{
			string script = Generate(true);
			var images = Items(script).Where(b => b.ContainsKey("image")).Select(b => b["image"]).ToList();
			Assert.Equal(4, images.Count);
			foreach (string image in images)
			{
				Assert.StartsWith("data:image/png;base64,", image);
				string data = image.Substring("data:image/png;base64,".Length).Split('&')[0];
				using (var bitmap = new Bitmap(new MemoryStream(Convert.FromBase64String(data))))
					Assert.Equal((50, 60), (bitmap.Width, bitmap.Height));
			}
			using (var ann = new Bitmap(new MemoryStream(Convert.FromBase64String(images[0].Substring(22).Split('&')[0]))))
				Assert.Equal(Color.Red.ToArgb(), ann.GetPixel(25, 30).ToArgb());
			Assert.Contains("new PDFDocument(", script);
		}
	}
}
