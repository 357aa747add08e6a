/*
 * Tests WebSocketService against a Peer that is opened once for the test class at the port and
 * path of Const.websocketURL. Each test queues the replies first and then sends AudioData. The
 * Peer records every message it receives and answers it with the next queued reply. Replies are
 * handled asynchronously, so WaitFor polls until the conversation id of the last reply arrives.
 */
using Newtonsoft.Json;
using SmartConference.Entity;
using SmartConference.Service;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using System.Threading;
using WebSocketSharp;
using WebSocketSharp.Server;
using Xunit;

namespace SmartConference.Tests
{
    public class WebSocketServiceTests : IClassFixture<WebSocketServiceTests.Peer>
    {
        /// <summary>
        /// A websocket peer at the address of Const.websocketURL that answers each message with the next of replies.
        /// </summary>
        public class Peer : IDisposable
        {
            /// <summary>
            /// These queues are static so the tests can fill and read them, because the server
            /// creates the Answer instances itself.
            /// </summary>
            public static readonly ConcurrentQueue<string> replies = new ConcurrentQueue<string>();
            public static readonly ConcurrentQueue<string> received = new ConcurrentQueue<string>();
            private readonly WebSocketServer server;

            public Peer()
            {
                var address = new Uri(Const.websocketURL);
                server = new WebSocketServer(IPAddress.Loopback, address.Port);
                server.AddWebSocketService<Answer>(address.AbsolutePath);
                server.Start();
            }

            public void Dispose()
            {
                server.Stop();
            }

            private class Answer : WebSocketBehavior
            {
                protected override void OnMessage(MessageEventArgs e)
                {
                    received.Enqueue(e.Data);
                    // Replies are taken in queue order, one for each message, so a test must queue
                    // a reply before every send.
                    replies.TryDequeue(out string reply);
                    Send(reply);
                }
            }
        }

        [Fact]
        public void SendPassesTheAudioDataAndTakesTheConversationId()
        {
            var wsService = new WebSocketService("jwt");
            var audioData = new AudioData(0, 0, null, "zh-CN", "en-US,ja-JP", 1001);
            Peer.replies.Enqueue("{\"conversationId\":\"ABCD\",\"remainingTimeSeconds\":\"7200\"}");

            wsService.Send(audioData);

            WaitFor(() => wsService.conversationId == "ABCD");
            Assert.True(Peer.received.TryDequeue(out string json));
            // The Peer receives exactly the Json.NET serialization of the AudioData that was sent.
            Assert.Equal(JsonConvert.SerializeObject(audioData), json);
            // With 7200 seconds left, which is two hours, the flag is 0.
            Assert.Equal("0", wsService.Warningflag);
            wsService.Close();
        }

        [Fact]
        public void WarningflagWarnsUnderHalfAnHourAndWhenTheTimeIsUsedUp()
        {
            var wsService = new WebSocketService("jwt");
            var changes = new ConcurrentQueue<string>();
            // Each change event records the conversation id together with the new flag, so the
            // queue shows which reply changed it.
            wsService.OnValueChanged += (s, e) => changes.Enqueue(wsService.conversationId + wsService.Warningflag);
            // each answer names itself, so that the last one shows that all were handled
            foreach (var remaining in new[] { "A3600", "B1000", "C900", "D-5", "E" })
            {
                Peer.replies.Enqueue("{\"conversationId\":\"" + remaining[0] + "\",\"remainingTimeSeconds\":\"" + remaining.Substring(1) + "\"}");
                wsService.Send(new AudioData(0, 0, null, "zh-CN", "en-US", 1001));
            }

            WaitFor(() => wsService.conversationId == "E");
            // Worked through: 3600 raises no event; 1000 is under half an hour (1800 s) and gives
            // 1; 900 keeps 1 and raises no event; -5 gives 2; the empty value in E raises no event
            // and leaves 2.
            Assert.Equal(new[] { "B1", "D2" }, changes);
            Assert.Equal("2", wsService.Warningflag);
            wsService.Close();
        }

        private static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            // Polls every 20 ms for at most 10 seconds, then checks the condition once more so
            // that a timeout fails the test.
            while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(10))
            {
                Thread.Sleep(20);
            }
            Assert.True(condition());
        }
    }
}
