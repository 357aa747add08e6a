/*
 * Runs live speech recognition and translation with the Speech SDK's TranslationRecognizer and
 * sends every result to three places: the Subtitle view, local log files, and OSS text objects
 * that other clients read. StartSpeechAsync serves one speaker, using either the microphone or
 * system loopback audio. StartSpeechForConvAsync serves a conversation: each user uploads their
 * own _ing and _ed objects, and a timer pulls the other participants' objects through
 * GetConvTranscribe. All state is static and shared, including recognizer, subtitle,
 * subscriptionKey, region, recordService, the cached replacement words, lsToLangs, messagePool and
 * curUsername. region is read here but not assigned in this class, so a caller must set it before
 * starting. When a session stops, its handler checks connectivity every five seconds, calls the
 * same entry point again, and only then lets the old recognizer be disposed. leaveAsync stops the
 * current recognizer and any recording.
 */
using CsvHelper;
using Microsoft.CognitiveServices.Speech;
using Microsoft.CognitiveServices.Speech.Audio;
using Microsoft.CognitiveServices.Speech.Translation;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Interop;
using SmartConference.Entity;
using SmartConference.Utils;
using SmartConference.View;
using NAudio.Wave; // 导入 NAudio 命名空间
using NAudio.CoreAudioApi; // 导入 NAudio 命名空间
using static SmartConference.View.Subtitle;
using System.Windows.Automation;
using System.Windows.Threading;
using Newtonsoft.Json;
using System.IO.Compression;

namespace SmartConference.Service
{
    /// <summary>
    /// Every start overwrites the static recognizer and subtitle fields, so leaveAsync and later
    /// handlers act on whichever session was started last.
    /// </summary>
    internal static class MeetingService
    {
        #region 全局字段
        /// <summary>
        /// Assigned by the using statement in each entry point. It is read by leaveAsync and by the
        /// SessionStopped handlers when they stop recognition.
        /// </summary>
        public static TranslationRecognizer recognizer;
        /// <summary>
        /// Bit flags that InternetGetConnectedState writes into its out parameter. IsOnLine tests
        /// them.
        /// </summary>
        private const int INTERNET_CONNECTION_MODEM = 0x1;
        private const int INTERNET_CONNECTION_LAN = 0x2;
        private const int INTERNET_CONNECTION_PROXY = 0x4;
        private const int INTERNET_CONNECTION_MODEM_BUSY = 0x8;
        /// <summary>
        /// wininet returns true when the machine reports any connection and writes the connection
        /// kind as flags; the second argument must be 0.
        /// </summary>
        [DllImport("wininet.dll")]
        private extern static bool InternetGetConnectedState(out int connectionDescription, int reservedValue);
        //词典替换
        public static List<CSVReplaceWord> recordsLst = new List<CSVReplaceWord>();
        public static List<ComboBoxItem> langList = new List<ComboBoxItem>();
        /// <summary>
        /// Created on the first non-empty final result when recording is requested. leaveAsync
        /// stops it and sets it back to null.
        /// </summary>
        public static RecordService recordService;
        /// <summary>
        /// Replaced by each start before any handler runs. Every display call, whether from
        /// recognizer events or polling, goes through it.
        /// </summary>
        public static Subtitle subtitle;
        /// <summary>
        /// Taken from loginResult.data.subscription on each start and used together with region to
        /// build the SpeechTranslationConfig.
        /// </summary>
        public static string subscriptionKey;
        public static string region;
        public static bool isMainScreen = true;
        public static bool isInitialization = true;
        public static bool ifConvertTxt2Audio = false;
        public static AudioData audioData;
        #endregion

