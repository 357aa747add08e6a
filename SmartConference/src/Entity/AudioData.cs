/*
 * Carries one client-to-server request: category and command bytes, a conversation id, source and
 * target language codes and a dept number. WebSocketService.Send serializes an instance to JSON,
 * so these property names become the keys of the message.
 */
namespace SmartConference.Entity
{
    /// <summary>
    /// client -> server 
    /// </summary>
    public class AudioData
    {
        public byte category { get; set; }
        public byte command { get; set; }
        public string conversationId { get; set; }
        public string srcLanguage { get; set; }
        public string destLanguage { get; set; }
        /// <summary>
        /// Send also copies this value into WebSocketService.dept before sending.
        /// </summary>
        public long dept { get; set; }

        /// <param name="category"></param>
        /// <param name="command"></param>
        /// <param name="conversationId"></param>
        /// <param name="srcLanguage"></param>
        /// <param name="destLanguage"></param>
        public AudioData(byte category, byte command, string conversationId, string srcLanguage, string destLanguage, long dept)
        {
            this.category = category;
            this.command = command;
            this.conversationId = conversationId;
            this.srcLanguage = srcLanguage;
            this.destLanguage = destLanguage;
            this.dept = dept;
        }

        public AudioData()
        {
        }
    }
}
