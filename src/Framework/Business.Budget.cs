using System;
using System.Collections.Generic;

namespace SoldeVex.PriveBex.Business.Budget
{
	public class MPP
	{
		public IEnumerable<Dictionary<string, object>> MPPHeadCount(string keyDate, string objectClass, string objectID) { throw new NotImplementedException(); }
		public IEnumerable<Dictionary<string, object>> MPPVacant(string keyDate, string objectClass, string objectID) { throw new NotImplementedException(); }
		public IEnumerable<Dictionary<string, object>> MPPDraftVacant(string keyDate, string objectClass, string objectID) { throw new NotImplementedException(); }
	}
}
