// Replacement server (a stand-in, not part of the product): the files service. It chooses a storage for an upload,
// takes the upload's chunks, gives its link, and serves the file back: its meta (the download page's JSON), preview
// and bytes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace TELDERIA.Stubs.Servers
{
    public sealed class FilesServer
    {
        private const string UploadHost = "http://upload.files.provider.example", FilesHost = "http://files.telderia";

        private sealed class StoredFile
        {
            public string Name;
            public byte[] Bytes = new byte[0];
            public long Received;
        }

        private readonly object sync = new object();
        // Uploads by their Session-ID header, and the files by their link id once the upload has its link.
        private readonly Dictionary<string, StoredFile> uploads = new Dictionary<string, StoredFile>();
        private readonly Dictionary<string, StoredFile> files = new Dictionary<string, StoredFile>();

        // For tests: each chunk is answered after this long, so that an upload can be cancelled midway.
        public int ChunkDelayMilliseconds;

        // The largest file the storage takes; a larger one is refused when the upload asks for a storage.
        public long MaxFileSize = 50 * 1024 * 1024;

        // The bytes stored under the link id (null when none).
        public byte[] GetFile(string linkId)
        {
            lock (sync)
            {
                StoredFile file;
                return files.TryGetValue(linkId, out file) ? file.Bytes : null;
            }
        }

        // The link ids of the stored files, in the order they got their links.
        public List<string> LinkIds()
        {
            lock (sync)
                return files.Keys.ToList();
        }

        // A stored file as a WIM "im" event names it (null when none).
        public JsonObject Describe(string linkId)
        {
            lock (sync)
            {
                StoredFile file;
                if (!files.TryGetValue(linkId, out file))
                    return null;
                string url = FilesHost + "/get/" + linkId + "/" + Uri.EscapeDataString(file.Name);
                return new JsonObject
                {
                    ["id"] = linkId, ["mimeType"] = Mime(file.Name), ["thumbUrl"] = FilesHost + "/preview/" + linkId,
                    ["url"] = url, ["name"] = file.Name, ["size"] = file.Bytes.Length
                };
            }
        }

        public async Task<HttpResponse> HandleAsync(HttpRequest r)
        {
            string path = r.Path;
            if (path == "/cgi-bin/files/fajaxcall" && r["func_name"] == "cbChooseStorage")
            {
                // data=["<size>"]; the storage's host and upload path go back in the form the client takes apart.
                long size;
                if (!long.TryParse((r["data"] ?? "").Trim('[', ']', '"'), out size) || size > MaxFileSize)
                    return HttpResponse.Text(413, "Too large");
                return new HttpResponse
                {
                    Body = System.Text.Encoding.UTF8.GetBytes("{\"url\":\"/upload\",\"host\":\"" + UploadHost + "\"}"),
                    SetCookie = "flmsrur=" + Guid.NewGuid().ToString("N") + "; path=/"
                };
            }
            if (path == "/upload" && r.Method == "POST")
            {
                if (ChunkDelayMilliseconds > 0)
                    await Task.Delay(ChunkDelayMilliseconds);
                return Chunk(r);
            }
            if (path == "/cgi-bin/files/fsessionid")
                return Link(r);
            if (path.StartsWith("/get/", StringComparison.Ordinal) || path.StartsWith("/preview/", StringComparison.Ordinal))
                return Serve(r);
            return null;
        }

        // A chunk at the offset that X-Content-Range gives ("bytes first-last/total"): 201 takes it.
        private HttpResponse Chunk(HttpRequest r)
        {
            string id, range, disposition;
            r.Headers.TryGetValue("Session-ID", out id);
            r.Headers.TryGetValue("X-Content-Range", out range);
            r.Headers.TryGetValue("Content-Disposition", out disposition);
            long first, total;
            string[] parts = (range ?? "").Replace("bytes ", "").Split('-', '/');
            if (string.IsNullOrEmpty(id) || parts.Length != 3 || !long.TryParse(parts[0], out first) || !long.TryParse(parts[2], out total)
                || first + r.Body.Length > total)
                return HttpResponse.Text(400, "Bad chunk");
            lock (sync)
            {
                StoredFile file;
                if (!uploads.TryGetValue(id, out file) || file.Bytes.Length != total)
                    uploads[id] = file = new StoredFile { Bytes = new byte[total] };
                int name = (disposition ?? "").IndexOf("filename=\"", StringComparison.Ordinal);
                file.Name = name < 0 ? "file" : Uri.UnescapeDataString(disposition.Substring(name + 10).TrimEnd('"'));
                Array.Copy(r.Body, 0, file.Bytes, first, r.Body.Length);
                file.Received += r.Body.Length;
            }
            return HttpResponse.Text(201, "");
        }

        // The link of a whole upload, by its Session-ID: {"linkcode":..,"ulinkcode":..}.
        private HttpResponse Link(HttpRequest r)
        {
            string id;
            r.Headers.TryGetValue("Session-ID", out id);
            lock (sync)
            {
                StoredFile file;
                if (id == null || !uploads.TryGetValue(id, out file) || file.Received < file.Bytes.Length)
                    return HttpResponse.Text(404, "No such upload");
                uploads.Remove(id);
                string link = Guid.NewGuid().ToString("N").Substring(0, 12);
                files[link] = file;
                return HttpResponse.Json("{\"linkcode\":\"" + link + "\",\"ulinkcode\":\"" + link + "\"}");
            }
        }

        // /get/{link}/{name}: the bytes, or with json=1&meta=1 the file's meta; /preview/{link}: the preview (the
        // picture itself, as the service keeps no smaller copy).
        private HttpResponse Serve(HttpRequest r)
        {
            string[] parts = r.Path.Split('/');
            string link = parts.Length > 2 ? parts[2] : "";
            StoredFile file;
            lock (sync)
                if (!files.TryGetValue(link, out file))
                    return HttpResponse.Text(404, "No such file");
            if (r["json"] == "1" && r["meta"] == "1")
            {
                string url = FilesHost + "/get/" + link + "/" + Uri.EscapeDataString(file.Name), preview = FilesHost + "/preview/" + link;
                JsonObject item = new JsonObject
                {
                    ["is_previewable"] = Mime(file.Name).StartsWith("image/", StringComparison.Ordinal), ["fileid"] = 1,
                    ["static"] = preview, ["static194"] = preview, ["filesize"] = file.Bytes.Length, ["filename"] = file.Name,
                    ["dlink"] = url, ["mime"] = Mime(file.Name), ["md5"] = ""
                };
                return HttpResponse.Json(new JsonObject { ["file_list"] = new JsonArray(item) }.ToJsonString());
            }
            // A HEAD (is the file ready?) gets no body.
            return new HttpResponse { ContentType = Mime(file.Name), Body = r.Method == "HEAD" ? new byte[0] : file.Bytes };
        }

        private static string Mime(string name)
        {
            switch (Path.GetExtension(name).ToLower(CultureInfo.InvariantCulture))
            {
                case ".jpg":
                case ".jpeg":
                    return "image/jpeg";
                case ".png":
                    return "image/png";
                case ".bmp":
                    return "image/bmp";
                default:
                    return "application/octet-stream";
            }
        }
    }
}