        /// <summary>
		/// 开始语言识别和翻译
		/// </summary>
		public static async Task StartSpeechAsync(List<string> fromlang, string[] tolangs, Subtitle subtitle, object metWindow, string loginName, LoginResult loginResult, bool isRecord, string dataSource)
        {
            // OSS object names depend on the department id; for example, deptid 7 gives
            // "translating-7.txt" and "translated-7.txt".
            string translating = "translating-" + loginResult.data.deptid + ".txt";
            string translated = "translated-" + loginResult.data.deptid + ".txt";
            subscriptionKey = loginResult.data.subscription;

            // Runs before both files are reset below, so the previous contents are handled before
            // they are overwritten.
            FileUtil.ZipOldFile();
            //初始化翻译中oss文件

            //translated
            string filePath = FileUtil.openOssFile(true);
            // The order matters: openOssFile(true) picks the file that write("") empties. That
            // file's empty bytes are then uploaded, so readers of the translated object start from
            // nothing.
            FileUtil.write("");
            FileUtil.writeOssFile(File.ReadAllBytes(@filePath), translated);

            //translating
            filePath = FileUtil.openOssFile(false);
            // Same reset for the translating object, after openOssFile(false) has selected the
            // in-progress file.
            FileUtil.write("");
            FileUtil.writeOssFile(File.ReadAllBytes(@filePath), translating);

            // Set before the recognizer starts because every handler below displays through the
            // static field.
            MeetingService.subtitle = subtitle;

            SpeechTranslationConfig config = null;
            try
            {
                // If this throws, the message is shown and execution continues with config still
                // null.
                config = SpeechTranslationConfig.FromSubscription(subscriptionKey, region);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            // fromlang Source language
            config.SpeechRecognitionLanguage = fromlang[0];
            // toLanguages Target translation languages
            foreach (var tolang in tolangs)
            {
                // Each target added here becomes a key in e.Result.Translations in the handlers
                // below.
                config.AddTargetLanguage(tolang);
            }
            //Continuous language identification
            config.SetProperty(PropertyId.SpeechServiceConnection_LanguageIdMode, "Continuous");

            AudioConfig audioConfig = null;
            PushAudioInputStream pushStream = null;
            WasapiLoopbackCapture capture = null;
            WaveIn waveIn = null;
            // "speaker" captures system playback into a push stream. "mic" and every other value
            // use the default microphone. A null dataSource throws NullReferenceException here.
            if (dataSource.Equals("mic"))
            {
                audioConfig = AudioConfig.FromDefaultMicrophoneInput();
            }
            else if (dataSource.Equals("speaker"))
            {
                // These capture objects exist only in the speaker branch. The null-conditional
                // disposals at the end depend on that.
                waveIn = new WaveIn();
                capture = new WasapiLoopbackCapture();

                // 设置音频参数
                waveIn.WaveFormat = new WaveFormat(16000, 16, 1);
                // 16 kHz, 16-bit mono PCM is the default format a push stream created without an
                // explicit format expects, so the bytes written to it are read in that layout.
                capture.WaveFormat = new WaveFormat(16000, 16, 1);

                // The push stream is the only path from the loopback capture to the recognizer,
                // which reads it through audioConfig.
                pushStream = AudioInputStream.CreatePushStream();
                audioConfig = AudioConfig.FromStreamInput(pushStream);
            }
            else
            {
                audioConfig = AudioConfig.FromDefaultMicrophoneInput();
            }

            //识别多语言
            var autoDetectSourceLanguageConfig = new List<SourceLanguageConfig>();
            // The account's language models come from the login response and decide whether a
            // source language uses a custom endpoint.
            var languageModelList = loginResult.data.languageModelList;
            // Every source language is matched against the account's language models; a language
            // with no matching model adds no entry, and one with several matches adds one entry
            // per match. A model with an endpointId selects that custom endpoint. When nothing
            // matches, the source languages are detected with the base models.
            foreach (var fromModel in fromlang)
            {
                foreach (var languageModel in languageModelList)
                {
                    if (languageModel.language.languageCode.Equals(fromModel))
                    {
                        if (languageModel.endpointId != null)
                        {
                            autoDetectSourceLanguageConfig.Add(SourceLanguageConfig.FromLanguage(fromModel, languageModel.endpointId));
                        }
                        else
                        {
                            autoDetectSourceLanguageConfig.Add(SourceLanguageConfig.FromLanguage(fromModel));
                        }

                    }
                }

            }
            if (autoDetectSourceLanguageConfig.Count == 0)
            {
                // Fallback: with no matching model, every requested source language is added with
                // its base model.
                autoDetectSourceLanguageConfig.AddRange(fromlang.Select(fromModel => SourceLanguageConfig.FromLanguage(fromModel)));
            }
            var autoDetectSourceLanguageConfigArray = autoDetectSourceLanguageConfig.ToArray();
            AutoDetectSourceLanguageConfig autoConfig = null;
            try
            {
                // If building this fails, the error is only written to the console and autoConfig
                // stays null when the recognizer is created.
                autoConfig =
                AutoDetectSourceLanguageConfig.FromSourceLanguageConfigs(autoDetectSourceLanguageConfigArray);
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.ToString());
            }

            // The recognizer is disposed when this using block ends, and the block only ends when
            // completionSource completes: once the session has stopped and either a reconnect has
            // started a new recognizer or none is wanted. The captures and the push stream go with it.
            using (recognizer = new TranslationRecognizer(config, autoConfig, audioConfig))
            {
                // Completed only by the SessionStopped handler. Awaiting it keeps this method, and
                // so the recognizer, alive.
                var completionSource = new TaskCompletionSource<bool>();
                // Recognition starts before the handlers are attached and before loopback capture
                // begins, so events raised in that gap reach no handler.
                await recognizer.StartContinuousRecognitionAsync();
                if (dataSource.Equals("speaker"))
                {
                    capture.StartRecording();
                    // Each loopback chunk goes straight into the push stream.
                    capture.DataAvailable += (s, e) =>
                    {
                        if (e.BytesRecorded == 0)
                        {
                            return;
                        }
                        // Only the first BytesRecorded bytes of e.Buffer are valid, so only that
                        // many are written.
                        pushStream.Write(e.Buffer, e.BytesRecorded);
                    };
                    // 开始音频捕获
                    waveIn.StartRecording();
                    // Microphone chunks from waveIn are checked for length and then dropped; only
                    // the loopback capture feeds the recognizer.
                    waveIn.DataAvailable += (s, e) =>
                    {
                        if (e.BytesRecorded == 0)
                        {
                            return;
                        }
                    };
                }

                // Recognized
                string tolang;
                // Final results: replace words, log, upload, write transcripts, send to speech
                // synthesis, then display.
                recognizer.Recognized += (s, e) =>
                {
                    // Recording starts lazily on the first final result of a recorded session and
                    // stays on until leaveAsync.
                    if (isRecord && recordService == null)
                    {
                        recordService = new RecordService("");
                        recordService.StartRecording();
                    }
                    // Results with empty text are skipped entirely, so nothing is uploaded, logged
                    // or displayed for them.
                    if (!e.Result.Text.Equals(string.Empty))
                    {
                        if (isRecord)
                        {
                            // The source text is written with false and each translation with
                            // true, so the two kinds of line can be told apart.
                            FileUtil.write(e.Result.Text, false);
                        }

                        // The cast to a concrete Dictionary is what lets the zh-Hans entry be
                        // overwritten in place below.
                        Dictionary<string, string> translations = (Dictionary<string, string>)e.Result.Translations;

                        foreach (var outputTolang in tolangs)
                        {
                            // Each target code passes through LangConfig.ConvertRegionWritelog,
                            // and the result is the key used in translations.
                            tolang = LangConfig.ConvertRegionWritelog(outputTolang);
                            // Only the zh-Hans translation goes through the replacement word list.
                            if (tolang == "zh-Hans")
                            {
                                // Handling replacing
                                translations["zh-Hans"] = replaceWrongWords(translations["zh-Hans"]);
                            }
                        }
                        // 记录翻译结果到日志
                        if (isRecord)
                        {
                            // Every translation is logged, including the zh-Hans one after
                            // replacement.
                            foreach (var value in translations.Values)
                            {
                                FileUtil.write(value, true);
                            }
                        }

                        //保存翻译结果到txt文件
                        string filePath = FileUtil.openOssFile(true);
                        // The whole final result goes into the translated file and is uploaded.
                        // The translating object is then cleared, because the partial text it held
                        // is now final.
                        FileUtil.write(translations);
                        FileUtil.writeOssFile(File.ReadAllBytes(@filePath), translated);
                        //清空translating txt
                        filePath = FileUtil.openOssFile(false);
                        FileUtil.write("");
                        FileUtil.writeOssFile(File.ReadAllBytes(@filePath), translating);
                        //生成听写文件 & websocket transcript to text
                        foreach (var NatLang in fromlang)
                        {
                            // The source text is read out of translations, so each converted
                            // source language must also be a target language, or this lookup
                            // throws KeyNotFoundException.
                            var natLang = LangConfig.ConvertRegionWritelog(NatLang);
                            FileUtil.WriteToFile(NatLang, translations[natLang]);

                        }
                        //路演发言者，wsService发送文本到TTS服务
                        foreach (var outputTolang in tolangs)
                        {
                            tolang = LangConfig.ConvertRegionWritelog(outputTolang);
                            foreach (var namedStackPanel in subtitle.lsNamedStackPanel)
                            {
                                // The panel's language is compared with the raw target code, while
                                // the text is read with the converted key. Every matching panel
                                // starts its own request, so two panels with the same language
                                // send the text twice.
                                if (namedStackPanel.sendingVoice && outputTolang == namedStackPanel.lang)
                                {
                                    // 创建并启动线程
                                    if (!string.IsNullOrEmpty(translations[tolang]))
                                    {
                                        // Each request runs on its own thread so the HTTP round
                                        // trip does not delay the recognizer callback.
                                        Thread thread = new Thread(new SendThread(translations[tolang], tolang).sendTxt2AudioRequest);
                                        thread.Start();
                                    }
                                }
                            }
                        }


                        //展示翻译结果到字幕区域
                        bool isPartial = false;
                        // The single-language display uses the first source language's converted
                        // key, which again needs that language among the translations.
                        string lang = LangConfig.ConvertRegionWritelog(fromlang[0]);
                        Dictionary<string, string> srcLangDic = new Dictionary<string, string>();
                        srcLangDic.Add(lang, translations[lang]);
                        // With more than one translation both languages are shown; otherwise only
                        // the first source language is shown.
                        if (translations.Count > 1)
                        {
                            // Every translation is passed to the bilingual view, marked final.
                            MeetingService.subtitle.displayBilingualSubtitles(translations, isPartial);
                        }
                        else
                        {
                            MeetingService.subtitle.dynamicDisplaySubtitlesForSpeech(srcLangDic, isPartial);
                        }
                    }
                };

                // Recognizing
                int recognizingCount = 0;
                // Shared by every Recognizing callback of this session. It only holds the latest
                // replaced zh-Hans text.
                String result = "";
                // Partial results: they are shown on every event but uploaded only on every second
                // one.
                recognizer.Recognizing += (s, e) =>
                {
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    foreach (var item in e.Result.Translations)
                    {
                        if (item.Key == "zh-Hans")
                        {
                            result = replaceWrongWords(item.Value);
                            dic.Add(item.Key, result);
                        }
                        else
                        {
                            dic.Add(item.Key, item.Value);
                        }
                    }
                    // Counts partial events. For example, events 1 and 2 upload on the second and
                    // reset to 0, event 3 uploads nothing, and event 4 uploads again.
                    recognizingCount++;
                    //每2次recognize保存一次翻译中的结果到文件
                    if (recognizingCount == 2)
                    {
                        string filePath = FileUtil.openOssFile(false);
                        //保存翻译结果到txt文件
                        FileUtil.write(dic);
                        // Uploads the in-progress object so other readers can see partial text
                        // while the speaker is still talking.
                        FileUtil.writeOssFile(File.ReadAllBytes(@filePath), translating);
                        recognizingCount = 0;
                    }
                    //////////字幕显示//////////
                    var isPartial = true;
                    if (dic.Count > 1)
                    {
                        MeetingService.subtitle.displayBilingualSubtitles(dic, isPartial);
                    }
                    else
                    {
                        // With a single translation, the partial shown is the first target
                        // language, not the source as in the final handler.
                        var toLang = LangConfig.ConvertRegionWritelog(tolangs[0]);
                        Dictionary<string, string> srcLangDic = new Dictionary<string, string>();
                        srcLangDic.Add(toLang, dic[toLang]);
                        MeetingService.subtitle.dynamicDisplaySubtitlesForSpeech(srcLangDic, isPartial);
                    }
                };
                // Raised when the connection or session ends. It drives the reconnect and the
                // release of this recognizer.
                recognizer.SessionStopped += (s, e) =>
                {
                    MeetingService.subtitle.showDisConnectLabel();
                    // Stopping is started but not awaited; the reconnect loop below runs right
                    // away and only releases this recognizer once the stop has finished.
                    var stopping = recognizer.StopContinuousRecognitionAsync();
                    // Captured by the thread's loop and cleared after the single reconnect
                    // attempt, so the loop runs only until the network is back.
                    var excuteflag = true;
                    Thread thread = new Thread(() =>
                    {
                        while (excuteflag)
                        {
                            // Polls every five seconds until the network reports a connection,
                            // then acts exactly once.
                            if (IsOnLine())
                            {
                                // A new session starts only while subtitle.getMickStatus() returns
                                // true. Otherwise the label is updated and this session simply
                                // ends.
                                if (MeetingService.subtitle.getMickStatus())
                                {
                                    // The reconnect calls StartSpeechAsync again without awaiting
                                    // it, so a new recognizer and a new set of handlers are
                                    // created on this background thread; the earlier set is
                                    // released below.
                                    StartSpeechAsync(fromlang, tolangs, subtitle, metWindow, loginName, loginResult, isRecord, dataSource);
                                }
                                MeetingService.subtitle.showConnectLabel();
                                excuteflag = false;
                                // Completing the source ends the await below, so the using block
                                // disposes this recognizer only after the stop task has finished.
                                stopping.ContinueWith(t => completionSource.TrySetResult(true));
                            }
                            else
                            {
                                Thread.Sleep(5000);
                            }
                        }
                    });
                    thread.Start();
                };
                // Waits for completion. Use Task.WaitAny to keep the task rooted.
                await completionSource.Task.ConfigureAwait(false);
                // Loopback capture objects are released after recognition ends. In microphone mode
                // they are null and skipped.
                capture?.Dispose();
                waveIn?.Dispose();
                pushStream?.Close();
            }//end using
        }

