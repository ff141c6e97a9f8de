// Stand-in for the game's server (not the real server's code): an HTTP listener on 127.0.0.1 that
// answers each API path (POST /api<path>, form body data=<hex>) with the data file of that path,
// <dataDir><path>.txt, the same files AppAPI.LoadDebugJSON reads in WITHOUT_ACCOUNT mode. Requests
// and replies go through the project's own AESUtils (zip + AES with the REVERSID_AES_KEY key).
// A data file's top-level "echo" array names request data fields copied into the reply's data (so a
// saved deck, a new name or a received gift comes back as posted); a string "@ws/play" or "@ws/live"
// becomes the PvP socket servers' URL (Relay); "time" is set to now (Unix milliseconds).
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using EvdeMex.App.ReversiD.Utils;
using SimpleJSON;

namespace GameServer
{
    public class Server : IDisposable
    {
        private const string API_ROOT = "/api";
        private const string ECHO_KEY = "echo";
        private const string SOCKET_MARK = "@ws";

        private readonly HttpListener mListener;
        private readonly string mDataDir;
        private readonly Thread mThread;

        public int Port { get; private set; }
        public string Url { get { return "http://127.0.0.1:" + Port; } }

        private Server(int port, string dataDir)
        {
            Port = port;
            mDataDir = dataDir;
            mListener = new HttpListener();
            mListener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            mListener.Start();
            PvP = Relay.Start(0);
            mThread = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
            mThread.Start();
        }

        /// <summary>
        /// Starts answering on http://127.0.0.1:PORT/ from the data files of dataDir
        /// (the _DummyAPI folder); port 0 takes a free port (see Url). Dispose() stops it.
        /// </summary>
        public static Server Start(int port, string dataDir)
        {
            return new Server(port == 0 ? FreePort() : port, dataDir);
        }

        /// <summary>The PvP socket servers (Relay), started with the HTTP server.</summary>
        public Relay PvP { get; private set; }

        internal static int FreePort()
        {
            var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose()
        {
            try { mListener.Stop(); mListener.Close(); } catch (Exception) { }
            PvP.Dispose();
        }

        private void Loop()
        {
            while (mListener.IsListening)
            {
                HttpListenerContext context;
                try { context = mListener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string reply;
            try
            {
                reply = Reply(context.Request);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("[GameServer] " + context.Request.Url.AbsolutePath + ": " + e);
                reply = Encode(ErrorReply("errors.server.exception"));
            }
            try
            {
                var bytes = Encoding.UTF8.GetBytes(reply);
                context.Response.ContentType = "text/plain; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception) { }
        }

        private string Reply(HttpListenerRequest request)
        {
            string path = request.Url.AbsolutePath;
            if (path.StartsWith(API_ROOT + "/", StringComparison.Ordinal))
            {
                path = path.Substring(API_ROOT.Length);
            }
            JSONNode requestNode = ReadRequest(request);
            JSONNode requestData = requestNode != null ? requestNode["data"] : null;

            string file = Path.Combine(mDataDir, path.TrimStart('/') + ".txt");
            if (!File.Exists(file))
            {
                Console.Error.WriteLine("[GameServer] no data file for " + path + " (" + file + ")");
                return Encode(ErrorReply("errors.api.notfound"));
            }
            Console.Error.WriteLine("[GameServer] " + path);
            JSONNode reply = JSON.Parse(File.ReadAllText(file, Encoding.UTF8));
            reply["time"] = new JSONData(Now());
            JSONNode data = reply["data"];
            if (data != null)
            {
                data = Fill(data, PvP.Url);
                if (requestData != null)
                {
                    foreach (JSONNode field in reply[ECHO_KEY].Childs)
                    {
                        if (requestData[field.Value] != null) { data[field.Value] = requestData[field.Value]; }
                    }
                }
                reply["data"] = data;
            }
            reply.Remove(ECHO_KEY);
            return Encode(reply);
        }

        /// <summary>The form's data=<hex> (or plain JSON), decoded with the project's AESUtils.</summary>
        private static JSONNode ReadRequest(HttpListenerRequest request)
        {
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.ASCII))
            {
                body = reader.ReadToEnd();
            }
            string value = null;
            foreach (var pair in body.Split('&'))
            {
                if (pair.StartsWith("data=", StringComparison.Ordinal))
                {
                    value = pair.Substring("data=".Length);
                }
            }
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            if (!value.StartsWith("{", StringComparison.Ordinal))
            {
                AESUtils.ToDecodeAndUnzip(ref value);
            }
            return JSON.Parse(value);
        }

        /// <summary>Replaces each "@ws..." string of the data file by the socket servers' URL.</summary>
        private static JSONNode Fill(JSONNode node, string socketUrl)
        {
            if (node is JSONClass)
            {
                var result = new JSONClass();
                foreach (var key in node.Keys)
                {
                    result[key] = Fill(node[key], socketUrl);
                }
                return result;
            }
            if (node is JSONArray)
            {
                var result = new JSONArray();
                foreach (JSONNode child in node.Childs)
                {
                    result.Add(Fill(child, socketUrl));
                }
                return result;
            }
            string text = node.Value;
            if (text != null && text.StartsWith(SOCKET_MARK, StringComparison.Ordinal))
            {
                return new JSONData(socketUrl + text.Substring(SOCKET_MARK.Length));
            }
            return node;
        }

        private static JSONNode ErrorReply(string status)
        {
            var reply = new JSONClass();
            reply["status"] = status;
            reply["time"] = new JSONData(Now());
            var version = new JSONClass();
            version["required"] = "2.9.4";
            version["latest"] = "2.9.4";
            reply["app_version"] = version;
            reply["data"] = new JSONClass();
            return reply;
        }

        private static string Encode(JSONNode reply)
        {
            string text = reply.ToString();
            AESUtils.ToZipAndEncode(ref text);
            return text;
        }

        private static double Now()
        {
            return Math.Floor((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds);
        }
    }
}
