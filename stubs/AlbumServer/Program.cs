// Stand-in for the photo-album app's servers (album API, media/config host, cloud bucket), written from the app's callers.
// The app reaches this process as an HTTP proxy, so requests arrive in absolute form; the answer depends on the Host.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace AlbumServer
{
    public static class Program
    {
        const string ApiHost = "album.example";
        static Store store;
        static string filesRoot;

        public static async Task<int> Main(string[] args)
        {
            int port = 0; string data = null;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port") port = int.Parse(args[++i]);
                else if (args[i] == "--data") data = args[++i];
            }
            if (port <= 0 || data == null)
            {
                Console.Error.WriteLine("usage: dotnet AlbumServer.dll --port PORT --data DIR");
                return 2;
            }
            Directory.CreateDirectory(data);
            filesRoot = Path.GetFullPath(Path.Combine(data, "files"));
            Directory.CreateDirectory(filesRoot);
            store = new Store(Path.Combine(data, "db.json"));

            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.Services.Configure<ConsoleLifetimeOptions>(o => o.SuppressStatusMessages = true);
            builder.WebHost.ConfigureKestrel(k =>
            {
                k.Listen(IPAddress.Loopback, port);
                k.Limits.MaxRequestBodySize = null;
            });
            var app = builder.Build();
            app.Run(Handle);
            await app.StartAsync();
            Console.WriteLine("AlbumServer listening on 127.0.0.1:" + port);
            Console.Out.Flush();
            await app.WaitForShutdownAsync();
            return 0;
        }

        static async Task Handle(HttpContext ctx)
        {
            string host = ctx.Request.Host.Host.ToLowerInvariant();
            try
            {
                if (host == ApiHost) await HandleApi(ctx);
                else await HandleFiles(ctx, host);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                if (!ctx.Response.HasStarted) await Send(ctx, 500, "text/plain", "server error");
            }
        }

        static async Task HandleApi(HttpContext ctx)
        {
            if (ctx.Request.Path.Value != "/index.php" && ctx.Request.Path.Value != "/")
            {
                await Send(ctx, 404, "text/plain", "not found");
                return;
            }
            string body;
            using (var reader = new StreamReader(ctx.Request.Body, Encoding.UTF8)) body = await reader.ReadToEndAsync();
            var form = Form.Parse(body);
            string action = ctx.Request.Query["a"].ToString();
            JsonNode answer = store.Api(action, form);
            await Send(ctx, 200, "application/json; charset=utf-8", Store.ToJson(answer));
        }

        static readonly Regex UserPage = new Regex(@"^/(\d+)\.html$");

        static async Task HandleFiles(HttpContext ctx, string host)
        {
            string path = ctx.Request.Path.Value ?? "/";
            string method = ctx.Request.Method;
            if (method == "GET" || method == "HEAD")
            {
                if (path == "/upload/arbox/versions.html")
                {
                    string text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "versions.json"));
                    await Send(ctx, 200, "application/json; charset=utf-8", text);
                    return;
                }
                var m = UserPage.Match(path);
                if (m.Success)
                {
                    await Send(ctx, 200, "application/json; charset=utf-8", Store.ToJson(store.PublicImages(m.Groups[1].Value, host)));
                    return;
                }
            }
            string file = FilePath(path);
            if (file == null) { await Send(ctx, 400, "text/plain", "bad path"); return; }
            if (method == "PUT" || method == "POST")
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                string tmp = file + ".part";
                using (var fs = File.Create(tmp)) await ctx.Request.Body.CopyToAsync(fs);
                File.Move(tmp, file, true);
                await Send(ctx, 200, "text/plain", "");
            }
            else if (method == "GET" || method == "HEAD")
            {
                if (!File.Exists(file)) { await Send(ctx, 404, "text/plain", "not found"); return; }
                byte[] bytes = await File.ReadAllBytesAsync(file);
                ctx.Response.StatusCode = 200;
                ctx.Response.ContentType = ContentType(file);
                ctx.Response.ContentLength = bytes.Length;
                if (method == "GET") await ctx.Response.Body.WriteAsync(bytes);
            }
            else if (method == "DELETE")
            {
                if (!File.Exists(file)) { await Send(ctx, 404, "text/plain", "not found"); return; }
                File.Delete(file);
                await Send(ctx, 200, "text/plain", "");
            }
            else await Send(ctx, 405, "text/plain", "method not allowed");
        }

        // DIR/files/<path>, the same for every file host; null when the path would leave that folder or names a folder.
        static string FilePath(string path)
        {
            if (path.EndsWith("/")) return null;
            foreach (string seg in path.Split('/'))
                if (seg == ".." || seg == "." || seg.Contains('\\')) return null;
            string root = filesRoot;
            string full = Path.GetFullPath(Path.Combine(root, path.TrimStart('/')));
            return full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal) ? full : null;
        }

        static string ContentType(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".jpg": case ".jpeg": return "image/jpeg";
                case ".png": return "image/png";
                case ".gif": return "image/gif";
                case ".mp4": return "video/mp4";
                case ".json": return "application/json";
                case ".html": case ".htm": return "text/html; charset=utf-8";
                case ".txt": return "text/plain; charset=utf-8";
                default: return "application/octet-stream";
            }
        }

        static async Task Send(HttpContext ctx, int status, string type, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength = bytes.Length;
            if (ctx.Request.Method != "HEAD") await ctx.Response.Body.WriteAsync(bytes);
        }
    }
}
