/*
 * Checks the manpower planning reads on the TreeTests organization with a held position P4 in O2
 * and two draft vacancies in O1. The tests cover the lazy tree with per-unit counts, the child
 * rows with icon, leaf flag and cost center, the vacancy decision for one position, and the SQL
 * reads that sum a unit with its descendants.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace SoldeVex.PriveBex.Business.ORM.Tests
{
	/// <summary>The organization of TreeTests, with a held position P4 in sub-unit O2 and two draft vacancies in O1.</summary>
	public class MppTests : TestDb
	{
		public MppTests()
		{
			TreeTests.SeedOrganization();
			Insert("PHROM0001", new { ObjectID = "P4", ObjectClass = "P", ObjectDescription = "Teller", StartDate = "20000101", EndDate = "99991231" });
			Relate("O", "O2", "P", "P4", type: "002");
			// In this seed, P4 is tied to its holder with type 003, the same relation type that
			// the vacancy check below reads.
			Relate("P", "P4", "E", "E4", type: "003");
			Insert("PHRBUMPPADDVACANCY", new { Organization = "O1", Sequence = "1" });
			Insert("PHRBUMPPADDVACANCY", new { Organization = "O1", Sequence = "2" });
		}

		[Fact]
		public void MppTreeCountsHoldersVacanciesAndDraftVacancies()
		{
			string error = "";
			var root = Assert.Single(Orm.GetObjectORMMPP("O", "O1", "ORG", Day, "", Token, ref error));
			// O1 counts one holder, one vacant position and the two draft rows.
			Assert.Equal(("1", "1", "2"), (root.HeadCount, root.CountVacant, root.DraftVacant));
			var unit = Assert.Single(root.children);
			Assert.Equal("O2", unit.ObjectId);
			Assert.Equal(("1", "0", "0"), (unit.HeadCount, unit.CountVacant, unit.DraftVacant));
			Assert.Equal("", error);

			// An unknown token returns nothing and sets the error text.
			Assert.Empty(Orm.GetObjectORMMPP("O", "O1", "ORG", Day, "", "unknown", ref error));
			Assert.Equal("Session Expired", error);
		}

		[Fact]
		public void MppChildrenCarryCountsIconsLeafFlagAndCostCenter()
		{
			var child = Assert.Single(Orm.GetRelObjectTreeAsyncMPP("O1", "O", "ORG", Day, Token));
			Assert.Equal(("O2", "o-icon", "CC-O1", false), (child.ObjectId, child.iconCls, child.CostCenter, child.leaf));

			// A position whose holder has a terminated status is vacant.
			var paths = Orm.GetRelStructurePath("ORG").Where(p => p.RelationDirectory == "A").ToList();
			var positions = new List<OrmObjectMPP> { new OrmObjectMPP { ObjectID = "P1", ObjectClass = "P", StartDate = "20000101", EndDate = "99991231" } };
			// Rebuilds the inputs of GetNextRelObjectAsyncMPP for position P1 under O1 on Day and
			// returns its vacancy flag.
			bool Vacant() => Assert.Single(ORM.GetNextRelObjectAsyncMPP(paths, Orm.GetOrmRelationship(Day), Orm.GetOrmRelationship(Day, "O", "A", "002", "P"), Orm.GetOrmRelationship(Day, "P", "A", "003", "E"),
				positions, Orm.GetPhrcm0001(), new ObjectTreeMPP { ObjectId = "O1", ObjectType = "O" }, Day)).IsVacant;
			Assert.False(Vacant());
			// Giving every employee status '3' makes P1's holder no longer count.
			Query("UPDATE PHRPA0002 SET EmployeeStatus = '3'");
			Assert.True(Vacant());
		}

		[Fact]
		public void MppSqlSumsTheUnitAndItsDescendants()
		{
			var units = Orm.GetMdOrmObjectMPP(Day, "O", "O1").OrderBy(u => u.ObjectID).ToList();
			Assert.Equal(new[] { "O1", "O2" }, units.Select(u => u.ObjectID));
			Assert.Equal(("Head Office", "1", "2", "2"), (units[0].ObjectDescription, units[0].HeadCountVacant, units[0].Vacant, units[0].DraftVacant));
			Assert.Equal(("1", "1", "0"), (units[1].HeadCountVacant, units[1].Vacant, units[1].DraftVacant));

			var total = Assert.Single(Orm.GetMdOrmRootObjectMPP(Day, "O", "O1"));
			// The root total adds O2 to O1: 1+1 held, 2+1 vacant and 2+0 drafts give 2, 3 and 2.
			Assert.Equal(("O1", "Head Office", "2", "3", "2"), (total.ObjectID, total.ObjectDescription, total.HeadCountVacant, total.Vacant, total.DraftVacant));
		}
	}
}
