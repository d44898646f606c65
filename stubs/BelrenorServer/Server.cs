// Stand-in for the Belrenor JSON server that the syvinor app talks to: a minimal HTTP/1.1 server bound to 127.0.0.1
// only. The app reaches it as an HTTP proxy, so request targets come in absolute form
// ("POST http://api.belrenor.example/belrenor/index.php HTTP/1.1"); any host is answered.
// POST .../index.php -> the JSON API (Commands): a form body (json=...) or, for uploads, multipart/form-data whose
// "json" part is the envelope and whose other parts are files; GET .../belrenor/pic/<name> -> a stored picture or audio file;
// GET .../webview/facebook3/index.php?uid=&action= -> {"url": the facebook sign-in page of that web view}.
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace BelrenorServer
{
    public class HttpRequest
    {
        public string Method, Target, Path, Query, Version;
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body = Array.Empty<byte>();
    }

    public class HttpResponse
    {
        public int Status = 200;
        public string ContentType = "text/plain; charset=utf-8";
        public byte[] Body = Array.Empty<byte>();
        public string Note = "";       // for the log line, e.g. the API command

        public static HttpResponse Text(int status, string text) => new HttpResponse { Status = status, Body = Encoding.UTF8.GetBytes(text) };
    }

    public class Server
    {
        const int MaxBody = 64 * 1024 * 1024;

        readonly Commands commands;
        readonly ConcurrentDictionary<TcpClient, bool> clients = new ConcurrentDictionary<TcpClient, bool>();
        TcpListener listener;

        public ServerState State { get; }
        public int Port { get; private set; }
        /// <summary>Where to write one line per request (null: quiet).</summary>
        public TextWriter Log { get; set; }

        public Server(string dataFile = null)
        {
            State = ServerState.Load(dataFile ?? System.IO.Path.Combine(AppContext.BaseDirectory, "data.json"));
            commands = new Commands(State);
        }

        /// <summary>Starts listening on 127.0.0.1; port 0 picks a free one. Returns the port.</summary>
        public int Start(int port = 0)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            _ = AcceptLoop(listener);
            return Port;
        }

        public void Stop()
        {
            listener?.Stop();
            listener = null;
            foreach (var c in clients.Keys) c.Close();
        }

        async Task AcceptLoop(TcpListener l)
        {
            while (true)
            {
                TcpClient c;
                try { c = await l.AcceptTcpClientAsync(); }
                catch { return; }
                clients[c] = true;
                _ = Serve(c);
            }
        }

        async Task Serve(TcpClient client)
        {
            try
            {
                var stream = client.GetStream();
                var reader = new HttpReader(stream);
                while (true)
                {
                    HttpRequest req;
                    try { req = await ReadRequest(reader, stream); }
                    catch (FormatException) { await Write(stream, HttpResponse.Text(400, "bad request"), false, false); return; }
                    if (req == null) return;
                    bool keepAlive = req.Version == "HTTP/1.1"
                        ? !HasToken(req, "Connection", "close") && !HasToken(req, "Proxy-Connection", "close")
                        : HasToken(req, "Connection", "keep-alive") || HasToken(req, "Proxy-Connection", "keep-alive");
                    HttpResponse resp;
                    try { resp = Handle(req); }
                    catch (Exception e) { resp = HttpResponse.Text(500, e.ToString()); }
                    Log?.WriteLine($"{req.Method} {req.Target} -> {resp.Status} {resp.Note}");
                    await Write(stream, resp, keepAlive, req.Method == "HEAD");
                    if (!keepAlive) return;
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            catch (SocketException) { }
            finally
            {
                clients.TryRemove(client, out _);
                client.Close();
            }
        }

        HttpResponse Handle(HttpRequest req)
        {
            if (req.Method == "POST" && req.Path.EndsWith("/index.php", StringComparison.OrdinalIgnoreCase))
            {
                var (json, cmd) = req.Headers.TryGetValue("Content-Type", out string type) && type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase)
                    ? HandleMultipart(req.Body, type)
                    : commands.Handle(Encoding.UTF8.GetString(req.Body));
                return new HttpResponse { ContentType = "application/json; charset=utf-8", Body = Encoding.UTF8.GetBytes(json), Note = cmd };
            }
            if ((req.Method == "GET" || req.Method == "HEAD") && req.Path.StartsWith(ServerState.PicturePath, StringComparison.OrdinalIgnoreCase))
            {
                string name = Uri.UnescapeDataString(req.Path.Substring(ServerState.PicturePath.Length));
                Picture pic;
                lock (State) State.Pictures.TryGetValue(name, out pic);
                return pic == null ? HttpResponse.Text(404, "no such picture")
                                   : new HttpResponse { ContentType = pic.ContentType, Body = pic.Bytes };
            }
            if (req.Method == "GET" && req.Path.EndsWith("/webview/facebook3/index.php", StringComparison.OrdinalIgnoreCase))
                return new HttpResponse { ContentType = "application/json; charset=utf-8", Body = Encoding.UTF8.GetBytes(FacebookUrl(req)) };
            if (req.Method == "CONNECT") return HttpResponse.Text(405, "no tunnels here");
            return HttpResponse.Text(404, "not found");
        }

        /// <summary>The facebook web view's answer: the sign-in page's address, built as the app builds the other networks'
        /// (webview/NETWORK/index.php?en=&amp;uid=&amp;action=&amp;platform=) on the host that was asked.</summary>
        static string FacebookUrl(HttpRequest req)
        {
            var query = System.Web.HttpUtility.ParseQueryString(req.Query);
            string page = "http://" + req.Headers.GetValueOrDefault("Host") + req.Path.Replace("/facebook3/", "/facebook/");
            return new System.Text.Json.Nodes.JsonObject { ["url"] = page + "?en=facebook&uid=" + query["uid"] + "&action=" + query["action"] + "&platform=" }.ToJsonString();
        }

        /// <summary>A multipart/form-data body: the "json" part is the envelope, every other part a file for the handler.</summary>
        (string Json, string Cmd) HandleMultipart(byte[] body, string contentType)
        {
            string boundary = contentType.Split(';').Select(p => p.Trim())
                .FirstOrDefault(p => p.StartsWith("boundary=", StringComparison.OrdinalIgnoreCase))?.Substring(9).Trim('"');
            if (string.IsNullOrEmpty(boundary)) throw new FormatException("multipart without boundary");
            byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
            string json = "";
            var files = new Dictionary<string, byte[]>();
            int at = body.AsSpan().IndexOf(delimiter);
            while (at >= 0)
            {
                int start = at + delimiter.Length;
                if (body.AsSpan(start).StartsWith("--"u8)) break;                          // closing delimiter
                int next = body.AsSpan(start).IndexOf(delimiter);
                if (next < 0) break;
                var part = body.AsSpan(start, next);                                        // CRLF headers CRLF CRLF content CRLF
                int headEnd = part.IndexOf("\r\n\r\n"u8);
                if (headEnd >= 0)
                {
                    string head = Encoding.UTF8.GetString(part.Slice(0, headEnd));
                    var content = part.Slice(headEnd + 4);
                    if (content.EndsWith("\r\n"u8)) content = content.Slice(0, content.Length - 2);
                    var name = System.Text.RegularExpressions.Regex.Match(head, "[; ]name=\"([^\"]*)\"");
                    if (name.Success && name.Groups[1].Value == "json") json = Encoding.UTF8.GetString(content);
                    else if (name.Success) files[name.Groups[1].Value] = content.ToArray();
                }
                at = start + next;
            }
            return commands.Handle(json, files);
        }

        static bool HasToken(HttpRequest req, string header, string token) =>
            req.Headers.TryGetValue(header, out string v) && v.Split(',').Any(t => t.Trim().Equals(token, StringComparison.OrdinalIgnoreCase));

        /// <summary>Reads one request; null when the client closed the connection before a new request.</summary>
        static async Task<HttpRequest> ReadRequest(HttpReader reader, Stream stream)
        {
            string line = await reader.ReadLine();
            while (line == "") line = await reader.ReadLine();       // stray CRLF between requests
            if (line == null) return null;
            var parts = line.Split(' ');
            if (parts.Length != 3 || !parts[2].StartsWith("HTTP/1.")) throw new FormatException(line);
            var req = new HttpRequest { Method = parts[0].ToUpperInvariant(), Target = parts[1], Version = parts[2] };

            string target = req.Target;
            if (Uri.TryCreate(target, UriKind.Absolute, out Uri abs) && (abs.Scheme == "http" || abs.Scheme == "https"))
                target = abs.PathAndQuery;                                 // proxy form: drop scheme and host
            int q = target.IndexOf('?');
            req.Path = q < 0 ? target : target.Substring(0, q);
            req.Query = q < 0 ? "" : target.Substring(q + 1);

            while (true)
            {
                line = await reader.ReadLine() ?? throw new IOException("closed in headers");
                if (line == "") break;
                int colon = line.IndexOf(':');
                if (colon <= 0) throw new FormatException(line);
                string name = line.Substring(0, colon).Trim(), value = line.Substring(colon + 1).Trim();
                req.Headers[name] = req.Headers.TryGetValue(name, out string old) ? old + ", " + value : value;
            }

            if (req.Headers.TryGetValue("Expect", out string expect) && expect.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
            {
                var cont = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                await stream.WriteAsync(cont);
            }

            if (req.Headers.TryGetValue("Transfer-Encoding", out string te) && te.Contains("chunked", StringComparison.OrdinalIgnoreCase))
            {
                var body = new MemoryStream();
                while (true)
                {
                    string size = await reader.ReadLine() ?? throw new IOException("closed in body");
                    int n = Convert.ToInt32(size.Split(';')[0].Trim(), 16);
                    if (n == 0) break;
                    if (body.Length + n > MaxBody) throw new FormatException("body too large");
                    body.Write(await reader.ReadBytes(n));
                    await reader.ReadLine();
                }
                while (!string.IsNullOrEmpty(await reader.ReadLine())) { }   // trailers
                req.Body = body.ToArray();
            }
            else if (req.Headers.TryGetValue("Content-Length", out string cl))
            {
                if (!int.TryParse(cl, out int n) || n < 0 || n > MaxBody) throw new FormatException("Content-Length " + cl);
                req.Body = await reader.ReadBytes(n);
            }
            return req;
        }

        static async Task Write(Stream stream, HttpResponse resp, bool keepAlive, bool headOnly)
        {
            string reason = resp.Status switch { 200 => "OK", 400 => "Bad Request", 404 => "Not Found", 405 => "Method Not Allowed", _ => "Internal Server Error" };
            var head = new StringBuilder()
                .Append("HTTP/1.1 ").Append(resp.Status).Append(' ').Append(reason).Append("\r\n")
                .Append("Content-Type: ").Append(resp.ContentType).Append("\r\n")
                .Append("Content-Length: ").Append(resp.Body.Length).Append("\r\n")
                .Append("Cache-Control: no-cache\r\n")
                .Append("Connection: ").Append(keepAlive ? "keep-alive" : "close").Append("\r\n\r\n");
            await stream.WriteAsync(Encoding.ASCII.GetBytes(head.ToString()));
            if (!headOnly) await stream.WriteAsync(resp.Body);
            await stream.FlushAsync();
        }
    }

    /// <summary>Buffered reading of CRLF lines and exact byte counts from a socket stream.</summary>
    class HttpReader
    {
        readonly Stream stream;
        readonly byte[] buf = new byte[16384];
        int pos, len;

        public HttpReader(Stream stream) { this.stream = stream; }

        async Task<bool> Fill()
        {
            pos = 0;
            len = await stream.ReadAsync(buf, 0, buf.Length);
            return len > 0;
        }

        /// <summary>A line without its CRLF; null at end of stream before any byte.</summary>
        public async Task<string> ReadLine()
        {
            var line = new MemoryStream();
            while (true)
            {
                if (pos == len && !await Fill())
                    return line.Length == 0 ? null : Encoding.UTF8.GetString(line.ToArray());
                int nl = Array.IndexOf(buf, (byte)'\n', pos, len - pos);
                int end = nl < 0 ? len : nl;
                line.Write(buf, pos, end - pos);
                if (line.Length > 65536) throw new FormatException("line too long");
                pos = nl < 0 ? len : nl + 1;
                if (nl >= 0)
                {
                    var bytes = line.ToArray();
                    int n = bytes.Length > 0 && bytes[^1] == '\r' ? bytes.Length - 1 : bytes.Length;
                    return Encoding.UTF8.GetString(bytes, 0, n);
                }
            }
        }

        public async Task<byte[]> ReadBytes(int count)
        {
            var result = new byte[count];
            int got = 0;
            while (got < count)
            {
                if (pos == len && !await Fill()) throw new IOException("closed in body");
                int n = Math.Min(count - got, len - pos);
                Array.Copy(buf, pos, result, got, n);
                pos += n; got += n;
            }
            return result;
        }
    }
}
