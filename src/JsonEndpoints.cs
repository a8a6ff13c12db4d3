using System;

namespace GaldeVik
{
    /// <summary>
    ///     The addresses of a RenteDex site that the dialog calls.
    /// </summary>
    public static class JsonEndpoints
    {
        public static string GetHostNameInfoEndpoint(string siteUrl)
        {
            if (!siteUrl.Contains("://"))
            {
                siteUrl = "https://" + siteUrl;
            }
            return siteUrl.TrimEnd('/') + "/api/hostname";
        }

        public static string GetAuthorizationUrl(string hostName)
        {
            // The site sends the user to this localhost address after sign-in, which ends the dialog.
            return "https://" + hostName + "/login/authorize?redirect_uri=" +
                   Uri.EscapeDataString("http://localhost/");
        }
    }
}
