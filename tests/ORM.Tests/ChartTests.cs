/*
 * Checks the organization chart generator against a small seeded organization. The constructor
 * writes units, positions, employees, their relations, a chart template with colors and section
 * parameters, and two image files. Each test then calls Generate, which asks OrganizationChart for
 * a script file, has node syntax-check it and returns its text. Items and ChartParts cut that text
 * into per-box field maps and "from>to" connector pairs so the tests can compare them with
 * expected values. The download test also decodes the embedded photos and shows that one
 * unreadable photo makes the whole chart fail.
 */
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
	/// (held by Dan) outside U1, and to H2. Child unit U2 (level 2): head H2 held by Bob reporting
	/// also to HX, staff S2 vacant; below it U4 (level 3) with head H4 vacant reporting also to S2.
	/// Child unit U3: head H3 vacant with Cid acting, reporting also to S1.
	/// </summary>
	public class ChartTests : TestDb
	{
		private static OrganizationChart Chart { get { return OrganizationChart.Instance; } }

		public ChartTests()
		{
			Insert("SUSERSESSION", new { Token, UserID = "U1", LangId = "EN" });
			// Only levels 1 and 2 get a template color below, so boxes in UX (level 0) and U4
			// (level 3) are expected to come out black.
			foreach (var u in new[] { new { Id = "U1", Name = "Board", Level = "1", Cc = "CC1" }, new { Id = "U2", Name = "Sales", Level = "2", Cc = "CC2" }, new { Id = "U3", Name = "Audit", Level = "2", Cc = "CC3" },
				new { Id = "UX", Name = "Group", Level = "0", Cc = "CCX" }, new { Id = "U4", Name = "Field sales", Level = "3", Cc = "CC4" } })
			{
				Insert("PHROM0001", new { ObjectID = u.Id, ObjectClass = "O", ObjectDescription = u.Name, StartDate = "20000101", EndDate = "99991231" });
				Insert("PHROM0004", new { ObjectID = u.Id, ObjectClass = "O", OrganizationLevel = u.Level, CostCenter = u.Cc, StartDate = "20000101", EndDate = "99991231" });
			}
			// In this seed, type 001 links a unit to a child unit, 002 a unit to a position and
			// 008 a position to its holder; U4 sits below U2, two levels under U1.
			Relate("O", "U1", "O", "U2", type: "001");
			Relate("O", "U1", "O", "U3", type: "001");
			Relate("O", "U2", "O", "U4", type: "001");
			// Head "1" marks a unit head; Sup and Sup2 are the additional supervisors that the
			// chart draws as connectors, and an empty string means none.
			foreach (var p in new[] { new { Id = "H1", Unit = "U1", Name = "Chair", Head = "1", Sup = "", Sup2 = "" }, new { Id = "S1", Unit = "U1", Name = "Secretary", Head = "0", Sup = "HX", Sup2 = "H2" },
				new { Id = "H2", Unit = "U2", Name = "Sales head", Head = "1", Sup = "HX", Sup2 = "" }, new { Id = "S2", Unit = "U2", Name = "Sales clerk", Head = "0", Sup = "", Sup2 = "" },
				new { Id = "H3", Unit = "U3", Name = "Audit head", Head = "1", Sup = "S1", Sup2 = "" }, new { Id = "H4", Unit = "U4", Name = "Field head", Head = "1", Sup = "S2", Sup2 = "" },
				new { Id = "HX", Unit = "UX", Name = "Group head (CFO) Norway", Head = "1", Sup = "", Sup2 = "" } })
			{
				Insert("PHROM0001", new { ObjectID = p.Id, ObjectClass = "P", ObjectDescription = p.Name, PositionHead = p.Head, StartDate = "20000101", EndDate = "99991231" });
				Insert("PHROM0006", new { ObjectID = p.Id, ObjectClass = "P", Job = "J-" + p.Id, AdditionalSupervisor1 = p.Sup, AdditionalSupervisor2 = p.Sup2, StartDate = "20000101", EndDate = "99991231" });
				Relate("O", p.Unit, "P", p.Id, type: "002");
			}
			// E3 has no position and therefore no 008 relation; it only reaches the chart through
			// the PHRPA0055 row below, as box 10's starred title shows.
			foreach (var e in new[] { new { Id = "E1", Name = "Ann", Pos = "H1" }, new { Id = "E2", Name = "Bob", Pos = "H2" }, new { Id = "E3", Name = "Cid", Pos = "" }, new { Id = "E4", Name = "Dan", Pos = "HX" } })
			{
				// Only E1 has a picture, so only E1's box gets a file URL as its image in the
				// non-download chart.
				Insert("PHRPA0001", new { EmployeeID = e.Id, FullName = e.Name, Picture = e.Id == "E1" ? "ann.png" : "", StartDate = "20000101", EndDate = "99991231" });
				Insert("PHRPA0002", new { EmployeeID = e.Id, EmployeeStatus = "01", Position = e.Pos, StartDate = "20000101", EndDate = "99991231" });
				if (e.Pos != "")
					Relate("P", e.Pos, "E", e.Id, type: "008");
			}
			// The expected acting title on box 10 relies on Day falling inside this 2024 period.
			Insert("PHRPA0055", new { EmployeeID = "E3", Position = "H3", Organization = "U3", StartDate = "20240101", EndDate = "20241231" });
			Insert("PHROMCHART", new { Template = "T1", Description = "Default" });
			Insert("PHROMCHARTCOLOR", new { Template = "T1", OrganizationLevel = "1", Color = "Navy" });
			Insert("PHROMCHARTCOLOR", new { Template = "T1", OrganizationLevel = "2", Color = "Green" });
			// Each section gets one row for heads ("1") and one for staff ("0"). Custom1 and
			// Custom2 swap cost center and job, which is why head boxes read CC before J- and
			// staff boxes J- before CC in the expected list.
			foreach (var head in new[] { "1", "0" })
			{
				Insert("PHROMCHARTPARAM", new { Template = "T1", Active = "1", PositionHead = head, Section = "Title", ParamType = "Employee" });
				Insert("PHROMCHARTPARAM", new { Template = "T1", Active = "1", PositionHead = head, Section = "Description", ParamType = "ObjectDescription" });
				Insert("PHROMCHARTPARAM", new { Template = "T1", Active = "1", PositionHead = head, Section = "Custom1", ParamType = head == "1" ? "CostCenter" : "Job" });
				Insert("PHROMCHARTPARAM", new { Template = "T1", Active = "1", PositionHead = head, Section = "Custom2", ParamType = head == "1" ? "Job" : "CostCenter" });
			}
			Insert("SFILECATALOG", new { FileName = "ann.png", FileData = Png(Color.Red) });
			Insert("SFILECATALOG", new { FileName = "nophoto.gif", FileData = Png(Color.Gray) });
			// CreateDirectory does nothing if the folder exists, so the constructor can run again
			// for every test.
			Directory.CreateDirectory("chart");
		}

		/// <summary>
		/// Produces a 200 by 300 image of one color as PNG bytes; the download test finds it again
		/// as a 50 by 60 thumbnail and reads the color back at the center pixel.
		/// </summary>
		private static byte[] Png(Color color)
		{
			using (var bitmap = new Bitmap(200, 300))
			using (var stream = new MemoryStream())
			{
				// The Graphics is disposed before Save, so the cleared pixels are in the bitmap
				// when it is encoded.
				using (var graphics = Graphics.FromImage(bitmap))
					graphics.Clear(color);
				bitmap.Save(stream, ImageFormat.Png);
				return stream.ToArray();
			}
		}

		/// <summary>The boxes of a chart script, each as its fields (id, parent, title, ...).</summary>
		private static Dictionary<string, string>[] Items(string script)
		{
			// Text after "var annotations" holds connectors, not boxes, so it is cut off; without
			// that marker IndexOf returns -1 and Substring throws.
			string items = script.Substring(0, script.IndexOf("var annotations", StringComparison.Ordinal));
			// Splitting on the ItemConfig constructor leaves the preamble as element 0, which
			// Skip(1) drops. A field is "name: value," with either a quoted value (group 2) or a
			// bare one up to a comma or line end (group 3). One group is always empty, so joining
			// them yields the value, and Regex.Unescape then removes backslash escapes. A field
			// without a trailing comma is missed, and a name repeated within one box makes
			// ToDictionary throw.
			return items.Split("new primitives.orgdiagram.ItemConfig(").Skip(1)
				.Select(box => Regex.Matches(box, @"(\w+):\s*(?:""([^""]*)""|([^,\r\n]*)),").ToDictionary(m => m.Groups[1].Value, m => Regex.Unescape(m.Groups[2].Value + m.Groups[3].Value))).ToArray();
		}

		/// <summary>Boxes and connectors ("from>to") of a script; every box id and connector appears once and ends on a box.</summary>
		private static (Dictionary<string, string>[] Boxes, string[] Connectors) ChartParts(string script)
		{
			var boxes = Items(script);
			// The pattern expects the exact spacing "fromItem:N ," and "toItem: N,"; any other
			// layout yields no connectors rather than an error.
			var connectors = Regex.Matches(script, @"fromItem:(\d+) ,\s*toItem: (\d+),").Select(m => m.Groups[1].Value + ">" + m.Groups[2].Value).ToArray();
			var ids = boxes.Select(b => b["id"]).ToList();
			// Comparing with Distinct in the same order fails on any repeated id.
			Assert.Equal(ids.Distinct(), ids);
			Assert.Equal(connectors.Distinct(), connectors);
			// Both ends of every connector must be the id of a drawn box.
			Assert.All(connectors, c => Assert.All(c.Split('>'), id => Assert.Contains(id, ids)));
			return (boxes, connectors);
		}

		private static string Generate(bool download, string staff = "1", string unit = "U1")
		{
			// result.data is taken as the path of the written script file.
			var result = Chart.GenerateItemChart(Day, "", unit, "T1", download, "H-V", staff, Token);
			Assert.True(result.success, result.message.text);
			var check = Process.Start(new ProcessStartInfo("node", "--check " + result.data) { RedirectStandardError = true });
			// Standard error is read to its end before WaitForExit, so a full pipe cannot block
			// the child process while the test waits.
			string error = check.StandardError.ReadToEnd();
			check.WaitForExit();
			Assert.True(check.ExitCode == 0, error);
			return File.ReadAllText((string)result.data);
		}

		[Fact]
		public void ChartScriptHasABoxPerPositionWithTitlesFieldsColorsAndReportingLines()
		{
			string script = Generate(false);
			var (boxes, connectors) = ChartParts(script);
			// Each expected string is id:parent:title:description:Custom1:Custom2:color, with the
			// root's "null" parent shown as empty. For example, box 1 is the vacant staff position
			// S1, so it reads Vacant, then the job J-S1 and then CC1. Box 8 is the level-3 head
			// H4, so it is black.
			Assert.Equal(new[] { "0::E1 - Ann:Chair:CC1:J-H1:Navy", "1:0:Vacant:Secretary:J-S1:CC1:Navy", "3:0:E4 - Dan:Group head (CFO) Norway:CCX:J-HX:black",
				"5:0:E2 - Bob:Sales head:CC2:J-H2:Green", "6:5:Vacant:Sales clerk:J-S2:CC2:Green", "8:5:Vacant:Field head:CC4:J-H4:black", "10:0:* E3-Cid:Audit head:CC3:J-H3:Green" },
				boxes.Select(b => string.Join(":", b["id"], b["parent"] == "null" ? "" : b["parent"], b["title"], b["description"], b["Custom1"], b["Custom2"], b["itemTitleColor"].Split('.').Last())));
			// Without download, the image is a URL to the file endpoint rather than embedded data.
			Assert.Equal("/Devt/GetFileData?FileName=ann.png&download=false", boxes[0]["image"]);
			Assert.Contains("itemTitleColor: primitives.common.Colors.Navy,", script);
			// A vacant box gets no image field at all.
			Assert.False(boxes[1].ContainsKey("image"));
			// Connectors run from the subordinate's box to the supervisor's. 1>3 and 1>5 are S1 to
			// HX and to H2, 5>3 is H2 to HX, 8>6 is H4 to S2, and 10>1 is H3 to S1. Sorting by
			// length and then by text puts "10>1" last.
			Assert.Equal(new[] { "1>3", "1>5", "5>3", "8>6", "10>1" }, connectors.OrderBy(c => c.Length).ThenBy(c => c));

			// Generating twice must give identical text.
			Assert.Equal(script, Generate(false));
			// Without staff boxes, reporting lines to staff end on their unit's box; "H-V" places the children of every unit of the first level vertically.
			(boxes, connectors) = ChartParts(Generate(false, staff: "0"));
			Assert.Equal(new[] { "0:", "1:0", "3:0", "5:1", "7:0" }, boxes.Select(b => b["id"] + ":" + (b["parent"] == "null" ? "" : b["parent"])));
			Assert.Equal(new[] { "1>3", "5>1", "7>0" }, connectors.OrderBy(c => c));
			// The boxes carrying childrenPlacementType are exactly 1, 3 and 7, the ones whose
			// parent is the root box 0.
			Assert.Equal(new[] { "1", "3", "7" }, boxes.Where(b => b.ContainsKey("childrenPlacementType")).Select(b => b["id"]));
			var missing = Chart.GenerateItemChart(Day, "", "U9", "T1", false, "H-V", "1", Token);
			// An unknown root unit fails with a message rather than producing an empty chart.
			Assert.Equal((false, "Root Not Found"), (missing.success, missing.message.text));
		}

		[Fact]
		public void DownloadEmbedsPhotoThumbnailsAndThePdfScript()
		{
			string script = Generate(true);
			// Items does not depend on connectors, so the photo check works on the raw script.
			var images = Items(script).Where(b => b.ContainsKey("image")).Select(b => b["image"]).ToList();
			// Four boxes carry an image in download mode, where the non-download chart had a URL
			// only on E1's box.
			Assert.Equal(4, images.Count);
			foreach (string image in images)
			{
				Assert.StartsWith("data:image/png;base64,", image);
				string data = image.Substring("data:image/png;base64,".Length);
				using (var bitmap = new Bitmap(new MemoryStream(Convert.FromBase64String(data))))
					Assert.Equal((50, 60), (bitmap.Width, bitmap.Height));
			}
			// 22 is the length of "data:image/png;base64,"; pixel (25, 30) is the center of the 50
			// by 60 thumbnail and must keep the red fill of ann.png.
			using (var ann = new Bitmap(new MemoryStream(Convert.FromBase64String(images[0].Substring(22)))))
				Assert.Equal(Color.Red.ToArgb(), ann.GetPixel(25, 30).ToArgb());
			Assert.Contains("new PDFDocument(", script);

			// A photo that is no image fails the chart: Dan's in a unit reached by a reporting line, Cid's in a child unit.
			Insert("SFILECATALOG", new { FileName = "bad.png", FileData = new byte[] { 1, 2, 3 } });
			foreach (string employee in new[] { "E4", "E3" })
			{
				// The CASE gives bad.png to just this employee and empties every other picture,
				// E1's included, so a failure can only come from that one photo.
				Query("UPDATE PHRPA0001 SET Picture = CASE EmployeeID WHEN '" + employee + "' THEN 'bad.png' ELSE '' END");
				var failed = Chart.GenerateItemChart(Day, "", "U1", "T1", true, "H-V", "1", Token);
				// The employee id is the assertion message, showing which of the two runs did not
				// fail.
				Assert.False(failed.success, employee);
				Assert.NotEqual("", failed.message.text);
			}
		}
	}
}