        /// <summary>
		/// 百度翻译api
		/// </summary>
		private static string baiduTranslate(string text, String targetLang, string appid, string secretkey)
        {

            // "auto" asks the service to detect the source language itself.
            String fromLang = "auto";
            // The salt is a random integer from 0 to 99999 that goes into both the query and the
            // signature.
            String salt = new System.Random().Next(100000).ToString();

            // Signature is the lowercase MD5 hex of appid, text, salt and key joined in that
            // order; for example appid "a", text "hi", salt "42", key "k" hash "ahi42k". Only text
            // is URL-encoded in the query.
            string signCode = EncryptString(appid + text + salt + secretkey);
            //构建请求
            string Url = "http://api.fanyi.baidu.com/api/trans/vip/translate?" + "q=" + HttpUtility.UrlEncode(text) + "&from=" + fromLang + "&to=" + targetLang + "&appid=" + appid + "&salt=" + salt + "&sign=" + signCode;

            HttpWebRequest WebRequest = (HttpWebRequest)System.Net.WebRequest.Create(Url);

            WebRequest.Method = "GET";
            WebRequest.ContentType = "text/html;charset=UTF-8";
            WebRequest.UserAgent = null;
            // Six-second timeout. A timeout or a non-success status makes GetResponse throw, and
            // nothing here catches it.
            WebRequest.Timeout = 6000;

            HttpWebResponse WebResponse = (HttpWebResponse)WebRequest.GetResponse();

            Stream stream = WebResponse.GetResponseStream();
            StreamReader readStream = new StreamReader(stream, Encoding.GetEncoding("utf-8"));

            // The whole response body is read as JSON into TranslateResult before the streams are
            // closed.
            TranslateResult ret = JsonConvert.DeserializeObject<TranslateResult>(readStream.ReadToEnd());
            readStream.Close();
            stream.Close();
            // Returns the first translated segment, or an empty string when the result or its
            // trans_result list is null.
            return ret?.trans_result?[0].dst ?? "";
        }
        /// <summary>
		/// 加密
		/// </summary>
		public static string EncryptString(string str)
        {
            // MD5 gives 16 bytes, and each becomes two lowercase hex digits, so the result is
            // always 32 characters; for example byte 0x0A becomes "0a".
            MD5 md5 = MD5.Create();

            //将字符串转换成字节数组
            byte[] byteOld = Encoding.UTF8.GetBytes(str);

            //调用加密方法
            byte[] byteNew = md5.ComputeHash(byteOld);

            //将加密结果转换为字符串
            StringBuilder sb = new StringBuilder();
            foreach (byte b in byteNew)
            {
                //将字节转换成16进制表示的字符串，
                sb.Append(b.ToString("x2"));
            }

            //返回加密的字符串
            return sb.ToString();
        }

