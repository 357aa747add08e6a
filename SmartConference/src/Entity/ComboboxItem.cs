/*
 * One selectable list entry: shown Text, stored Value and a checked flag.
 */
namespace SmartConference.Entity
{
    public class ComboBoxItem
    {
        public bool IsCheched { get; set; }
        public string Text { get; set; }
        public string Value { get; set; }
    }
}
