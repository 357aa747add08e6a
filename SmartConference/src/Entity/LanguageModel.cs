/*
 * Describes one language by code, name and description, together with an endpoint id.
 */
namespace SmartConference.Entity
{
    public class LanguageModel
    {

        public LanguageInfo language;

        public string endpointId;

        public class LanguageInfo
        {
            public string languageCode;

            public string languageName;

            public string description;
        }
    }
}
