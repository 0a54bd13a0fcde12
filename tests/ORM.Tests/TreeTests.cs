/*
 * Checks the ORM tree queries against a small organization that is seeded again before each test,
 * after the base constructor has emptied the tables. The seed holds a session for Token, general
 * parameters, the classes O, P and E, and an ORG relation structure allowing O→O (001), O→P (002)
 * and P→E (003). It also adds the objects with their two-way relations, employee E1 holding P1,
 * and jobs and cost centers. The tests call ORM.Instance for key-date trees, period trees, roots
 * found without an object ID, and context menus. They read child order, icons, leaf and vacancy
 * flags, jobs and cost centers from the returned nodes.
 */
using System.Linq;
using Xunit;

namespace SoldeVex.PriveBex.Business.ORM.Tests
{
	/// <summary>Unit O1 with head position P1 (held by E1), position P2 (vacant) and sub-unit O2.</summary>
	public class TreeTests : TestDb
	{
		public TreeTests()
		{
			SeedOrganization();
		}

		/// <summary>
		/// P1 is the only head position (PositionHead "1") and the only occupied one. P2 has a job
		/// but no cost center, and only O1 has a unit cost center.
		/// </summary>
		internal static void SeedOrganization()
		{
			Insert("SUSERSESSION", new { Token, UserID = "U1", LangId = "EN" });
			// The TERM movement code set here is the one
			// PeriodTreeDropsTheHolderOfATerminatedEmployee inserts later to end E1's assignment.
			Insert("PCMEPGENPARAM", new { Parameter = "HR_MOV_TYPE_TERMINATE", Value1 = "TERM" });
			Insert("PCMEPGENPARAM", new { Parameter = "HR_MOV_TYPE_PENSION", Value1 = "PENS" });
			Insert("PCMEPGENPARAM", new { Parameter = "OCCUPIEDRANGEDAYFROMVACANT", Value1 = "0" });
			Insert("PCMEPGENPARAM", new { Parameter = "EMPSTATTERMINATECODE", Value1 = "3" });
			Insert("PCMEPORMOBJ", new { ObjectClass = "O", ObjectClassDescription = "Unit", Icon = "o-icon" });
			Insert("PCMEPORMOBJ", new { ObjectClass = "P", ObjectClassDescription = "Position", Icon = "p-icon", IconHead = "head-icon" });
			Insert("PCMEPORMOBJ", new { ObjectClass = "E", ObjectClassDescription = "Employee", Icon = "e-icon" });
			Insert("PCMEPORMRELSTRPAT", new { RelationStructureCode = "ORG", ObjectClass = "O", RelationDirectory = "A", RelationType = "001", RelationObjectClass = "O" });
			Insert("PCMEPORMRELSTRPAT", new { RelationStructureCode = "ORG", ObjectClass = "O", RelationDirectory = "A", RelationType = "002", RelationObjectClass = "P" });
			Insert("PCMEPORMRELSTRPAT", new { RelationStructureCode = "ORG", ObjectClass = "P", RelationDirectory = "A", RelationType = "003", RelationObjectClass = "E" });
			foreach (var o in new[] { new { Id = "O1", Class = "O", Name = "Head Office", Head = "0" }, new { Id = "O2", Class = "O", Name = "Branch", Head = "0" },
				new { Id = "P1", Class = "P", Name = "Director", Head = "1" }, new { Id = "P2", Class = "P", Name = "Clerk", Head = "0" } })
				Insert("PHROM0001", new { ObjectID = o.Id, ObjectClass = o.Class, ObjectDescription = o.Name, PositionHead = o.Head, StartDate = "20000101", EndDate = "99991231" });
			// The relations are inserted in the order O2, P2, P1. The key-date test still expects
			// P1, P2, O2, so that order comes from the ORM and not from row order.
			Relate("O", "O1", "O", "O2", type: "001");
			Relate("O", "O1", "P", "P2", type: "002");
			Relate("O", "O1", "P", "P1", type: "002");
			Relate("P", "P1", "E", "E1", type: "003");
			// With this name, the holder node's text is expected to read "E1 - Ann".
			Insert("PHRPA0001", new { EmployeeID = "E1", FullName = "Ann", StartDate = "20000101", EndDate = "99991231" });
			Insert("PHRPA0002", new { EmployeeID = "E1", Position = "P1", EmployeeStatus = "1", MovementType = "HIRE", StartDate = "20000101", EndDate = "99991231" });
			Insert("PHROM0004", new { ObjectID = "O1", CostCenter = "CC-O1", StartDate = "20000101", EndDate = "99991231" });
			Insert("PHROM0006", new { ObjectID = "P1", CostCenter = "CC-P1", Job = "J-DIR", StartDate = "20000101", EndDate = "99991231" });
			Insert("PHROM0006", new { ObjectID = "P2", Job = "J-CLK", StartDate = "20000101", EndDate = "99991231" });
		}