		/// <summary>
		/// Stops the recognizer from the most recent start; if no start has run, recognizer is null
		/// and this throws.
		/// </summary>
		public async static Task leaveAsync()
        {
            await recognizer.StopContinuousRecognitionAsync();
            if (recordService != null)
            {
                // mixes the recorded wav
                recordService.StopRecording();
                // Cleared so the next recorded session creates a new RecordService on its first
                // final result.
                recordService = null;
            }
        }

        /// <summary>
        /// 检查本地网络状态
        /// </summary>
        /// <returns></returns>
        public static bool IsOnLine()
        {
            try
            {
                // Any exception, such as a failed native call, is turned into false.
                if (InternetGetConnectedState(out int iValue, 0))
                {
                    if ((iValue & INTERNET_CONNECTION_PROXY) != 0)
                    {
                        return true;
                    }
                    if ((iValue & INTERNET_CONNECTION_MODEM) != 0)
                    {
                        return true;
                    }
                    if ((iValue & INTERNET_CONNECTION_LAN) != 0)
                    {
                        return true;
                    }
                    if ((iValue & INTERNET_CONNECTION_MODEM_BUSY) != 0)
                    {
                        return true;
                    }
                    // Every flag branch and the fallthrough return true, so the result always
                    // matches the native call's return value.
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// replaceWrongWords 替换错误词语
        /// </summary>
        /// <param name="result"></param>
        private static string replaceWrongWords(string result)
        {
            // The path is resolved against the process's current directory. Without the file, text
            // comes back unchanged and nothing is cached.
            string csvFilePath = Path.Combine(Environment.CurrentDirectory, "Resources", "ReplaceWords.csv");
            if (!File.Exists(csvFilePath))
            {
                return result;
            }
            // The CSV is read once and cached in recordsLst. If the file has no data rows, the
            // list stays empty and the file is read again on every call.
            if (recordsLst.Count == 0)
            {
                //csv第一列为 oldWord ， 第二列为 newWord
                using (TextReader reader = new StreamReader(csvFilePath))
                {
                    // With default CsvHelper settings the first row is a header, so its column
                    // names must match the CSVReplaceWord properties.
                    using (var csv = new CsvReader(reader, CultureInfo.InvariantCulture, false))
                    {
                        while (csv.Read())
                        {
                            var record = csv.GetRecord<CSVReplaceWord>();
                            recordsLst.Add(record);
                        }
                    }
                }
            }
            foreach (var it in recordsLst)
            {
                // Rules apply in file order, each to the output of the ones before it; for
                // example, rules ab→cd then cd→ef turn "ab" into "ef".
                result = result.Replace(it.oldWord.Trim(), it.newWord.Trim());
            }
            return result;
        }

        /// <summary>
        /// 发送文本到语音合成服务
        /// </summary>
        public static string sendTxt2AudioRequest(string strValue, string tolang)
        {
            // Posts the text and language as form fields and blocks on .Result for the response.
            // Any exception is swallowed and an empty string is returned.
            string result = String.Empty;
            string txt2audioURL = Const.txt2audioURL;
            var values = new Dictionary<string, string>
            {
                { "txtValue",  strValue},
                { "tolang", tolang}
            };
            var content = new FormUrlEncodedContent(values);
            var handler = new HttpClientHandler()
            {
                AutomaticDecompression = DecompressionMethods.GZip
            };
            try
            {
                // Disposing the client also disposes the handler, so both are created fresh on
                // every call.
                using (HttpClient client = new HttpClient(handler))
                {
                    HttpResponseMessage httpResponseMessage = client.PostAsync(txt2audioURL, content).Result;
                    result = httpResponseMessage.Content.ReadAsStringAsync().Result;
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// 生成随机会议ID
        /// </summary>
        public static string GenerateConversationId(int length)
        {
            // Uppercase A to Z only. A length of 6 gives six random letters, 0 gives an empty
            // string, and a negative length throws ArgumentOutOfRangeException from
            // Enumerable.Range.
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            Random random = new Random();
            return new string(Enumerable.Range(0, length).Select(i => chars[random.Next(chars.Length)]).ToArray());
        }

        /// <summary>
        /// 发送文本到语音合成服务
        /// </summary>
        private class SendThread
        {
            /// <summary>
            /// The text and language are stored in fields because a ThreadStart delegate takes no
            /// arguments.
            /// </summary>
            private String strValue;
            private String tolang;
            public SendThread(String pstrValue, String ptolang)
            {
                strValue = pstrValue;
                tolang = ptolang;
            }
            /// <summary>
            /// Same POST as the static sendTxt2AudioRequest, but the response is discarded and
            /// failures are ignored.
            /// </summary>
            public void sendTxt2AudioRequest()
            {
                string result = String.Empty;
                string txt2audioURL = Const.txt2audioURL;
                var values = new Dictionary<string, string>
                {
                    { "txtValue",  strValue},
                    { "tolang", tolang}
                };
                var content = new FormUrlEncodedContent(values);
                var handler = new HttpClientHandler()
                {
                    AutomaticDecompression = DecompressionMethods.GZip
                };
                try
                {
                    using (HttpClient client = new HttpClient(handler))
                    {
                        HttpResponseMessage httpResponseMessage = client.PostAsync(txt2audioURL, content).Result;
                        result = httpResponseMessage.Content.ReadAsStringAsync().Result;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        #region 语音转文字会议接口
        /// <summary>
        /// Set by StartSpeechForConvAsync. GetConvTranscribe skips this participant because their
        /// text is already shown locally.
        /// </summary>
        private static string curUsername = "";
        /// <summary>
        /// 开始语言识别和翻译语音转文字
        /// </summary>
        public static async Task StartSpeechForConvAsync(string fromlang, string[] tolangs, Subtitle subtitle, object metWindow, string loginName, LoginResult loginResult, bool isRecord, string dataSource, string conversationId, string username)
        {
            try
            {
                curUsername = username;
                // For example, conversationId "ABCD" and username "u1" give the objects
                // "ABCD_u1_ing.txt" and "ABCD_u1_ed.txt".
                string translating = conversationId + "_" + username + "_ing.txt";
                string translated = conversationId + "_" + username + "_ed.txt";
                subscriptionKey = loginResult.data.subscription;

                //初始化透写文件
                FileUtil.getOssFilePath(translated);
                // Both objects are reset by uploading zero bytes, so other participants start from
                // empty files.
                FileUtil.writeOssFile(new byte[0], translated);
                FileUtil.getOssFilePath(translating);
                FileUtil.writeOssFile(new byte[0], translating);

                MeetingService.subtitle = subtitle;

                SpeechTranslationConfig config = null;
                try
                {
                    // As in StartSpeechAsync, a failure here is shown and config is still used
                    // afterwards.
                    config = SpeechTranslationConfig.FromSubscription(subscriptionKey, region);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                }
                // fromlang Source language
                config.SpeechRecognitionLanguage = fromlang;
                // toLanguages Target translation languages
                foreach (var tolang in tolangs)
                {
                    config.AddTargetLanguage(tolang);
                }
                //Continuous language identification
                config.SetProperty(PropertyId.SpeechServiceConnection_LanguageIdMode, "Continuous");

                AudioConfig audioConfig = null;
                // This mode always uses the default microphone. dataSource is only passed on to
                // the reconnect call.
                audioConfig = AudioConfig.FromDefaultMicrophoneInput();

                //识别多语言
                var autoDetectSourceLanguageConfig = new List<SourceLanguageConfig>();
                var languageModelList = loginResult.data.languageModelList;
                // Only the one source language is configured, with its base model and no custom
                // endpoint.
                autoDetectSourceLanguageConfig.Add(SourceLanguageConfig.FromLanguage(fromlang));
                var autoDetectSourceLanguageConfigArray = autoDetectSourceLanguageConfig.ToArray();
                AutoDetectSourceLanguageConfig autoConfig = null;
                try
                {
                    autoConfig =
                    AutoDetectSourceLanguageConfig.FromSourceLanguageConfigs(autoDetectSourceLanguageConfigArray);
                }
                catch (Exception e)
                {
                    System.Console.WriteLine(e.ToString());
                }

                // The timer runs on the dispatcher of the calling thread, so it must be started
                // from the UI thread for Tick to fire; a second after each poll of every
                // participant's files, which runs on the thread pool, it polls again; nothing stops
                // it when the conversation ends.
                DispatcherTimer timer = new DispatcherTimer(DispatcherPriority.Render, Dispatcher.CurrentDispatcher);
                // 设置运行间隔为1秒
                timer.Interval = TimeSpan.FromSeconds(1);
                // 为每次间隔时间执行的操作绑定事件处理器
                timer.Tick += async (ts, te) =>
                {
                    List<Dictionary<string, string>> transMsgLs = new List<Dictionary<string, string>>();

                    #region ossFile
                    // The timer is stopped during each poll so polls never overlap, and it is
                    // restarted even when a poll throws.
                    timer.Stop();
                    try
                    {
                        // The lock on messagePool makes polls run one after another, even across
                        // several timers from reconnects.
                        await Task.Run(() =>
                        {
                            // one poll at a time, as on the UI thread
                            lock (messagePool)
                            {
                                GetConvTranscribe(conversationId, fromlang);
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine(ex.ToString());
                    }
                    timer.Start();
                    #endregion
                };
                // 启动计时器
                timer.Start();

                // Same lifetime as in StartSpeechAsync: the using block ends only when the
                // SessionStopped handler completes the source.
                using (recognizer = new TranslationRecognizer(config, autoConfig, audioConfig))
                {
                    var completionSource = new TaskCompletionSource<bool>();
                    await recognizer.StartContinuousRecognitionAsync();
                    // Recognized
                    string tolang;
                    recognizer.Recognized += (s, e) =>
                    {
                        // A final result updates this user's _ed object, clears the _ing object,
                        // writes the transcript and shows the line under the user's name.
                        if (!e.Result.Text.Equals(string.Empty))
                        {
                            Dictionary<string, string> translations = (Dictionary<string, string>)e.Result.Translations;

                            foreach (var outputTolang in tolangs)
                            {
                                tolang = LangConfig.ConvertRegionWritelog(outputTolang);
                                if (tolang == "zh-Hans")
                                {
                                    // Handling replacing
                                    translations["zh-Hans"] = replaceWrongWords(translations["zh-Hans"]);
                                }
                            }

                            // getOssFilePath gives the local file for the object name. The
                            // translations are written there and the file's bytes are uploaded.
                            string filePath = FileUtil.getOssFilePath(translated);
                            FileUtil.write(filePath, translations);
                            FileUtil.writeOssFile(File.ReadAllBytes(@filePath), translated);
                            //清空translating txt
                            FileUtil.getOssFilePath(translating);
                            // The in-progress object is emptied, so readers stop seeing partial
                            // text once the final line has been uploaded.
                            FileUtil.writeOssFile(new byte[0], translating);

                            //生成听写文件 & websocket transcript to text
                            string natLang = LangConfig.ConvertRegionWritelog(fromlang);
                            // The source text is looked up among the translations, so the
                            // converted source language must also be one of the targets.
                            FileUtil.WriteToFile(fromlang, translations[natLang]);

                            List<Dictionary<string, string>> transMsgLs = new List<Dictionary<string, string>>();
                            bool isPartial = false;
                            Dictionary<string, string> dic = new Dictionary<string, string>();
                            // Each line is a dictionary with name, transMsg (always null here) and
                            // content, the same shape GetConvTranscribe builds for other
                            // participants.
                            dic.Add("name", username);
                            dic.Add("transMsg", null);
                            dic.Add("content", translations[natLang]);
                            transMsgLs.Add(dic);
                            MeetingService.subtitle.dynamicDisplaySubtitles(username, transMsgLs, isPartial);
                        }
                    };

                    // Recognizing
                    int recognizingCount = 0;
                    String result = "";
                    // Unlike single-speaker mode, partial text is both uploaded and displayed only
                    // on every second event.
                    recognizer.Recognizing += (s, e) =>
                    {
                        Dictionary<string, string> dic = new Dictionary<string, string>();
                        List<Dictionary<string, string>> transMsgLs = new List<Dictionary<string, string>>();
                        foreach (var item in e.Result.Translations)
                        {
                            if (item.Key == "zh-Hans")
                            {
                                result = replaceWrongWords(item.Value);
                                dic.Add(item.Key, result);
                            }
                            else
                            {
                                dic.Add(item.Key, item.Value);
                            }
                        }
                        recognizingCount++;
                        //每2次recognize保存一次翻译中的结果到文件
                        if (recognizingCount == 2)
                        {
                            string filePath = FileUtil.getOssFilePath(translating);
                            //保存翻译结果到txt文件
                            FileUtil.write(filePath, dic);
                            FileUtil.writeOssFile(File.ReadAllBytes(@filePath), translating);
                            Dictionary<string, string> transMsgDic = new Dictionary<string, string>();
                            var natLang = LangConfig.ConvertRegionWritelog(fromlang);
                            transMsgDic.Add("name", username);
                            transMsgDic.Add("transMsg", null);
                            // Reads the source-language entry from the partial translations, which
                            // again needs the source among the targets.
                            transMsgDic.Add("content", dic[natLang]);
                            transMsgLs.Add(transMsgDic);
                            //////////说话转文字字幕显示//////////
                            var isPartial = true;
                            MeetingService.subtitle.dynamicDisplaySubtitles(username, transMsgLs, isPartial);
                            recognizingCount = 0;
                        }
                    };
                    // Reconnects the same way as in StartSpeechAsync, restarting with the same
                    // conversation and username.
                    recognizer.SessionStopped += (s, e) =>
                    {
                        MeetingService.subtitle.showDisConnectLabel();
                        var stopping = recognizer.StopContinuousRecognitionAsync();
                        var excuteflag = true;
                        Thread thread = new Thread(() =>
                        {
                            while (excuteflag)
                            {
                                if (IsOnLine())
                                {
                                    if (MeetingService.subtitle.getMickStatus())
                                    {
                                        // Not awaited: a new recognizer and a new timer are
                                        // created from this background thread.
                                        StartSpeechForConvAsync(fromlang, tolangs, subtitle, metWindow, loginName, loginResult, isRecord, dataSource, conversationId, username);
                                    }
                                    MeetingService.subtitle.showConnectLabel();
                                    excuteflag = false;
                                    // the stopped recognizer is released once its stop has finished
                                    stopping.ContinueWith(t => completionSource.TrySetResult(true));
                                }
                                else
                                {
                                    Thread.Sleep(5000);
                                }
                            }
                        });
                        thread.Start();
                    };
                    // Waits for completion. Use Task.WaitAny to keep the task rooted.
                    await completionSource.Task.ConfigureAwait(false);
                }//end using
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
        #endregion

        #region 获取会议目前状态
        /// <summary>
        /// Shared list of languages seen in participant files. Nothing in this class clears it, so
        /// it grows across polls and conversations.
        /// </summary>
        public static List<string> lsToLangs = new List<string>();
        public static List<string> getToLangsFromParticipant(string convId)
        {
            // Each line is expected to be "username|language". A line without '|' throws
            // IndexOutOfRangeException at lsPart[1].
            var participants = FileUtil.ReadOssFileByLines(convId + "_participants.txt");
            foreach (var part in participants)
            {
                string[] lsPart = part.Split('|');
                var pLang = lsPart[1];

                if (!lsToLangs.Contains(pLang))
                {
                    lsToLangs.Add(pLang);
                }
            }
            return lsToLangs;
        }
        // the last final line shown of each participant
        private static Dictionary<string, string> messagePool = new Dictionary<string, string>();
        public static List<Dictionary<string, string>> GetConvTranscribe(string convId, string mylang)
        {
            // Only the part before the first '-' is kept; for example "zh-CN" becomes "zh", which
            // then matches labels such as "zh-Hans" through Contains.
            mylang = mylang.Split('-')[0];
            //get participant and each participant language
            var participants = FileUtil.ReadOssFileByLines(convId + "_participants.txt");
            foreach (var part in participants)
            {
                string[] lsPart = part.Split('|');
                var pUsername = lsPart[0];
                var pLang = lsPart[1];

                if (!lsToLangs.Contains(pLang))
                {
                    lsToLangs.Add(pLang);
                }
                // The local user's lines are skipped because the recognizer handlers already
                // display them.
                if (pUsername.Equals(curUsername))
                {
                    /***本人的只保存在本地，不用拉取显示***/
                }
                else
                {
                    // 拉取ing和ed的文本
                    string[] linesing = new string[2];
                    string[] linesed = new string[2];
                    var path = convId + "_" + pUsername + "_ed.txt";
                    // 从OSS下载最新的文件
                    string filePath = FileUtil.DownloadOssFile(convId + "_" + pUsername + "_ing.txt");
                    if (filePath != null)
                    {
                        Dictionary<string, string> dic = new Dictionary<string, string>();
                        linesing = File.ReadAllLines(filePath);
                        List<Dictionary<string, string>> transMsgLs = new List<Dictionary<string, string>>();
                        if (linesing != null && linesing.Length > 0)
                        {
                            // 遍历每一行，提取所需内容 找我要的语种
                            foreach (var line in linesing)
                            {
                                // 解析每一行，提取语种和翻译内容部分
                                var parts = line.Split(new[] { ':' }, 2);
                                if (parts.Length == 2)
                                {
                                    var lang = parts[0].Trim();
                                    var toContent = parts[1].Trim();
                                    // 检查语种部分是否包含"中文"或"英语"，不能过滤 需要记录翻译日志
                                    if (lang.Contains(mylang))
                                    {
                                        // When several lines match the language, the last one
                                        // wins, because each match replaces the dictionary.
                                        dic = new Dictionary<string, string>();
                                        dic.Add("name", pUsername);
                                        dic.Add("transMsg", null);
                                        dic.Add("content", toContent);
                                    }
                                }
                            }
                            if (dic == null)
                            {
                                // 解析每一行，提取语种和翻译内容部分
                                var parts = linesing[0].Split(new[] { ':' }, 2);
                                if (parts.Length == 2)
                                {
                                    var lang = parts[0].Trim();
                                    var toContent = parts[1].Trim();
                                    // 检查语种部分是否包含"中文"或"英语"，不能过滤 需要记录翻译日志
                                    if (lang.Contains(mylang))
                                    {
                                        dic = new Dictionary<string, string>();
                                        dic.Add("name", pUsername);
                                        dic.Add("transMsg", null);
                                        dic.Add("content", toContent);
                                    }
                                }
                            }
                        }

                        // Partial text is shown on every poll with isPartial true, whether or not
                        // it changed.
                        if (dic != null && dic.Count > 0)
                        {
                            transMsgLs.Add(dic);
                        }
                        if (transMsgLs != null && transMsgLs.Count > 0)
                        {
                            subtitle.dynamicDisplaySubtitles(pUsername, transMsgLs, true);
                        }
                    }

                    // The final object is downloaded after the partial one. Its last matching line
                    // is what goes through the duplicate check.
                    string filePathed = FileUtil.DownloadOssFile(path);
                    if (filePathed != null)
                    {
                        Dictionary<string, string> dic = new Dictionary<string, string>();
                        List<Dictionary<string, string>> transMsglsEd = new List<Dictionary<string, string>>();
                        linesed = File.ReadAllLines(filePathed);
                        if (linesed != null && linesed.Length > 0)
                        {
                            // 遍历每一行，提取所需内容 找我要的语种
                            foreach (var line in linesed)
                            {
                                // 解析每一行，提取语种和翻译内容部分
                                var parts = line.Split(new[] { ':' }, 2);
                                if (parts.Length == 2)
                                {
                                    var lang = parts[0].Trim();
                                    var toContent = parts[1].Trim();
                                    // 检查语种部分是否包含"中文"或"英语"，不能过滤 需要记录翻译日志
                                    if (lang.Contains(mylang))
                                    {
                                        dic = new Dictionary<string, string>();
                                        dic.Add("name", pUsername);
                                        dic.Add("transMsg", null);
                                        dic.Add("content", toContent);
                                    }
                                }
                            }

                        }
                        // A participant's final line stays in their file until the next one, so it is
                        // shown only when it differs from the last one shown of them.
                        if (dic != null && dic.Count > 0 && !(messagePool.TryGetValue(pUsername, out string shown) && shown == dic["content"]))
                        {
                            // Records the line now shown, so the next poll with the same content
                            // does not show it again.
                            messagePool[pUsername] = dic["content"];
                            transMsglsEd.Add(dic);
                        }
                        if (transMsglsEd != null && transMsglsEd.Count > 0)
                        {
                            subtitle.dynamicDisplaySubtitles(pUsername, transMsglsEd, false);
                        }
                    }
                }
            }//for participants

            // Always returns null; results reach the user only through the subtitle calls above.
            return null;
        }
        #endregion
        #region
        /// <summary>
        /// 按字典key排序
        /// </summary>
        /// <param name="dic"></param>
        /// <returns></returns>
        public static Dictionary<string, string> SortDic(Dictionary<string, string> dic)
        {
            // Sort the dictionary by key in alphabetical order
            Dictionary<string, string> sortedDictionary = new Dictionary<string, string>();
            // Keys are ordered with the default string comparer, and the new dictionary is filled
            // in that order; with no removals, enumerating it gives the sorted order.
            var items = dic.Keys.OrderBy(key => key).ToList();
            foreach (var item in items)
            {
                sortedDictionary.Add(item, dic[item]);
            }
            return sortedDictionary;
        }
        #endregion
    }
}
