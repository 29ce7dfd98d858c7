// Stand-in for the game's web servers, all on one HttpListener (their paths don't collide):
// the api server (Global.apiServer: /loginm/, /users/, /setup, /android_store/, /events/<name>,
// /images/avatar/<id>-l.png, the POSTs of ExtraBonus and WebViewInterface), the kansen server
// (Global.kansenUrl: /games/), the images server (Native.GetImagesURL: /kakoi/X-xs.png, /tesuji/,
// /senpou/, /special/, /events/<name>/bg.png) and the sound server (Native.GetSoundURL:
// /voicelist.csv, the .mp3 files). Pages are placeholders: the web view is the device's.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace Servers
{
    class WebServer
    {
        /// <summary>A 1x1 transparent PNG.</summary>
        static readonly byte[] Png =
        {
            0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0x00, 0x00, 0x0D, 0x49, 0x48, 0x44, 0x52,
            0x00, 0x00, 0x00, 0x01, 0x00, 0x00, 0x00, 0x01, 0x08, 0x06, 0x00, 0x00, 0x00, 0x1F, 0x15, 0xC4,
            0x89, 0x00, 0x00, 0x00, 0x0A, 0x49, 0x44, 0x41, 0x54, 0x78, 0x9C, 0x63, 0x00, 0x01, 0x00, 0x00,
            0x05, 0x00, 0x01, 0x0D, 0x0A, 0x2D, 0xB4, 0x00, 0x00, 0x00, 0x00, 0x49, 0x45, 0x4E, 0x44, 0xAE,
            0x42, 0x60, 0x82,
        };

        /// <summary>One silent MPEG-1 layer III frame (128 kbit/s, 44.1 kHz, mono): a header and zeros.</summary>
        static readonly byte[] Mp3 = SilentMp3();

        /// <summary>The downloadable voices, Voice.List from Win_Easy to Login_LongTimeAgo (ids 0..20).</summary>
        static readonly string[] Voices =
        {
            "win_easy", "win_normal", "win_hard", "lose_easy", "lose_normal", "lose_hard", "lose_nebari",
            "lose_tekitou", "draw", "no_game", "kishin_come", "kishin_notcome", "kishin_escape", "kishin_full",
            "gradeup", "rankup_1st", "rankup", "rankup_soon_1st", "rankup_soon", "gradeup_soon", "login_longtimeago",
        };

        readonly HttpListener http = new HttpListener();
        /// <summary>Order ids already granted (kept in memory for the server's life).</summary>
        readonly HashSet<string> granted = new HashSet<string>();
        /// <summary>Every request handled, "METHOD /path?query" and a POST's form (tests read it).</summary>
        public static readonly System.Collections.Concurrent.ConcurrentQueue<string> Requests = new System.Collections.Concurrent.ConcurrentQueue<string>();

        public WebServer(int port)
        {
            http.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public void Start()
        {
            http.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext ctx = http.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
                }
            }) { IsBackground = true }.Start();
        }

        void Handle(HttpListenerContext ctx)
        {
            HttpListenerRequest req = ctx.Request;
            string path = req.Url.AbsolutePath;
            int status = 200;
            string type;
            byte[] body;
            string posted = string.Empty;
            try
            {
                if (req.HttpMethod == "POST")
                {
                    type = "text/plain; charset=utf-8";
                    Dictionary<string, string> form = ReadForm(req);
                    posted = " " + string.Join("&", form.Keys.Select(k => k + "=" + form[k]));
                    body = Encoding.UTF8.GetBytes(Post(path, form, out status));
                }
                else if (path == "/voicelist.csv")
                {
                    type = "text/csv; charset=utf-8";
                    var csv = new StringBuilder();
                    for (int i = 0; i < Voices.Length; i++)
                    {
                        // id,count,folder,name1,...: files are <folder><name>.mp3 on this server.
                        csv.AppendFormat("{0},2,voice/{1}/,{1}_1,{1}_2\n", i, Voices[i]);
                    }
                    body = Encoding.UTF8.GetBytes(csv.ToString());
                }
                else if (path.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
                {
                    type = "image/png";
                    body = Png;
                }
                else if (path.EndsWith(".mp3", StringComparison.OrdinalIgnoreCase))
                {
                    type = "audio/mpeg";
                    body = Mp3;
                }
                else
                {
                    type = "text/html; charset=utf-8";
                    string name = WebUtility.HtmlEncode(WebUtility.UrlDecode(path));
                    body = Encoding.UTF8.GetBytes("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + name +
                        "</title></head><body><h1>" + name + "</h1><p>Stand-in page.</p></body></html>");
                }
            }
            catch (Exception e)
            {
                status = 500;
                type = "text/plain; charset=utf-8";
                body = Encoding.UTF8.GetBytes(e.Message);
            }
            Requests.Enqueue(req.HttpMethod + " " + req.Url.PathAndQuery + posted);
            try
            {
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = type;
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
            catch (Exception)
            {
                // The client went away.
            }
            Console.WriteLine("web {0} {1} -> {2} {3} {4} bytes", req.HttpMethod, req.Url.PathAndQuery, status, type, body.Length);
        }

        string Post(string path, Dictionary<string, string> form, out int status)
        {
            status = 200;
            if (!path.StartsWith("/users/add_android_item/") && !path.StartsWith("/users/add_special_gift/"))
            {
                return "OK";
            }
            // ExtraBonus and the billing plug-in: grant once per order id; "既に" marks a repeat.
            form.TryGetValue("order_id", out string orderId);
            form.TryGetValue("product_id", out string productId);
            if (string.IsNullOrEmpty(orderId))
            {
                status = 400;
                return "order_id がありません。";
            }
            bool first;
            lock (granted)
            {
                first = granted.Add(orderId);
            }
            return first
                ? string.Format("ありがとうございます。{0}を付与しました。", string.IsNullOrEmpty(productId) ? "アイテム" : productId)
                : "このご注文は既に付与済みです。";
        }

        static Dictionary<string, string> ReadForm(HttpListenerRequest req)
        {
            var form = new Dictionary<string, string>();
            string body;
            using (var reader = new StreamReader(req.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            // WWWForm posts application/x-www-form-urlencoded.
            foreach (string pair in body.Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0)
                {
                    form[WebUtility.UrlDecode(pair.Substring(0, eq))] = WebUtility.UrlDecode(pair.Substring(eq + 1));
                }
            }
            return form;
        }

        static byte[] SilentMp3()
        {
            // 144 * 128000 / 44100 = 417 bytes per frame; all-zero side info and data is silence.
            var frame = new byte[417];
            frame[0] = 0xFF;
            frame[1] = 0xFB;
            frame[2] = 0x90;
            frame[3] = 0xC4;
            return frame;
        }
    }
}
