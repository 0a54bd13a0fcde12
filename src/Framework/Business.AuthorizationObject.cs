using System;
using System.Collections.Generic;

namespace SoldeVex.PriveBex.Business.AuthorizationObject
{
	public class AuthObject
	{
		public List<Dictionary<string, object>> ListObjectAuth(string menuID, string token) { throw new NotImplementedException(); }
	}
}
