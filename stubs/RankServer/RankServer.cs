// Stand-in for the game's PHP ranking server: an HttpListener on 127.0.0.1 that keeps what is
// posted in memory and answers save_data.php, load_data.php and load_ranking_list.php as
// LFServerComponent reads them ("O:" or "E:", bodies as md5-hex|base64).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace RankServer
{
    public sealed class RankServer : IDisposable
    {
        private sealed class Entry
        {
            public string Uid;
            public string SubUid;
            public double Score;
            public string Data;
        }

        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, string> saved = new Dictionary<string, string>();
        private readonly Dictionary<string, Dictionary<string, Entry>> rankings = new Dictionary<string, Dictionary<string, Entry>>();
        private readonly object gate = new object();

        public RankServer(int port)
        {
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            listener.Start();
            Task.Run(Serve);
        }

        public static int Main(string[] args)
        {
            if (args.Length != 1 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: RankServer PORT");
                return 2;
            }
            using (new RankServer(port))
            {
                Console.WriteLine("ranking server on 127.0.0.1:" + port);
                Task.Delay(-1).Wait();
            }
            return 0;
        }

        public void Dispose()
        {
            listener.Close();
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                string body;
                using (var reader = new System.IO.StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = await reader.ReadToEndAsync();
                string answer;
                lock (gate)
                    answer = Answer(context.Request.Url.AbsolutePath, Form(body));
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.ContentType = "text/plain; charset=utf-8";
                await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private static Dictionary<string, string> Form(string body)
        {
            var form = new Dictionary<string, string>();
            foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                form[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return form;
        }

        private string Answer(string page, Dictionary<string, string> form)
        {
            form.TryGetValue("uid", out string uid);
            if (string.IsNullOrEmpty(uid))
                return "E:no uid";
            switch (page)
            {
                case "/save_data.php":
                    return Save(uid, form);
                case "/load_data.php":
                    return saved.TryGetValue(uid, out string data) ? "O:" + Encode(data) : "E:no data";
                case "/load_ranking_list.php":
                    return Ranking(uid, form);
                default:
                    return "E:no page " + page;
            }
        }

        private string Save(string uid, Dictionary<string, string> form)
        {
            string data = Decode(form.GetValueOrDefault("data"));
            string ranks = Decode(form.GetValueOrDefault("ranks"));
            if (data == null || ranks == null)
                return "E:md5 check failed";
            JsonObject table;
            try
            {
                table = JsonNode.Parse(ranks) as JsonObject;
            }
            catch (JsonException)
            {
                return "E:ranks are not json";
            }
            if (table == null)
                return "E:ranks are not a table";
            saved[uid] = data;
            foreach (KeyValuePair<string, JsonNode> rank in table)
            {
                if (!rankings.TryGetValue(rank.Key, out Dictionary<string, Entry> entries))
                    rankings[rank.Key] = entries = new Dictionary<string, Entry>();
                entries[uid] = new Entry
                {
                    Uid = uid,
                    SubUid = (string)rank.Value?["su"] ?? "",
                    Score = rank.Value?["s"] != null ? (double)rank.Value["s"] : 0,
                    Data = (string)rank.Value?["d"] ?? "",
                };
            }
            return "O:";
        }

        private string Ranking(string uid, Dictionary<string, string> form)
        {
            rankings.TryGetValue(form.GetValueOrDefault("ranking") ?? "", out Dictionary<string, Entry> entries);
            List<Entry> sorted = (entries?.Values ?? Enumerable.Empty<Entry>()).OrderByDescending(e => e.Score).ToList();
            int.TryParse(form.GetValueOrDefault("from"), out int from);
            if (!int.TryParse(form.GetValueOrDefault("to"), out int to))
                to = sorted.Count - 1;
            var list = new JsonObject();
            for (int i = Math.Max(0, from); i <= to && i < sorted.Count; i++)
                list[i.ToString(CultureInfo.InvariantCulture)] = new JsonObject
                {
                    ["u"] = sorted[i].Uid, ["su"] = sorted[i].SubUid, ["s"] = sorted[i].Score, ["d"] = sorted[i].Data,
                };
            int mine = sorted.FindIndex(e => e.Uid == uid);
            var root = new JsonObject
            {
                ["count"] = sorted.Count,
                ["myorder"] = mine + 1,
                ["myscore"] = mine < 0 ? 0 : sorted[mine].Score,
                ["mydata"] = mine < 0 ? null : sorted[mine].Data,
                ["data"] = list.ToJsonString(),
            };
            return "O:" + Encode(root.ToJsonString());
        }

        private static string Md5(byte[] bytes)
        {
            return Convert.ToHexString(MD5.HashData(bytes)).ToLowerInvariant();
        }

        private static string Encode(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            return Md5(bytes) + "|" + Convert.ToBase64String(bytes);
        }

        /// <summary>The text of a md5-hex|base64 body, or null when it is broken.</summary>
        private static string Decode(string body)
        {
            string[] parts = (body ?? "").Split('|');
            if (parts.Length != 2)
                return null;
            try
            {
                byte[] bytes = Convert.FromBase64String(parts[1]);
                return Md5(bytes) == parts[0].ToLowerInvariant() ? Encoding.UTF8.GetString(bytes) : null;
            }
            catch (FormatException)
            {
                return null;
            }
        }
    }
}
