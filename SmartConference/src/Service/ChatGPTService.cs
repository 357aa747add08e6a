/*
 * Builds minutes of a meeting transcript, and translations of them, through the OpenAI chat API.
 * The client is made once from the app settings OpenAIEndpoint, OpenAIModel and OpenAIKey. Both
 * public methods send one system instruction naming the language plus the text as the user
 * message, and return the reply's text.
 */
using OpenAI;
using OpenAI.Chat;
using System;
using System.ClientModel;
using System.Configuration;
using System.Threading.Tasks;

namespace SmartConference.Service
{
    class ChatGPTService
    {
        private readonly ChatClient client;

        public ChatGPTService()
        {
            var options = new OpenAIClientOptions();
            string endpoint = ConfigurationManager.AppSettings["OpenAIEndpoint"];
            // An empty or missing endpoint setting keeps the library's default endpoint.
            if (!string.IsNullOrEmpty(endpoint))
            {
                options.Endpoint = new Uri(endpoint);
            }
            client = new ChatClient(ConfigurationManager.AppSettings["OpenAIModel"], new ApiKeyCredential(ConfigurationManager.AppSettings["OpenAIKey"]), options);
        }

        /// <summary>
        /// The minutes of the transcript, written in the named language.
        /// </summary>
        public Task<string> getMeetingMinute(string transcript, string language)
        {
            return ask("Write the meeting minutes of this transcript in " + language + ": the topics, the decisions and the action items.", transcript);
        }

        /// <summary>
        /// The same minutes in another language.
        /// </summary>
        public Task<string> reGetMeetingMinute(string minutes, string language)
        {
            return ask("Translate these meeting minutes into " + language + ", keeping their layout.", minutes);
        }

        private async Task<string> ask(string instruction, string text)
        {
            ChatCompletion completion = await client.CompleteChatAsync(new SystemChatMessage(instruction), new UserChatMessage(text));
            // Only the first content part of the reply is returned.
            return completion.Content[0].Text;
        }
    }
}
