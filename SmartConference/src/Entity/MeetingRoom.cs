/*
 * A meeting room entry with display Text and stored Value.
 */
namespace SmartConference.Entity
{
    public class MeetingRoom
    {
        public string Text { get; set; }
        public string Value { get; set; }
    }
}
