/*
 * Sends either an in-memory byte array or a file on disk to the current ASP.NET response as a
 * download attachment with a randomised name. Both public overloads funnel into one private
 * method, which sets the headers, writes the body and then suppresses any further page output.
 */
using System.IO;
using System.Web;

internal sealed class HttpFileResponder
{
    internal static void SendFile(string contentType, string fileName, byte[] content)
    {
        SendFile(contentType, fileName, null, content);
    }

    internal static void SendFile(string contentType, string fileName, string filePath)
    {
        SendFile(contentType, fileName, filePath, null);
    }

    private static void SendFile(string contentType, string fileName, string filePath, byte[] content)
    {
        // Outside an HTTP request the call returns silently without sending anything.
        if (HttpContext.Current == null || HttpContext.Current.Response == null) { return; }

        var response = HttpContext.Current.Response;

        if (!response.IsClientConnected) { return; }

        response.ClearHeaders();

        response.ContentType = contentType;
        response.AppendHeader(
            @"content-disposition", string.Format(@"attachment; filename=""{0}""", MakeUniqueFileName(fileName))
        );

        // The byte-array overload passes a null path, so that call always takes the in-memory
        // branch below.
        if (filePath != null)
        {
            const int BufferSize = 65536;

            var buffer = new byte[BufferSize];

            using (
                var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read)
            )
            {
                // The length comes from the file size, so it is sent before any data is streamed.
                response.AppendHeader(@"content-length", stream.Length.ToString());

                int bytesRead;

                while ((bytesRead = stream.Read(buffer, 0, BufferSize)) > 0)
                {
                    // Stops reading once the client has gone, so the rest of the file is never
                    // written.
                    if (!response.IsClientConnected) { break; }

                    response.OutputStream.Write(buffer, 0, bytesRead);
                    // Flushing after each 64 KB chunk sends the data right away instead of holding
                    // the whole file in the response buffer.
                    response.Flush();
                }
            }
        }
        else
        {
            response.AppendHeader(@"content-length", content.Length.ToString());
            response.OutputStream.Write(content, 0, content.Length);
            response.Flush();
        }

        // Set after the body is written, so page output produced later in the request is not
        // appended to the file.
        response.SuppressContent = true;
    }

    private static string MakeUniqueFileName(string fileName)
    {
        // For "report.pdf" this gives "report_" followed by a random eight-character name with its
        // random extension replaced by ".pdf".
        return Path.GetFileNameWithoutExtension(fileName) + @"_" +
            Path.ChangeExtension(Path.GetRandomFileName(), Path.GetExtension(fileName));
    }
}
