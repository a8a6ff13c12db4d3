/*
 * These tests run JsonEndpoints and JsonMessageSender against a throwaway HttpListener on a free
 * loopback port, then parse the replies with Json.NET into HostNameResponse. FreePort picks a
 * port, StartSite answers one request on a background thread, and each test disposes the listener
 * once its request has returned. The tests cover four cases: a good reply yields the canonical
 * host name; error statuses, refused connections and malformed addresses give false; an HTML page
 * with status 200 passes the sender but fails to deserialize; and the address-building rules hold.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GaldeVik.RenteDexResponses;
using Newtonsoft.Json;
using Xunit;

namespace GaldeVik.Tests
{
    public class LoginFormSiteTests
    {
        private static int FreePort()
        {
            // Binding to port 0 lets the operating system choose an unused port. The listener is
            // stopped before returning so that HttpListener can bind that same port.
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            int port = ((IPEndPoint) socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }

        // A site on 127.0.0.1 that answers one request: status and body at /api/hostname, 404 elsewhere.
        private static HttpListener StartSite(int port, int status, string body)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            // The thread serves a single request and then ends, so each request in a test needs
            // its own StartSite call.
            new Thread(() =>
            {
                HttpListenerContext context = listener.GetContext();
                context.Response.StatusCode = context.Request.Url.AbsolutePath == "/api/hostname" ? status : 404;
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }).Start();
            return listener;
        }

        [Fact]
        public void SiteCheckReadsTheCanonicalHostName()
        {
            int port = FreePort();
            string result;
            using (StartSite(port, 200, "{\"CanonicalHostName\":\"site.example:5001\"}"))
            {
                Assert.True(JsonMessageSender.SendJsonGetRequest(
                    JsonEndpoints.GetHostNameInfoEndpoint("http://127.0.0.1:" + port + "/"), out result));
            }
            Assert.Equal("site.example:5001", JsonConvert.DeserializeObject<HostNameResponse>(result).CanonicalHostName);
        }

        [Fact]
        public void FailedRequestsGiveFalseAndHtmlRepliesFailToDeserialize()
        {
            int port = FreePort();
            string url = "http://127.0.0.1:" + port + "/api/hostname";
            string result;
            using (StartSite(port, 404, "missing"))
            {
                Assert.False(JsonMessageSender.SendJsonGetRequest(url, out result));
            }
            Assert.Null(result);
            // Nothing listens on this new port, so the connection fails and the sender turns the
            // exception into false.
            Assert.False(JsonMessageSender.SendJsonGetRequest("http://127.0.0.1:" + FreePort() + "/api/hostname", out result));
            Assert.False(JsonMessageSender.SendJsonGetRequest("not a url", out result));

            // The port is reused with a new listener. A 200 reply counts as success however odd
            // its body, and the parse then fails at the leading '<'.
            using (StartSite(port, 200, "<html><body>Down for maintenance</body></html>"))
            {
                Assert.True(JsonMessageSender.SendJsonGetRequest(url, out result));
            }
            Assert.Throws<JsonReaderException>(() => JsonConvert.DeserializeObject<HostNameResponse>(result));
        }

        [Fact]
        public void AddressRules()
        {
            Assert.Equal("https://site.example/api/hostname", JsonEndpoints.GetHostNameInfoEndpoint("site.example"));

            string authorization = JsonEndpoints.GetAuthorizationUrl("site.example:5001");
            Assert.StartsWith("https://site.example:5001/login/authorize?redirect_uri=", authorization);
            Assert.False(authorization.StartsWith("http://localhost"));
            string redirect = authorization.Substring(authorization.IndexOf("redirect_uri=") + "redirect_uri=".Length);
            Assert.StartsWith("http://localhost", Uri.UnescapeDataString(redirect));
        }
    }
}
