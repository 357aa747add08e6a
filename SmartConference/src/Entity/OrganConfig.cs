/*
 * Holds three plain strings, IOS, AN and version, with no logic.
 */
using Newtonsoft.Json;

namespace SmartConference.Entity
{
    /// <summary>
    /// 厂商配置
    /// </summary>
    public class OrganConfig
    {

        public string IOS { get; set; }

        public string AN { get; set; }

        public string version {get;set;}

    }
}
