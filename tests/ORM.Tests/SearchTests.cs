/*
 * Checks authorization, object search and the delete and tree validations on the TreeTests
 * organization, with a unit O3 and position P3 outside O1. The constructor lists O1 and O9 as one
 * comma-separated entry for class P on menu M1, and tests switch authorization on through
 * EnableAuthorization when they need it.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace SoldeVex.PriveBex.Business.ORM.Tests
{
	/// <summary>Authorisation, search and the delete and tree validations on the organization of TreeTests.</summary>
	public class SearchTests : TestDb
	{
		public SearchTests()
		{
			TreeTests.SeedOrganization();
			Insert("PHROM0001", new { ObjectID = "O3", ObjectClass = "O", ObjectDescription = "Elsewhere", StartDate = "20000101", EndDate = "99991231" });
			Insert("PHROM0001", new { ObjectID = "P3", ObjectClass = "P", ObjectDescription = "Clerk elsewhere", StartDate = "20000101", EndDate = "99991231" });
			Relate("O", "O3", "P", "P3", type: "002");
			Insert("SUSERAUTH", new { UserID = "U1", MenuID = "M1", ObjectClass = "P", FieldName = "ObjectID", Value = "O1,O9" });
		}

		private static void EnableAuthorization()
		{
			Insert("PCMEPAPPCONFIG", new { ConfigName = "SYSAUHTORIZATION", Active = "1", Value = "true" });
		}

		[Fact]
		public void AuthorizationIsEverythingUntilEnabledThenTheListedObjects()
		{
			// Until the config row exists, authorization is a single "*" entry that allows
			// everything.
			Assert.Equal("*", Assert.Single(Orm.GetORMAutorization("P", "M1", Token))["ObjectID"]);
			EnableAuthorization();
			// The comma list of the entry comes back as one row per object.
			Assert.Equal(new[] { "O1", "O9" }, Orm.GetORMAutorization("P", "M1", Token).Select(a => a["ObjectID"]));
			Assert.Empty(Orm.GetORMAutorization("O", "M1", Token));
			Insert("SUSERAUTH", new { UserID = "U1", MenuID = "M1", ObjectClass = "O", FieldName = "Other", Value = "x" });
			// An entry for class O on another field, not ObjectID, counts as unrestricted.
			Assert.Equal("*", Assert.Single(Orm.GetORMAutorization("O", "M1", Token))["ObjectID"]);

			var auth = Orm.GetORMAutorization("P", "M1", Token);
			bool stop = false;
			// stop is passed by reference and reset before each call so no earlier result carries
			// over.
			Assert.True(Orm.CekORMAuth(Day, "99991231", auth, new Dictionary<string, object> { { "ObjectID", "P2" }, { "ObjectClass", "P" } }, "O-P", ref stop));
			stop = false;
			// P3 hangs under O3, which neither O1 nor O9 reaches.
			Assert.False(Orm.CekORMAuth(Day, "99991231", auth, new Dictionary<string, object> { { "ObjectID", "P3" }, { "ObjectClass", "P" } }, "O-P", ref stop));
			// An entry after a non-matching one is still compared with the object itself.
			stop = false;
			var listed = new List<Dictionary<string, object>> { new Dictionary<string, object> { { "ObjectID", "O9" } }, new Dictionary<string, object> { { "ObjectID", "P3" } } };
			Assert.True(Orm.CekORMAuth(Day, "99991231", listed, new Dictionary<string, object> { { "ObjectID", "P3" }, { "ObjectClass", "P" } }, "O-P", ref stop));
		}

		[Fact]
		public void SearchKeepsAuthorizedObjectsAndPagesAfterCounting()
		{
			EnableAuthorization();
			// P3 left the listed unit O1 in 2022; P4 ended there in 2022.
			Relate("O", "O1", "P", "P3", type: "002", end: "20221231");
			Insert("PHROM0001", new { ObjectID = "P4", ObjectClass = "P", ObjectDescription = "Clerk retired", StartDate = "20000101", EndDate = "20221231" });
			Relate("O", "O1", "P", "P4", type: "002", end: "20221231");
			// P3's and P4's links to O1 ended in 2022, so for 2025 only P2 is kept among the Clerk
			// matches.
			var result = Orm.SearchByObject("20250101", "20251231", "", "P", "P", "Clerk", "", "M1", "O-P", "1", "0", "10", Token);
			Assert.Equal(new[] { "P2" }, ((List<Dictionary<string, object>>)result.data).Select(r => r["ObjectID"]));

			result = Orm.SearchByObject("20250101", "20251231", "P", "P", "P", "", "", "M1", "O-P", "1", "1", "1", Token);
			// The total of 2 is counted before the one-row page is cut, which then holds P2.
			Assert.Equal(2, result.totalRecords);
			Assert.Equal("P2", Assert.Single((List<Dictionary<string, object>>)result.data)["ObjectID"]);

			Insert("SUSERAUTH", new { UserID = "U1", MenuID = "M1", ObjectClass = "O", FieldName = "ObjectID", Value = "O1" });
			result = Orm.SearchByObject("20250101", "20251231", "", "O", "O", "", "", "M1", "O-O", "1", "0", "10", Token);
			// Adding an O1 entry for class O returns O1 together with O2.
			Assert.Equal(new[] { "O1", "O2" }, ((List<Dictionary<string, object>>)result.data).Select(r => r["ObjectID"]));
		}

		[Fact]
		public void SearchValidationReturnsThePageAndTheListOfKeptIds()
		{
			EnableAuthorization();
			var data = new List<Dictionary<string, object>>();
			string ids = "";
			var result = Orm.SearchByObjectValidation("20000101", "99991231", "", "P", "P", "", "", "M1", "O-P", "1", "0", "1", Token, ref data, ref ids);
			Assert.Equal(2, result.totalRecords);
			Assert.Single(data);
			// The id list holds every kept object, while data holds only the one-row page.
			Assert.Equal("P1,P2", ids);

			ids = "";
			Orm.SearchByObjectValidation("20000101", "99991231", "", "P", "P", "Clerk e", "", "M1", "O-P", "1", "0", "10", Token, ref data, ref ids);
			// "Clerk e" matches only P3, which authorization removes, leaving the list empty.
			Assert.Equal("", ids);

			Insert("PHROM0001", new { ObjectID = "P5", ObjectClass = "P", ObjectDescription = "New", StartDate = "20240301", EndDate = "99991231" });
			Relate("O", "O1", "P", "P5", type: "002", start: "20240301");
			ids = "";
			Orm.SearchByObjectValidation("20240101", "20241231", "", "P", "P", "", "", "M1", "O-P", "1", "0", "10", Token, ref data, ref ids);
			// For the 2024 window, the list holds only P5, the position added on 20240301.
			Assert.Equal("P5", ids);
		}

		[Fact]
		public void DeleteAndTreeValidationRefuseObjectsWithChildrenOrEmployeesBelow()
		{
			Insert("SMESSAGE", new { MessageID = "OM0004", LangId = "EN", MessageText = "Object still has relations" });
			Insert("SMESSAGE", new { MessageID = "OM0003", LangId = "EN", MessageText = "An employee stands below" });

			var delete = Orm.DeleteObjectRelationValidation("O1", "O", Token);
			Assert.False(delete.success);
			Assert.Equal("Object still has relations", delete.message.text);
			// A position with no relations below it may be deleted.
			Assert.True(Orm.DeleteObjectRelationValidation("P2", "P", Token).success);

			var tree = Orm.ValidasiObjectTree("O1", "O", Token);
			Assert.False(tree.success);
			Assert.Equal("An employee stands below", tree.message.text);
			// O3 passes the tree check, as no employee stands below its position P3.
			Assert.True(Orm.ValidasiObjectTree("O3", "O", Token).success);
		}
	}
}
