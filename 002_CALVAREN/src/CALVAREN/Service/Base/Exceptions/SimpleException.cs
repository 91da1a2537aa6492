/*
 * Exception holding caller text in its own Message, which hides Exception.Message, with a fixed
 * Id; both settable.
 */
using CALVAREN.Service.Base.Exceptions.Interface;
using System;

namespace CALVAREN.Service.Base.Exceptions
{
    internal class SimpleException : Exception, ICalvarenException
    {
        public SimpleException(string message)
        {
            Id = 999999999;
            Message = message;
        }

        public string Message { get; set; }
        public int Id { get; set; }

    }
}
