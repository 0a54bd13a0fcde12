using System;
using System.Collections;

namespace SoldeVex.PriveBex.Core.Application.Message
{
	public enum MessageType
	{
		MsgError,
		MsgWarning
	}

	public class SolreraMessage
	{
		public string id { get; set; }
		public string text { get; set; }
		public MessageType type { get; set; }
	}

	public class SolreraResult
	{
		public bool success { get; set; }
		public SolreraMessage message { get; set; } = new SolreraMessage();
		public object data { get; set; }
		public int totalRecords { get; set; }
	}

	public class UploadResult
	{
		public ArrayList data { get; set; }
		public int totalError { get; set; }
		public int totalSucces { get; set; }
		public int totalWarning { get; set; }
		public SolreraMessage message { get; set; }
	}

	public static class GetMessage
	{
		public static SolreraMessage Get(string messageCode, string langId) { throw new NotImplementedException(); }
		public static SolreraMessage GetMessageWithParam(string messageCode, string langId, string param) { throw new NotImplementedException(); }
	}
}
