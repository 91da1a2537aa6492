/*
 * Declares a serializable exception with the four standard constructors, each passing its
 * arguments straight to System.Exception, including the protected serialization one.
 */
using System;
using System.Data.SqlClient;

[Serializable()]
public class ProcessingException3 : System.Exception {
    public ProcessingException3() {}

    public ProcessingException3(string message) : base(message) {}

    protected ProcessingException3(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {}

    public ProcessingException3(string message, System.Exception innerException) : base(message, innerException) {}
}
