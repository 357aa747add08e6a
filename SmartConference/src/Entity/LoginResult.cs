/*
 * Shape of a login response: a code, a message, and user data with contact details, department id,
 * subscription, region, the available language models, a token and app credentials. ModelResult is
 * a separate pair of a language and an endpoint id.
 */
using System.Collections.Generic;


namespace SmartConference.Entity
{
    public class LoginResult
    {
        public string code { get; set; }
        public string msg { get; set; }
        public Data data { get; set; }

        public class Data
        {
            public long id { get; set; }
            public string username { get; set; }
            public string nickname { get; set; }
            public string picture { get; set; }
            public string phone { get; set; }
            public string email { get; set; }
            public long deptid { get; set; }
            public string subscription { get; set; }
            public string region { get; set; }
            /// <summary>
            /// LangComboBoxItem's model constructor turns this list into picker entries.
            /// </summary>
            public List<LanguageModel> languageModelList { get; set; }
            public string jwt { get; set; }
            public string appid { get; set; }
            public string secretkey { get; set; }
        }
    }

    class ModelResult
    {
        public string language { get; set; }
        public string endpointid { get; set; }
    }
}
