/*
 * Checks the plain readers of the ORM business layer against rows that each test seeds itself:
 * parameter and catalogue lookups by key, date filtering of master data and relations, the rule
 * that drops an employee's position relations after a terminate or pension movement, and the cost
 * center lookup that walks up the unit tree.
 */
using System.Collections.Generic;
using System.Linq;
using SoldeVex.PriveBex.Data.Access;
using Xunit;

namespace SoldeVex.PriveBex.Business.ORM.Tests
{
	public class MasterDataTests : TestDb
	{
		[Fact]
		public void ParametersAndCataloguesAreReadByTheirKeys()
		{
			// The OTHER row must not come back when asking for a different key.
			Insert("PCMEPGENPARAM", new { Parameter = "HR_MOV_TYPE_TERMINATE", Value1 = "T1", Module = "ORM" });
			Insert("PCMEPGENPARAM", new { Parameter = "OTHER", Value1 = "X" });
			Insert("PCMEPORMOBJ", new { ObjectClass = "O", ObjectClassDescription = "Unit", Icon = "o.png" });
			Insert("PCMEPORMOBJ", new { ObjectClass = "P", ObjectClassDescription = "Position" });
			Insert("PCMEPORMOBJREL", new { ObjectClass = "O", RelationType = "002", RelationObjectClass = "P" });

			var parameter = Assert.Single(Orm.GetPCMEPGENPARAM("HR_MOV_TYPE_TERMINATE"));
			Assert.Equal("T1", parameter.Value1);
			Assert.Equal("o.png", Assert.Single(Orm.GetPhrcm0001("O")).Icon);
			// Without a class, every object class is returned.
			Assert.Equal(2, Orm.GetPhrcm0001().Count);
			Assert.Equal("P", Assert.Single(Orm.GetPhrcm0003()).RelationObjectClass);
		}

		[Fact]
		public void MasterDataOnADateLeavesOutOtherPeriods()
		{
			// The two names have separate periods, and only the 2024 one is expected on Day.
			Insert("PHRPA0001", new { EmployeeID = "E1", FullName = "Now", StartDate = "20240101", EndDate = "20241231" });
			Insert("PHRPA0001", new { EmployeeID = "E1", FullName = "Before", StartDate = "20200101", EndDate = "20231231" });
			Insert("PHRPA0002", new { EmployeeID = "E1", Position = "P1", StartDate = "20240101", EndDate = "20240615" });
			Insert("PHRPA0002", new { EmployeeID = "E2", Position = "P2", StartDate = "20240101", EndDate = "20240615" });
			// A1's one-day period and A2's start on the next day bracket Day: only A1 is expected.
			Insert("PHRRC0001", new { EmployeeID = "A1", FullName = "Applicant", StartDate = "20240615", EndDate = "20240615" });
			Insert("PHRRC0001", new { EmployeeID = "A2", StartDate = "20240616", EndDate = "99991231" });
			Insert("PHROM0004", new { ObjectID = "O1", CostCenter = "CC1", StartDate = "20240101", EndDate = "99991231" });
			Insert("PHROM0004", new { ObjectID = "O1", CostCenter = "OLD", StartDate = "20000101", EndDate = "20231231" });
			Insert("PHROM0006", new { ObjectID = "P1", Job = "J1", StartDate = "20240101", EndDate = "99991231" });
			Insert("PHROM0006", new { ObjectID = "P1", Job = "J0", StartDate = "20000101", EndDate = "20231231" });
			Insert("PHROM0001", new { ObjectID = "O1", ObjectClass = "O", ObjectDescription = "Sales", StartDate = "20240101", EndDate = "99991231" });
			Insert("PHROM0001", new { ObjectID = "P1", ObjectClass = "P", ObjectDescription = "Clerk", StartDate = "20240101", EndDate = "99991231" });
			// O2 starts in 2025, so it is missing from both object reads.
			Insert("PHROM0001", new { ObjectID = "O2", ObjectClass = "O", StartDate = "20250101", EndDate = "99991231" });

			Assert.Equal("Now", Assert.Single(Orm.GetPHRPA0001(Day)).FullName);
			Assert.Equal("E1", Assert.Single(Orm.GetPHRPA0002(Day, "P1")).EmployeeID);
			// An empty position returns every employee valid on Day.
			Assert.Equal(2, Orm.GetPHRPA0002(Day, "").Count);
			Assert.Equal("A1", Assert.Single(Orm.GetPHRRC0001(Day)).EmployeeID);
			Assert.Equal("CC1", Assert.Single(Orm.GetPhrom0004(Day, "O1")).CostCenter);
			Assert.Equal("J1", Assert.Single(Orm.GetPhrom0006(Day, "P1")).Job);
			Assert.Equal("Sales", Assert.Single(Orm.GetMdOrmObject(Day, "O", "")).ObjectDescription);
			Assert.Equal(new[] { "O1", "P1" }, Orm.GetMdOrmObject(Day).Select(o => o.ObjectID).OrderBy(x => x));
		}

