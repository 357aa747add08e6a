/*
 * Shape of a translation response: source and target languages plus a list of pairs, each holding
 * the source text src and the translated text dst.
 */
using System.Collections.Generic;

namespace SmartConference.Entity
{
    /// <summary>
    /// 百度の翻訳モデル
    /// </summary>
    public class TranslateResult
    {


        public string from { get; set; }
        public string to { get; set; }
        public List<TransResult> trans_result { get; set; }

        public class TransResult
        {
            public string src {get;set;}

            public string dst { get; set; }
        }
    }

}
