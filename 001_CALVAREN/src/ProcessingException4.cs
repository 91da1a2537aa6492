/*
 * Defines a serializable exception derived from EncodingException, passing message and inner
 * exception through to its base.
 */
using System;

[Serializable]
public class ProcessingException4 : EncodingException {
	public ProcessingException4() { }
	public ProcessingException4(string message) : base(message) { }
	public ProcessingException4(string message, Exception innerException) : base(message, innerException) { }
}
