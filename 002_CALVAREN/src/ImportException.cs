/*
 * An exception that carries error text and a numeric code; the constructor sets the code to
 * 999999999, and SetErrorCode can replace it.
 */
using System;

/// <summary>
/// An error raised while importing
/// </summary>
internal sealed class ImportException : Exception, DataLoadException
{
	private string errorText;

	private int errorCode;

	public ImportException(string text)
	{
		SetErrorCode(999999999);
		SetErrorText(text);
	}

	public string GetErrorText() => errorText;

	public void SetErrorText(string value) => errorText = value;

	public int GetErrorCode() => errorCode;

	public void SetErrorCode(int value) => errorCode = value;
}
