/*
 * Sends a download to the current HTTP response, taking its bytes either from an in-memory array
 * or from a file read from disk. The two Output overloads each pass one source to WriteToResponse,
 * which uses the file path when it is not null and the byte array otherwise. The response is sent
 * as an attachment whose name is the given name plus a random suffix. Nothing is written when
 * there is no HTTP context or response, or when the client has already disconnected.
 */
using System.IO;
using System.Web;

namespace CALVAREN.ACT.Screen.Generate
{
   internal class WebReport
   {
      internal static void Output(string pContentType, string pOuputFilename, byte[] pByteDataToOutput)
      {
         WriteToResponse(pContentType, pOuputFilename, null, pByteDataToOutput);
      }

      internal static void Output(string pContentType, string pOuputFilename, string pFileLocationWithFilename)
      {
         WriteToResponse(pContentType, pOuputFilename, pFileLocationWithFilename, null);
      }

      /// <summary>
      /// The file path takes precedence; when it is null, pByteDataToOutput must not be null
      /// because its Length is read for the header.
      /// </summary>
      private static void WriteToResponse(string pContentType, string pOuputFilename, string pFileLocationWithFilename, byte[] pByteDataToOutput)
      {
         if (HttpContext.Current == null || HttpContext.Current.Response == null)
         {
            return;
         }

         HttpResponse response = HttpContext.Current.Response;
         if (!response.IsClientConnected)
         {
            return;
         }

         response.ClearHeaders();             // remove any extraneous headers
         response.ContentType = pContentType;

         // The filename offered to the browser comes from MakeUniqueFilename, so repeated
         // downloads of the same report get different names.
         response.AppendHeader("content-disposition", string.Format("attachment; filename=\"{0}\"", MakeUniqueFilename(pOuputFilename)));

         if (pFileLocationWithFilename != null)
         {
            const int lBuffer = 64 * 1024; // 64K blocks

            byte[] lBuffer_Out = new byte[lBuffer];

            using (FileStream lFS = new FileStream(pFileLocationWithFilename, FileMode.Open, FileAccess.Read))
            {
               // Content-length comes from the file size before any block is read, so the browser
               // knows the full size up front.
               response.AppendHeader("content-length", lFS.Length.ToString());
               while (true)
               {
                  int lReadCount;
                  if ((lReadCount = lFS.Read(lBuffer_Out, 0, lBuffer)) <= 0)
                  {
                     break;
                  }
                  // The connection is checked before each block, so copying stops as soon as the
                  // client goes away.
                  if (!response.IsClientConnected)
                  {
                     break;
                  }
                  response.OutputStream.Write(lBuffer_Out, 0, lReadCount);
                  // Each 64K block is flushed as it is written, so the file goes out block by
                  // block.
                  response.Flush();
               }
            }
         }
         else
         {
            response.AppendHeader("content-length", pByteDataToOutput.Length.ToString());
            response.OutputStream.Write(pByteDataToOutput, 0, pByteDataToOutput.Length);
            response.Flush();
         }

         // After the data has been written, SuppressContent stops any later page output from
         // reaching the client.
         response.SuppressContent = true;
      }

      private static string MakeUniqueFilename(string pToken)
      {
         string lFilename = pToken;

         // For "report.xlsx" this yields "report_" plus the random 8.3 name with its extension
         // replaced by ".xlsx", for example "report_k3j2h1g0.xlsx".
         return Path.GetFileNameWithoutExtension(lFilename) + "_" + Path.ChangeExtension(Path.GetRandomFileName(), Path.GetExtension(pToken));
      }
   }
}
