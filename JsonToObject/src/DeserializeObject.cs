/*
 * Deserializes a JSON string into JsonResult with Newtonsoft.Json and returns the first document's
 * subscriptionKey and region.
 */
using Newtonsoft.Json;

namespace JsonToObject
{
    public class DeserializeObject
    {
        public DeserializeObject()
        {
        }
        public string[] ConvertJsonToArray(string jsonString)
        {
            // Index 0 holds subscriptionKey and index 1 holds region.
            string[] arr = new string[2];
            JsonResult root= JsonConvert.DeserializeObject<JsonResult>(jsonString);
            // Only Documents[0] is read, and an empty Documents array throws
            // IndexOutOfRangeException.
            arr[0] = root.Documents[0].subscriptionKey;
            arr[1] = root.Documents[0].region;

            return arr;
        }
    }


    
    public class Documents
    {
        public string id { get; set; }
        public string subscriptionKey { get; set; }
        public string region { get; set; }
    }

    public class JsonResult
    {
        public string _rid { get; set; }
        public Documents[] Documents { get; set; }
        public string _count { get; set; }
    }

}