		[Fact]
		public void KeyDateTreeListsTheHeadPositionFirstWithVacancyJobAndCostCenter()
		{
			string error = "";
			var root = Assert.Single(Orm.GetObjectORM("O", "O1", "ORG", Day, "", Token, ref error));
			Assert.Equal("o-icon", root.iconCls);
			// The head position comes first, then the other position, then the sub-unit.
			Assert.Equal(new[] { "P1", "P2", "O2" }, root.children.Select(c => c.ObjectId));
			var head = root.children[0];
			Assert.True(head.IsHeadPosition);
			Assert.Equal("head-icon", head.iconCls);
			// P1 has E1 below it through relation 003, so it is not a leaf. P2 has nothing below
			// it, so it is a leaf and vacant.
			Assert.False(head.leaf);
			Assert.False(head.IsVacant);
			Assert.Equal("J-DIR", head.Job);
			Assert.Equal("CC-P1", head.CostCenter);
			var clerk = root.children[1];
			Assert.Equal("p-icon", clerk.iconCls);
			Assert.True(clerk.leaf);
			Assert.True(clerk.IsVacant);
			// O2 has no PHROM0004 row of its own, yet it is expected to show O1's cost center.
			Assert.Equal("CC-O1", root.children[2].CostCenter);
			// With an empty key date, P1 is still reported as occupied.
			Assert.False(Orm.GetObjectORM("O", "O1", "ORG", "", "", Token, ref error)[0].children[0].IsVacant);

			var holder = Assert.Single(Assert.Single(Orm.GetObjectORM("P", "P1", "ORG", Day, "", Token, ref error)).children);
			Assert.Equal("E1 - Ann", holder.Text);
			Assert.Equal("e-icon", holder.iconCls);
			Assert.Equal("", error);

			// An unknown structure code gives an empty list and some error text. An unknown token
			// gives the exact text "Session Expired".
			Assert.Empty(Orm.GetObjectORM("O", "O1", "NONE", Day, "", Token, ref error));
			Assert.NotEqual("", error);
			Assert.Empty(Orm.GetObjectORM("O", "O1", "ORG", Day, "", "unknown", ref error));
			Assert.Equal("Session Expired", error);
		}

		[Fact]
		public void RootsWithoutAnObjectCarryTheirOwnCostCenter()
		{
			// An empty object ID with class O is expected to return the top unit O1 together with
			// its own PHROM0004 cost center.
			var top = Assert.Single(Orm.GetRelObjectTreeAsync("", "O", "ORG", Day, Token));
			Assert.Equal("O1", top.ObjectId);
			Assert.Equal("CC-O1", top.CostCenter);
		}

		[Fact]
		public void PeriodTreesListTheChildrenLinkedInThePeriod()
		{
			// P3 is linked only from 20250101, so it falls outside the 2024 period. It is expected
			// to appear once the period reaches 20251231.
			Relate("O", "O1", "P", "P3", type: "002", start: "20250101");
			Insert("PHROM0001", new { ObjectID = "P3", ObjectClass = "P", ObjectDescription = "Later", StartDate = "20250101", EndDate = "99991231" });
			string error = "";
			var periode = Assert.Single(Orm.GetObjectORMPeriode("O", "O1", "ORG", "20240101", "20241231", Token, ref error));
			// The Periode variant is expected in the order O2, P1, P2. The ByPeriod result is
			// sorted before comparing, so its order is not pinned.
			Assert.Equal(new[] { "O2", "P1", "P2" }, periode.children.Select(c => c.ObjectId));
			Assert.Equal("J-DIR", periode.children.Single(c => c.ObjectId == "P1").Job);
			var byPeriod = Assert.Single(Orm.GetObjectORMByPeriod("O", "O1", "ORG", "20240101", "20241231", Token, ref error));
			Assert.Equal(new[] { "O2", "P1", "P2" }, byPeriod.children.Select(c => c.ObjectId).OrderBy(x => x));
			Assert.Equal("", error);
			Assert.Contains("P3", Orm.GetObjectORMByPeriod("O", "O1", "ORG", "20240101", "20251231", Token, ref error)[0].children.Select(c => c.ObjectId));

			Assert.Equal("O1", Assert.Single(Orm.GetRelObjectTreeAsyncPeriode("", "O", "ORG", "20240101", "20241231", Token)).ObjectId);
			Assert.Equal("O1", Assert.Single(Orm.GetRelObjectTreeAsyncByPeriod("", "O", "ORG", "20240101", "20241231", Token)).ObjectId);
		}

		[Fact]
		public void PeriodTreeDropsTheHolderOfATerminatedEmployee()
		{
			string error = "";
			Assert.Single(Orm.GetObjectORMByPeriod("P", "P1", "ORG", Day, Day, Token, ref error)[0].children);
			// A TERM movement from 20240601 precedes Day (20240615), so E1 no longer counts as
			// holding P1 on that date.
			Insert("PHRPA0002", new { EmployeeID = "E1", MovementType = "TERM", StartDate = "20240601", EndDate = "99991231" });
			Assert.Empty(Orm.GetObjectORMByPeriod("P", "P1", "ORG", Day, Day, Token, ref error)[0].children);
		}

		[Fact]
		public void ContextMenuOffersTheClassesAllowedBelow()
		{
			// The menu text is built from the description of the allowed child class, here
			// "Position". Even though a P→E row exists, P is expected to give no items.
			Insert("PCMEPORMOBJREL", new { ObjectClass = "O", RelationType = "002", RelationObjectClass = "P" });
			Insert("PCMEPORMOBJREL", new { ObjectClass = "P", RelationType = "003", RelationObjectClass = "E" });
			var item = Assert.Single(Orm.GetContextMenuData("O"));
			Assert.Equal("Add Position Below", item.Text);
			Assert.Empty(Orm.GetContextMenuData("P"));
		}
	}
}
