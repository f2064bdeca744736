/*
 * Downloads a URL into a file synchronously and reports the outcome as a boolean instead of
 * throwing.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using TorneLor.io;
using System.IO;
using TorneLor.utility;

namespace FidoUniversal.utility
{
    public class HttpClientUtility
    {

        public static bool DownloadFile(string url, AFile destination)
        {

            bool successful = false;

            try
            {

                // Wait blocks until the continuation ends. A failed request, a non-success status
                // raised by EnsureSuccessStatusCode, or a file error surfaces at Wait and is
                // caught below, which gives false.
                new HttpClient().GetAsync(url).ContinueWith(
                   (Task<HttpResponseMessage> requestTask) =>
                        {
                            HttpResponseMessage requestResult = requestTask.Result;

                            // Check that response was successful or throw exception 
                            requestResult.EnsureSuccessStatusCode();

                            Stream outStream = null;

                            // The finally block flushes and disposes the output stream even when
                            // the copy throws.
                            try
                            {
                                outStream = destination.OpenFile(true);

                                MonitorUtility.doSync(requestResult.Content.CopyToAsync(outStream));
                            }
                            finally
                            {
                                if (outStream != null)
                                {
                                    outStream.Flush();
                                    outStream.Dispose();
                                }
                            }

                        }).Wait();

                // Reached only when the wait completed without an exception.
                successful = true;

            }
            catch (Exception)
            {
                successful = false;
            }

            return successful;
        }

    }
}
