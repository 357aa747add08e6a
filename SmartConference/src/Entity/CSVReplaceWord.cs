/*
 * Pairs a word to be replaced with its replacement, both set by the constructor.
 */
namespace SmartConference.Entity
{
    public class CSVReplaceWord
    {
        public string oldWord { get; set; }

        public string newWord { get; set; }

        public CSVReplaceWord(string oldWord, string newWord)
        {
            this.oldWord = oldWord;
            this.newWord = newWord;
        }
    }
}
