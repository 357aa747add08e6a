using System.Configuration;

namespace SmartConference.Entity
{
    public static class Const
    {
        // server IP
        public static string server = ConfigurationManager.AppSettings["server"] ?? "203.0.113.10:8080";

        // login URL that to server login（clientLogin(login用controller)）
        public static string loginURL = "http://"+server+ "/clientlogin";

        // WebScoket URL 
        public static string websocketURL = "ws://" + server + "/websocket?token=";

        // URL that checks whether login is required
        public static string checkLoginIsRequired = "http://"+server+ "/checkLoginIsRequired";
        
        // save roomNo URL
        public static string saveRoomCodeURL = "http://" + server + "/system/dict/saveRoomCodeBydic";

        // get roomNo URL
        public static string getRoomCodeURL = "http://" + server + "/getMeetingRoomBydic";

        // txt2audio URL
        public static string txt2audioURL = "http://" + server + "/convertTxt2Audio";

        // Vitxt2audio URL
        public static string viTxt2audioURL = "http://" + server + "/convertViTxt2Audio";

        // clear convert cache URL
        public static string clearConvertURL = "http://" + server + "/clearConvertCache";


        // startWithRegistryの時、使われるRegistry名
        public static string registrySource = "DaldeTo";

        // special speaker name
        public static string specialSpeaker = "TESTSPEAKER";

        // whether this is the customer edition
        public static bool isMineRen = true;

        // domain suffix
        public static string domain = "corp.example";
    }
}
