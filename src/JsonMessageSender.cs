using System;
using System.Net;
using System.Text;

namespace GaldeVik
{
    /// <summary>
    ///     Sends JSON requests to a RenteDex site.
    /// </summary>
    public static class JsonMessageSender
    {
        public static bool SendJsonGetRequest(string url, out string result)
        {
            result = null;
            try
            {
                using (var client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    client.Headers[HttpRequestHeader.Accept] = "application/json";
                    result = client.DownloadString(url);
                    return true;
                }
            }
            catch (Exception)
            {
                // An error status, an unreachable host or a malformed address: the caller runs on a
                // worker thread, where an uncaught exception would end the process.
                return false;
            }
        }
    }
}
