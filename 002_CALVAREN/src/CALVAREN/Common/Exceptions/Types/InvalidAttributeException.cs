/*
 * Rejects files that contain attributes other than the one they were built for.
 */
using System;
using System.Collections.Generic;
using CALVAREN.Common.Exceptions.Base;

namespace CALVAREN.Common.Exceptions.Types
{
    public sealed class InvalidAttributeException : CalvarenExceptionBase
    {
        /// <summary>
        /// Skips SetIdNumber and uses Int32.MaxValue as the Id, which the interface's int Id reads
        /// back as 2147483647.
        /// </summary>
        public InvalidAttributeException()
		{
            Id = Int32.MaxValue.ToString();
            ExcMessage = "File can not contain different attributes";
		}

        public InvalidAttributeException(string attribute, IEnumerable<string> values)
        {
            Id = Int32.MaxValue.ToString();
            ExcMessage = "This file was created for attribute: " + attribute + " and cannot contain other attributes. File values: " + string.Join(", ", values);
        }

    }
}
