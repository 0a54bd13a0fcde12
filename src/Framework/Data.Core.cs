using System;

namespace SoldeVex.PriveBex.Data.Core
{
	public class UserData
	{
		public string LangId { get; set; }
		public static UserData GetByToken(string token) { throw new NotImplementedException(); }
	}
}
