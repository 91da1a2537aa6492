/*
 * Exception with caller-given text and a fixed Id, both settable afterwards.
 */
using CALVAREN.Service.Base.Exceptions.Interface;
using System;

namespace CALVAREN.Service.Base.Exceptions
{
    internal class AbwException : Exception, ICalvarenException
    {
        public AbwException(string message)
        {
            Id = -99999;
            Message = message;
        }

        /// <summary>
        /// Hides Exception.Message; the base class never receives this text.
        /// </summary>
        public string Message { get; set; }
        public int Id { get; set; }
    }
}
