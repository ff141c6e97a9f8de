// Stand-in for the game's server (not the real server's code): an HTTP listener on 127.0.0.1 that
// answers each API path (POST /api<path>, form body data=<hex>) with the data file of that path,
// <dataDir><path>.txt, the same files AppAPI.LoadDebugJSON reads in WITHOUT_ACCOUNT mode. Requests
// and replies go through the project's own AESUtils (zip + AES with the REVERSID_AES_KEY key).
// In a data file, a string value "@request.NAME" is replaced by the request data's field NAME
// (so a saved deck, a new name or a received gift comes back as posted), "@now" or "@now+MS" /
// "@now-MS" by the server's time in Unix milliseconds (plus/minus MS), and "time" is set to now.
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
        private const string REQUEST_MARK = "@request.";
        private const string NOW_MARK = "@now";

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
            mThread = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
            mThread.Start();
        }

        /// <summary>
        /// Starts answering on http://127.0.0.1:PORT/ from the data files of dataDir
        /// (the _DummyAPI folder); port 0 takes a free port (see Url). Dispose() stops it.
        /// </summary>
        public static Server Start(int port, string dataDir)
        {
            if (port == 0)
            {
                var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            return new Server(port, dataDir);
        }

        public void Dispose()
        {
            try { mListener.Stop(); mListener.Close(); } catch (Exception) { }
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
            JSONNode reply = JSON.Parse(File.ReadAllText(file, Encoding.UTF8));
            reply["time"] = new JSONData(Now());
            JSONNode data = reply["data"];
            if (data != null)
            {
                reply["data"] = Fill(data, requestData ?? new JSONClass());
            }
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

        /// <summary>Replaces each "@request.NAME" string of the data file by the request's NAME.</summary>
        private static JSONNode Fill(JSONNode node, JSONNode requestData)
        {
            if (node is JSONClass)
            {
                var result = new JSONClass();
                foreach (var key in node.Keys)
                {
                    result[key] = Fill(node[key], requestData);
                }
                return result;
            }
            if (node is JSONArray)
            {
                var result = new JSONArray();
                foreach (JSONNode child in node.Childs)
                {
                    result.Add(Fill(child, requestData));
                }
                return result;
            }
            string text = node.Value;
            if (text != null && text.StartsWith(REQUEST_MARK, StringComparison.Ordinal))
            {
                JSONNode posted = requestData[text.Substring(REQUEST_MARK.Length)];
                return posted ?? new JSONData(string.Empty);
            }
            if (text != null && text.StartsWith(NOW_MARK, StringComparison.Ordinal))
            {
                double offset = 0;
                if (text.Length > NOW_MARK.Length)
                {
                    offset = double.Parse(text.Substring(NOW_MARK.Length), System.Globalization.CultureInfo.InvariantCulture);
                }
                return new JSONData(Now() + offset);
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
