/*
 * Exception whose text combines a caller id and message; numeric ids also fill Id, and other ids
 * leave it 0.
 */
using CALVAREN.Service.Base.Exceptions.Interface;
using System;

namespace CALVAREN.Service.Base.Exceptions
{
    internal class CalvarenServiceException : Exception, ICalvarenException
    {
        public CalvarenServiceException(string id, string message)
        {
            // Must run before the text is built: "42" and "x" give Id 42 and "Id: 42, Message: x".
            HandleIdValue(ref id);

            Message = string.Concat("Id: " + id, ", Message: " + message);
        }

        public string Message { get; set; }
        public int Id { get; set; }

        private void HandleIdValue(ref string id)
        {
            if (!string.IsNullOrEmpty(id))
            {
                var result = int.TryParse(id, out int idResult);
                Id = result ? idResult : 0;
            }
            else
            {
                // Only the text changes; Id keeps its default 0.
                id = "NO ID SUPPLIED";
            }
        }
    }
}
