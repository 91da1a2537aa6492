/*
 * Exception exposing detail text and error code through DataLoadException's getters; the
 * constructor sets code -99999 and keeps the message only as detail text, not Exception.Message.
 */
using System;

namespace CALVAREN.ACT
{
	internal class ParsingException : Exception, DataLoadException
	{
		private string detailText;
		private int errorCode;

		public ParsingException(string message)
		{
			SetErrorCode(-99999);
			SetDetailText(message);
		}

		public string GetDetailText() => detailText;
		public void SetDetailText(string value) => detailText = value;
		public int GetErrorCode() => errorCode;
		public void SetErrorCode(int value) => errorCode = value;
	}
}
