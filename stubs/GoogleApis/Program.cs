// Stand-in for the Google endpoints that Aldator.GoogleCloud reaches through served packages, on 127.0.0.1 over HTTP:
// - the OAuth token endpoint (sign-in is Google's; this one hands every service account a token),
// - Cloud Storage's JSON API: buckets, resumable and multipart object uploads, downloads, kept in memory,
// - Secret Manager's REST API: reading a secret version always answers PERMISSION_DENIED, as the licence
//   key secret is the licence check's, which stays in force,
// - the published deployment files (VersionMapping.json, ConfigProperties, Terraform and scripts), served
//   from a folder under /files/.
// Usage: GoogleApis <port> [files folder]
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GoogleApis
{
    public static class Program
    {
        private static readonly ConcurrentDictionary<string, JsonObject> Buckets = new ConcurrentDictionary<string, JsonObject>();
        private static readonly ConcurrentDictionary<string, byte[]> Objects = new ConcurrentDictionary<string, byte[]>();
        private static readonly ConcurrentDictionary<string, string> Uploads = new ConcurrentDictionary<string, string>();
        private static string files;

        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 5480;
            files = args.Length > 1 ? args[1] : null;
            var builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port));
            var app = builder.Build();
            app.Run(HandleAsync);
            app.Start();
            Console.WriteLine($"Google APIs stand-in listening on http://127.0.0.1:{port}/");
            app.WaitForShutdown();
        }

        private static async Task HandleAsync(HttpContext ctx)
        {
            var request = ctx.Request;
            var path = Uri.UnescapeDataString(request.Path.Value);
            var segs = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
            using var body = new MemoryStream();
            if (request.Headers.ContentEncoding == "gzip")
            {
                using var gzip = new System.IO.Compression.GZipStream(request.Body, System.IO.Compression.CompressionMode.Decompress);
                await gzip.CopyToAsync(body);
            }
            else
            {
                await request.Body.CopyToAsync(body);
            }

            if (path == "/token" && request.Method == "POST")
            {
                // Any POST to /token gets a fresh token without its signed assertion being read,
                // while Google's token endpoint checks the service account's signature.
                await Json(ctx, 200, new JsonObject { ["access_token"] = "standin-" + Guid.NewGuid().ToString("N"), ["expires_in"] = 3600, ["token_type"] = "Bearer" });
            }
            else if (segs.Length > 1 && segs[0] == "files" && files != null)
            {
                var file = Path.GetFullPath(Path.Combine(files, string.Join('/', segs.Skip(1))));
                if (file.StartsWith(Path.GetFullPath(files)) && File.Exists(file)) await ctx.Response.SendFileAsync(file);
                else ctx.Response.StatusCode = 404;
            }
            else if (path.StartsWith("/v1/projects/") && path.Contains("/secrets/") && path.EndsWith(":access"))
            {
                await Error(ctx, 403, "PERMISSION_DENIED", $"Permission 'secretmanager.versions.access' denied for resource '{path.Substring(4, path.Length - 11)}'.");
            }
            else if (path == "/storage/v1/b" && request.Method == "POST")
            {
                var bucket = JsonNode.Parse(body.ToArray()).AsObject();
                var name = bucket["name"].ToString();
                // Only kind and id are added to the bucket that was sent, whereas Cloud Storage
                // needs a project parameter and fills in fields such as location, timeCreated and
                // metageneration.
                bucket["kind"] = "storage#bucket";
                bucket["id"] = name;
                if (Buckets.TryAdd(name, bucket)) await Json(ctx, 200, bucket);
                else await Error(ctx, 409, "conflict", $"The bucket '{name}' already exists.");
            }
            else if (segs.Length == 4 && segs[0] == "storage" && segs[2] == "b" && request.Method == "GET")
            {
                if (Buckets.TryGetValue(segs[3], out var bucket)) await Json(ctx, 200, bucket);
                else await Error(ctx, 404, "notFound", $"The bucket '{segs[3]}' does not exist.");
            }
            else if (segs.Length >= 6 && segs[0] == "storage" && segs[2] == "b" && segs[4] == "o" && request.Method == "GET")
            {
                var key = segs[3] + "/" + string.Join('/', segs.Skip(5));
                if (!Objects.TryGetValue(key, out var data)) await Error(ctx, 404, "notFound", $"No such object: {key}");
                else if (request.Query["alt"] == "media") await ctx.Response.Body.WriteAsync(data);
                else await Json(ctx, 200, ObjectJson(segs[3], string.Join('/', segs.Skip(5)), data));
            }
            else if (segs.Length == 6 && segs[0] == "upload" && segs[3] == "b" && segs[5] == "o")
            {
                await UploadAsync(ctx, segs[4], body.ToArray());
            }
            else
            {
                await Error(ctx, 404, "notFound", $"Nothing at {request.Method} {path}.");
            }
        }

        private static async Task UploadAsync(HttpContext ctx, string bucket, byte[] body)
        {
            var query = ctx.Request.Query;
            if (!Buckets.ContainsKey(bucket))
            {
                await Error(ctx, 404, "notFound", $"The bucket '{bucket}' does not exist.");
                return;
            }
            // The session starts on this request, and the next request carrying its upload_id
            // stores its whole body as the object, while Cloud Storage takes the data in chunks
            // described by Content-Range and answers 308 until the last one.
            if (query["uploadType"] == "resumable" && !query.ContainsKey("upload_id"))
            {
                var name = query.ContainsKey("name") ? query["name"].ToString() : JsonNode.Parse(body)["name"].ToString();
                var id = Guid.NewGuid().ToString("N");
                Uploads[id] = name;
                ctx.Response.Headers.Location = $"http://{ctx.Request.Host}{ctx.Request.Path}?uploadType=resumable&upload_id={id}";
                ctx.Response.StatusCode = 200;
                return;
            }
            if (query.ContainsKey("upload_id") && Uploads.TryRemove(query["upload_id"].ToString(), out var objectName))
            {
                Objects[bucket + "/" + objectName] = body;
                await Json(ctx, 200, ObjectJson(bucket, objectName, body));
                return;
            }
            if (query["uploadType"] == "multipart")
            {
                // multipart/related: the object's JSON metadata, then its data.
                var boundary = "--" + ctx.Request.ContentType.Split("boundary=")[1].Trim('"');
                var text = System.Text.Encoding.Latin1.GetString(body);
                var parts = text.Split(boundary).Where(p => p.Trim() != "" && p.Trim() != "--").Select(p => p.Substring(p.IndexOf("\r\n\r\n") + 4).TrimEnd('\r', '\n')).ToList();
                var name = JsonNode.Parse(parts[0])["name"].ToString();
                var data = System.Text.Encoding.Latin1.GetBytes(parts[1]);
                Objects[bucket + "/" + name] = data;
                await Json(ctx, 200, ObjectJson(bucket, name, data));
                return;
            }
            await Error(ctx, 400, "invalid", "Unsupported upload.");
        }

        /// <summary>
        /// Only these fields are returned, while Cloud Storage also reports generation, hashes,
        /// contentType and timestamps.
        /// </summary>
        private static JsonObject ObjectJson(string bucket, string name, byte[] data) => new JsonObject
        {
            ["kind"] = "storage#object", ["bucket"] = bucket, ["name"] = name, ["id"] = $"{bucket}/{name}", ["size"] = data.Length.ToString(),
        };

        private static Task Json(HttpContext ctx, int status, JsonNode json)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json";
            return ctx.Response.WriteAsync(json.ToJsonString());
        }

        private static Task Error(HttpContext ctx, int status, string reason, string message) =>
            Json(ctx, status, new JsonObject
            {
                ["error"] = new JsonObject
                {
                    ["code"] = status, ["message"] = message, ["status"] = reason,
                    ["errors"] = new JsonArray(new JsonObject { ["reason"] = reason, ["message"] = message, ["domain"] = "global" }),
                },
            });
    }
}
