// Stand-in for the game's HTTP server (not available here): MSHttpPost's Base64 + MD5 JSON protocol on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>A decoded request the server accepted (checksum and JSON good).</summary>
    public class Request
    {
        public string Endpoint;
        public JObject Data;
    }

    /// <summary>One request being answered: the request, its user and the reply being built.</summary>
    class Call
    {
        public string Endpoint;
        public JObject Req;
        public JObject User;                      // the logged-in user; null = no user blocks
        public JObject Reply = new JObject();     // the decoded "data" object of the reply
        public JObject Result;                    // Reply[Endpoint]

        public Call(string endpoint, JObject req)
        {
            Endpoint = endpoint;
            Req = req;
            Result = new JObject { ["status"] = 1 };
            Reply[endpoint] = Result;
        }

        public bool Ok { get { int s = (int)Result["status"]; return s == 1 || s == 25; } }

        public void Fail(int status, string desc)
        {
            Result["status"] = status;
            Result["status_desc"] = desc;
        }
    }

    public partial class Server : IDisposable
    {
        public const string ChecksumKey = "CHECKSUM_KEY_PLACEHOLDER";   // MSHttpPost.md5_hash_key
        public const string ReturningUserId = "u100001";
        public const string ReturningEmail = "mika@example.com";
        public const string ReturningPassword = "prism1234";

        readonly JObject _data;                   // gamedata.json
        readonly object _sync = new object();     // guards the users' state
        readonly Dictionary<string, Action<Call>> _endpoints = new Dictionary<string, Action<Call>>();
        HttpListener _listener;
        Thread _thread;

        public string Url { get; private set; }
        public List<Request> Received { get; } = new List<Request>();
        /// <summary>When it returns a status for (endpoint, request), that status is answered instead.</summary>
        public Func<string, JObject, int?> StatusOverride;

        public Server(string dataFile = null)
        {
            _data = JObject.Parse(File.ReadAllText(dataFile ?? Path.Combine(AppContext.BaseDirectory, "gamedata.json")));
            LoadUsers();
            AddBundles();
            AddEndpoints();
        }

        public string Start(int port = 0)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Url = "http://127.0.0.1:" + port + "/";
            _listener = new HttpListener();
            _listener.Prefixes.Add(Url);
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true, Name = "GameServer" };
            _thread.Start();
            return Url;
        }

        public void Stop()
        {
            if (_listener == null) return;
            _listener.Close();
            _listener = null;
            _thread.Join(2000);
        }

        public void Dispose() { Stop(); }

        /// <summary>Puts every user back as gamedata.json has them (a test's fresh start).</summary>
        public void ResetUsers()
        {
            lock (_sync) { _users.Clear(); LoadUsers(); }
        }

        /// <summary>The user's live state (the object the server changes), or null.</summary>
        public JObject User(string userid)
        {
            lock (_sync) return FindUser(userid);
        }

        void Serve()
        {
            HttpListener listener = _listener;
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }   // closed by Stop
                try { Handle(ctx); }
                catch (Exception e)
                {
                    Console.Error.WriteLine("GameServer: " + ctx.Request.Url + ": " + e);
                    try { Send(ctx, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message)); } catch (Exception) { }
                }
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath;
            string endpoint = path.TrimEnd('/');
            endpoint = endpoint.Substring(endpoint.LastIndexOf('/') + 1);
            if (ctx.Request.HttpMethod == "GET")
            {
                byte[] body;
                if (path.StartsWith("/assets/") && (body = Zip(Uri.UnescapeDataString(path.Substring(8)))) != null)
                    Send(ctx, 200, "application/zip", body);
                else if (path.StartsWith("/cdn/"))
                    Send(ctx, 200, "image/png", Png);
                else if (path.StartsWith("/web/"))
                    Send(ctx, 200, "text/html; charset=utf-8", Encoding.UTF8.GetBytes("<html><body><h1>" + WebUtility.HtmlEncode(endpoint) + "</h1></body></html>"));
                else
                    Send(ctx, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
                return;
            }
            string text;
            using (StreamReader reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) text = reader.ReadToEnd();
            Dictionary<string, string> form = Form(text);
            Send(ctx, 200, "application/json", Encoding.UTF8.GetBytes(Answer(endpoint, form)));
        }

        static void Send(HttpListenerContext ctx, int status, string type, byte[] body)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }

        /// <summary>The form fields of a urlencoded body.</summary>
        static Dictionary<string, string> Form(string body)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (string pair in body.Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0) form[WebUtility.UrlDecode(pair.Substring(0, eq))] = WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return form;
        }

        /// <summary>The reply body for a POST: the client's envelope, or {"code":…} when the request is unreadable.</summary>
        string Answer(string endpoint, Dictionary<string, string> form)
        {
            string data, sum;
            form.TryGetValue("data", out data);
            form.TryGetValue("chkSum", out sum);
            // Base64 and hex have no spaces: a '+' that arrived unescaped was decoded to one.
            data = data?.Replace(' ', '+');
            if (data == null || sum == null || Md5(data + ChecksumKey) != sum.Trim().ToLowerInvariant())
                return new JObject { ["code"] = 401, ["message"] = "checksum mismatch" }.ToString(Formatting.None);
            JObject req;
            try { req = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(data))); }
            catch (Exception e) { return new JObject { ["code"] = 400, ["message"] = e.Message }.ToString(Formatting.None); }

            lock (Received) Received.Add(new Request { Endpoint = endpoint, Data = req });
            JObject reply;
            lock (_sync) reply = Dispatch(endpoint, req);

            string encoded = Convert.ToBase64String(Encoding.UTF8.GetBytes(reply.ToString(Formatting.None)));
            return new JObject { ["data"] = encoded, ["chkSum"] = Md5(encoded + ChecksumKey) }.ToString(Formatting.None);
        }

        JObject Dispatch(string endpoint, JObject req)
        {
            Call call = new Call(endpoint, req);
            call.User = FindUser((string)req["userid"]);
            int? forced = StatusOverride?.Invoke(endpoint, req);
            Action<Call> handler;
            if (forced != null)
                call.Fail(forced.Value, "status " + forced.Value + " for " + endpoint);
            else if (!_endpoints.TryGetValue(endpoint, out handler))
                call.Fail(404, "unknown endpoint: " + endpoint);
            else
                handler(call);
            if (call.Ok && call.User != null)
                AddUserBlocks(call);
            return call.Reply;
        }

        /// <summary>Lowercase hex MD5 of the UTF-8 text, as dUtils.Md5.</summary>
        public static string Md5(string text)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }
    }
}