		[Fact]
		public void StructurePathsAndRelationshipsOnADate()
		{
			Insert("PCMEPORMRELSTRPAT", new { RelationStructureCode = "ORG", ObjectClass = "O", RelationDirectory = "A", RelationType = "002", RelationObjectClass = "P" });
			Insert("PCMEPORMRELSTRPAT", new { RelationStructureCode = "OTHER", ObjectClass = "O" });
			Relate("O", "O1", "P", "P1");
			// P2's link starts in 2025 and so is left out of the dated reads.
			Relate("O", "O1", "P", "P2", start: "20250101");
			Relate("P", "P1", "E", "E1", type: "008");

			Assert.Equal("P", Assert.Single(Orm.GetRelStructurePath("ORG")).RelationObjectClass);
			var down = Orm.GetOrmRelationship(Day, "O", "A", "002", "P");
			Assert.Equal("P1", Assert.Single(down).RelationshipObject);
			Assert.Equal(4, Orm.GetOrmRelationship(Day).Count);
			var where = new List<WhereClause> { new WhereClause { FieldName = "ObjectID", Operator = WhereClauseOperator.Equal, TargetValue = "O1" } };
			// This overload has no date, so the two rows for O1 include the future link to P2.
			Assert.Equal(2, Orm.GetOrmRelationship(where).Count);
		}

		[Fact]
		public void EmployeeRelationshipsDropOnlyForTheEmployeeWithATerminateOrPensionMovement()
		{
			Insert("PCMEPGENPARAM", new { Parameter = "HR_MOV_TYPE_TERMINATE", Value1 = "TERM" });
			Insert("PCMEPGENPARAM", new { Parameter = "HR_MOV_TYPE_PENSION", Value1 = "PENS" });
			Relate("P", "P1", "E", "E1", type: "008");
			Relate("P", "P2", "E", "E2", type: "008");
			Insert("PHRPA0002", new { EmployeeID = "E1", MovementType = "HIRE", StartDate = "20000101", EndDate = "99991231" });
			// With only a HIRE movement, P1's link to E1 stays; the predicate checks that exactly
			// one returned row is P1's.
			Assert.Single(Orm.GetOrmRelationship(Day, "P", "A", "008", "E"), r => r.ObjectID == "P1");

			Insert("PHRPA0002", new { EmployeeID = "E1", MovementType = "TERM", StartDate = "20240601", EndDate = "99991231" });
			// The TERM movement of E1 removes P1's relation, leaving only P2.
			Assert.Equal("P2", Assert.Single(Orm.GetOrmRelationship(Day, "P", "A", "008", "E")).ObjectID);
			Assert.Equal("P2", Assert.Single(Orm.GetOrmRelationshipPeriode(Day, Day, "P", "A", "008", "E", "")).ObjectID);
			Assert.Equal("P2", Assert.Single(Orm.GetOrmRelationshipByPeriod(Day, Day, "P", "A", "008", "E", "")).ObjectID);
			// On 20240531, before the movement starts on 20240601, both relations are still
			// returned.
			Assert.Equal(2, Orm.GetOrmRelationship("20240531", "P", "A", "008", "E").Count);

			Query("UPDATE PHRPA0002 SET MovementType = 'PENS', EmployeeID = 'E2' WHERE MovementType = 'TERM'");
			// Moving the movement to E2 as PENS drops P2 instead of P1.
			Assert.Equal("P1", Assert.Single(Orm.GetOrmRelationship(Day, "P", "A", "008", "E")).ObjectID);

			// Without a terminate movement type, the pension rule still applies.
			Query("DELETE FROM PCMEPGENPARAM WHERE Parameter = 'HR_MOV_TYPE_TERMINATE'");
			Assert.Equal("P1", Assert.Single(Orm.GetOrmRelationship(Day, "P", "A", "008", "E")).ObjectID);
			Assert.Equal("P1", Assert.Single(Orm.GetOrmRelationshipPeriode(Day, Day, "P", "A", "008", "E", "")).ObjectID);
			Assert.Equal("P1", Assert.Single(Orm.GetOrmRelationshipByPeriod(Day, Day, "P", "A", "008", "E", "")).ObjectID);
		}

		[Fact]
		public void CostCenterWalksUpFromThePositionToTheFirstUnitThatHasOne()
		{
			// Here type 001 links P1 below MID and MID below TOP, forming the chain that the
			// lookup climbs.
			Relate("O", "TOP", "O", "MID", type: "001");
			Relate("O", "MID", "P", "P1", type: "001");
			Insert("PHROM0006", new { ObjectID = "P1", CostCenter = "", StartDate = "20000101", EndDate = "99991231" });
			Insert("PHROM0004", new { ObjectID = "MID", CostCenter = "", StartDate = "20000101", EndDate = "99991231" });
			Insert("PHROM0004", new { ObjectID = "TOP", CostCenter = "CC-TOP", StartDate = "20000101", EndDate = "99991231" });

			// P1 and MID have empty cost centers, so the search reaches TOP.
			Assert.Equal("CC-TOP", Orm.GetCostCenter("P1", "P", Day));
			// With the last argument true, no walk happens and P1's own empty value is returned.
			Assert.Equal("", Orm.GetCostCenter("P1", "P", Day, true));
			Query("UPDATE PHROM0006 SET CostCenter = 'CC-P1'");
			// Once P1 has its own cost center, it wins over its units'.
			Assert.Equal("CC-P1", Orm.GetCostCenter("P1", "P", Day));
		}
	}
}
