/*
 * Carries a ready-made message unchanged, with Id fixed to the text of Int32.MaxValue instead of a
 * record id.
 */
using CALVAREN.Common.Exceptions.Base;
using System;

namespace CALVAREN.Common.Exceptions.Types
{
    public sealed class SimpleException : CalvarenExceptionBase
    {
        public SimpleException(string message)
        {
            Id = Int32.MaxValue.ToString();
            ExcMessage = message;
        }
    }
}
