// A stand-in for a RenteDex site: it serves only what the sign-in dialog calls, the host-name look-up,
// the sign-in page and the sign-up page.
using System;
using System.Net;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace RenteDexSite
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            WebApplication app = WebApplication.Create(args);

            app.MapGet("/api/hostname", (HttpRequest request) =>
                Results.Json(new { CanonicalHostName = request.Host.Value.ToLowerInvariant() }, new JsonSerializerOptions()));

            app.MapGet("/login/authorize", (string redirect_uri) => Results.Content(
                "<html><body><h1>Sign in</h1><form method=\"post\" action=\"/login/authorize\">" +
                "<input type=\"hidden\" name=\"redirect_uri\" value=\"" + WebUtility.HtmlEncode(redirect_uri) + "\" />" +
                "<button type=\"submit\">Sign in</button></form>" +
                "<p><a href=\"/login/signup\">Sign up</a></p></body></html>", "text/html"));

            app.MapPost("/login/authorize", async (HttpRequest request) =>
            {
                IFormCollection form = await request.ReadFormAsync();
                return Results.Redirect(form["redirect_uri"] + "?code=" + Guid.NewGuid().ToString("N"));
            });

            app.MapGet("/login/signup", () =>
                Results.Content("<html><body><h1>Sign up</h1><p>Create a RenteDex account.</p></body></html>", "text/html"));

            app.Run();
        }
    }
}
