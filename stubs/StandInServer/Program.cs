// Stand-in for the conference server and for OpenAI's chat completions, so that SmartConference
// runs on one machine: sign-in, the meeting-time websocket, text-to-speech and the meeting
// minutes are answered here, with no accounts, no speech and no model behind them.
// Usage: StandInServer.exe [port] [meetingSeconds]   (defaults: 8080 and 7200; 127.0.0.1 only)
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace StandInServer
{
    /// <summary>
    /// Serves the sign-in, text-to-speech and chat-completion posts, plus a meeting-time websocket,
    /// from one HttpServer on the loopback address only. Start returns the running server so that
    /// callers can stop it, and every MeetingTime connection shares one dictionary of first message
    /// times, keyed by department.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            int meetingSeconds = args.Length > 1 ? int.Parse(args[1]) : 7200;
            Start(port, meetingSeconds);
            Console.WriteLine("Stand-in server on 127.0.0.1:" + port + ", meeting time " + meetingSeconds + " s");
            Thread.Sleep(Timeout.Infinite);
        }

        public static HttpServer Start(int port, int meetingSeconds)
        {
            var server = new HttpServer(IPAddress.Loopback, port);
            var firstMessages = new ConcurrentDictionary<long, DateTime>();
            server.AddWebSocketService<MeetingTime>("/websocket", behavior =>
            {
                behavior.meetingSeconds = meetingSeconds;
                behavior.firstMessages = firstMessages;
            });
            server.OnPost += (sender, e) =>
            {
                string body;
                using (var reader = new StreamReader(e.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                string path = e.Request.Url.AbsolutePath;
                string answer;
                if (path == "/clientlogin")
                {
                    answer = Login(HttpUtility.ParseQueryString(body)["username"]);
                }
                else if (path == "/convertTxt2Audio")
                {
                    var form = HttpUtility.ParseQueryString(body);
                    Console.WriteLine("speak [" + form["tolang"] + "] " + form["txtValue"]);
                    answer = "ok";
                }
                else if (path.EndsWith("/chat/completions"))
                {
                    answer = ChatCompletion(JObject.Parse(body));
                }
                else
                {
                    e.Response.StatusCode = 404;
                    answer = "";
                }
                e.Response.ContentType = "application/json; charset=utf-8";
                e.Response.WriteContent(Encoding.UTF8.GetBytes(answer));
            };
            server.Start();
            return server;
        }

        private static string Login(string username)
        {
            if (string.IsNullOrEmpty(username))
            {
                return JsonConvert.SerializeObject(new { code = "401", msg = "A user name is needed to sign in." });
            }
            var languages = new[] { new[] { "zh-CN", "中文" }, new[] { "ja-JP", "日本語" }, new[] { "en-US", "English" } };
            return JsonConvert.SerializeObject(new
            {
                code = "200",
                msg = "success",
                data = new
                {
                    id = 1,
                    username,
                    nickname = username,
                    deptid = 1001,
                    subscription = "stand-in",
                    region = "local",
                    // an unsigned token that names the user
                    jwt = Base64Url("{\"alg\":\"none\"}") + "." + Base64Url(JsonConvert.SerializeObject(new { sub = username })) + ".",
                    languageModelList = languages.Select(l => new { language = new { languageCode = l[0], languageName = l[1] } })
                }
            });
        }

        private static string Base64Url(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        /// <summary>
        /// No model: the instruction becomes the heading and the distinct lines of the user's
        /// text are listed under it.
        /// </summary>
        private static string ChatCompletion(JObject request)
        {
            string instruction = "", text = "";
            foreach (var message in request["messages"])
            {
                var content = message["content"];
                string value = content.Type == JTokenType.Array ? string.Concat(content.Select(part => (string)part["text"])) : (string)content;
                if ((string)message["role"] == "user")
                {
                    text += value + "\n";
                }
                else
                {
                    instruction += value;
                }
            }
            var lines = text.Split('\n').Select(l => l.Trim().TrimStart('#', '-', ' ')).Where(l => l != "").Distinct();
            string minutes = "# " + instruction + "\n" + string.Join("\n", lines.Select(l => "- " + l));
            // Token counts are always zero here, whereas OpenAI's chat completions report the
            // tokens that were used.
            return JsonConvert.SerializeObject(new
            {
                id = "chatcmpl-standin",
                @object = "chat.completion",
                created = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                model = (string)request["model"],
                choices = new[] { new { index = 0, message = new { role = "assistant", content = minutes }, finish_reason = "stop" } },
                usage = new { prompt_tokens = 0, completion_tokens = 0, total_tokens = 0 }
            });
        }

        /// <summary>
        /// Answers each AudioData with the conversation id and the department's meeting time left.
        /// </summary>
        private class MeetingTime : WebSocketBehavior
        {
            internal int meetingSeconds;
            internal ConcurrentDictionary<long, DateTime> firstMessages;

            protected override void OnMessage(MessageEventArgs e)
            {
                var audioData = JObject.Parse(e.Data);
                string conversationId = (string)audioData["conversationId"];
                if (string.IsNullOrEmpty(conversationId))
                {
                    conversationId = Guid.NewGuid().ToString("N");
                }
                DateTime first = firstMessages.GetOrAdd((long)audioData["dept"], DateTime.UtcNow);
                int remaining = meetingSeconds - (int)(DateTime.UtcNow - first).TotalSeconds;
                Send(JsonConvert.SerializeObject(new { conversationId, remainingTimeSeconds = remaining.ToString() }));
            }
        }
    }
}
