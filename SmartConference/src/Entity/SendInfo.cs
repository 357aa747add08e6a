namespace SmartConference.Entity
{
    /// <summary>
    /// クライアント受け取るメッセージの形式
    /// </summary>
    class SendInfo
    {
        public string conversationId { get; set; }  //returned from server
        /// <summary>
        /// Kept as a string, but WebSocketService parses it with int.Parse, so it must hold an
        /// integer.
        /// </summary>
        public string remainingTimeSeconds { get; set; } //returned from server
    }
}
