/*
 * Declares a sealed, serializable exception type whose three constructors hand their arguments
 * unchanged to ProcessingExceptionBase.
 */
using System;

[global::System.Serializable]
public sealed class ProcessingException2 : ProcessingExceptionBase
{
	public ProcessingException2()
	{
	}
	public ProcessingException2(string message) : base(message)
	{
	}
	public ProcessingException2(string message, Exception innerException) : base(message, innerException)
	{
	}
}
