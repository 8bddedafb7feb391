// Stand-in for the Gartevik app's REST backend (not available here): the host, run from the command line or inside a test.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace GartevikApi
{
    /// <summary>
    /// dotnet run --project stubs/GartevikApi -- --urls http://127.0.0.1:5080, or in a test:
    /// using (var server = ApiServer.Start("http://127.0.0.1:0")) { ... server.Url ... server.State ... }.
    /// Only loopback addresses are served.
    /// </summary>
    public sealed class ApiServer : IDisposable
    {
        private readonly WebApplication _app;

        /// <summary>The in-memory data, for a test to read or to settle a payment request.</summary>
        public State State { get; }

        /// <summary>The address listened on (with the real port when port 0 was asked for), without a trailing slash.</summary>
        public string Url => _app.Urls.First().TrimEnd('/');

        private ApiServer(string[] args, string seedPath)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            var urls = (builder.Configuration["urls"] ?? "http://127.0.0.1:5080").Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            foreach (var url in urls.Where(u => !IsLoopback(u))) { throw new ArgumentException("Only a loopback address may be served: " + url); }
            builder.WebHost.UseUrls(urls);
            builder.Logging.SetMinimumLevel(LogLevel.Warning).AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);

            State = new State(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
            builder.Services.AddSingleton(State);
            _app = builder.Build();

            // One request at a time; "//token" (a base URL ending in "/") and a trailing "/" are
            // read as the plain route; text outside the grammar or JSON answers 400.
            _app.Use(async (c, next) =>
            {
                var path = Regex.Replace(c.Request.Path.Value ?? "/", "/{2,}", "/");
                c.Request.Path = path.Length > 1 ? path.TrimEnd('/') : path;
                await State.Gate.WaitAsync();
                try
                {
                    await next();
                }
                catch (Exception e) when (e is FormatException || e is JsonException)
                {
                    c.Response.StatusCode = 400;
                    await c.Response.WriteAsync(Json.Obj().Set("Message", e.Message).Text());
                }
                finally
                {
                    State.Gate.Release();
                }
            });
            _app.UseRouting();
            Endpoints.Map(_app);
        }

        /// <summary>Starts a server on the given loopback URL (port 0 picks a free port) and returns once it listens.</summary>
        public static ApiServer Start(string url, string seedPath = null)
        {
            var server = new ApiServer(new[] { "--urls", url }, seedPath);
            server._app.StartAsync().GetAwaiter().GetResult();
            return server;
        }

        public void Stop() => _app.StopAsync().GetAwaiter().GetResult();

        public void Dispose()
        {
            Stop();
            ((IDisposable)_app).Dispose();
        }

        private static bool IsLoopback(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri)) { return false; }
            var host = uri.Host.Trim('[', ']');
            return host.Equals("localhost", StringComparison.OrdinalIgnoreCase) || (IPAddress.TryParse(host, out var ip) && IPAddress.IsLoopback(ip));
        }

        public static void Main(string[] args)
        {
            using (var server = new ApiServer(args, null))
            {
                server._app.Run();
            }
        }
    }
}
