/*
 * Runs ChatGPTService's two minute-making calls against the server started once for this test
 * class. Because that server echoes the instruction as a heading and each distinct transcript line
 * as a bullet, the assertions only check that the language and every line reach the reply.
 */
using SmartConference.Service;
using System;
using System.Configuration;
using System.Threading.Tasks;
using WebSocketSharp.Server;
using Xunit;

namespace SmartConference.Tests
{
    public class ChatGPTServiceTests : IClassFixture<ChatGPTServiceTests.StandIn>
    {
        /// <summary>
        /// The stand-in server at the configured OpenAI endpoint.
        /// </summary>
        public class StandIn : IDisposable
        {
            /// <summary>
            /// Only the port of the configured endpoint is taken, since Start always binds the
            /// loopback address; 7200 sets the websocket's meeting time, which these tests never
            /// read.
            /// </summary>
            private readonly HttpServer server = StandInServer.Program.Start(new Uri(ConfigurationManager.AppSettings["OpenAIEndpoint"]).Port, 7200);

            public void Dispose()
            {
                server.Stop();
            }
        }

        [Fact]
        public async Task MinutesAreMadeFromTheTranscript()
        {
            string minutes = await new ChatGPTService().getMeetingMinute("We ship on Friday.\nAlice writes the notes.", "English");

            Assert.Contains("English", minutes);
            Assert.Contains("We ship on Friday.", minutes);
            Assert.Contains("Alice writes the notes.", minutes);
        }

        [Fact]
        public async Task MinutesAreAskedForInAnotherLanguage()
        {
            string minutes = await new ChatGPTService().reGetMeetingMinute("- We ship on Friday.", "日本語");

            Assert.Contains("日本語", minutes);
            Assert.Contains("We ship on Friday.", minutes);
        }
    }
}
