// Stand-in for the Azure Speech SDK (Microsoft.CognitiveServices.Speech): there is neither a
// microphone nor the cloud speech service behind it. A started TranslationRecognizer reads the
// text file named by the environment variable SPEECH_STANDIN_TEXT and takes each of its lines as
// one recognized utterance, translated into every target language as the line itself.
using Microsoft.CognitiveServices.Speech.Audio;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.CognitiveServices.Speech
{
    public enum PropertyId
    {
        SpeechServiceConnection_LanguageIdMode
    }

    public class SourceLanguageConfig
    {
        /// <summary>
        /// The language and endpoint id are ignored here, whereas the real SDK builds the source
        /// language configuration from them.
        /// </summary>
        public static SourceLanguageConfig FromLanguage(string language)
        {
            return new SourceLanguageConfig();
        }

        public static SourceLanguageConfig FromLanguage(string language, string endpointId)
        {
            return new SourceLanguageConfig();
        }
    }

    public class AutoDetectSourceLanguageConfig
    {
        public static AutoDetectSourceLanguageConfig FromSourceLanguageConfigs(SourceLanguageConfig[] sourceLanguageConfigs)
        {
            return new AutoDetectSourceLanguageConfig();
        }
    }

    public class SessionEventArgs : EventArgs
    {
    }
}

namespace Microsoft.CognitiveServices.Speech.Audio
{
    public class AudioConfig
    {
        public static AudioConfig FromDefaultMicrophoneInput()
        {
            return new AudioConfig();
        }

        public static AudioConfig FromStreamInput(AudioInputStream audioStream)
        {
            return new AudioConfig();
        }
    }

    public class AudioInputStream
    {
        public static PushAudioInputStream CreatePushStream()
        {
            return new PushAudioInputStream();
        }
    }

    public class PushAudioInputStream : AudioInputStream
    {
        /// <summary>
        /// The audio is dropped: the lines of SPEECH_STANDIN_TEXT stand for what is said.
        /// </summary>
        public void Write(byte[] dataBuffer, int size)
        {
        }

        public void Close()
        {
        }
    }
}

namespace Microsoft.CognitiveServices.Speech.Translation
{
    public class SpeechTranslationConfig
    {
        internal readonly List<string> targetLanguages = new List<string>();

        public string SpeechRecognitionLanguage { get; set; }

        /// <summary>
        /// The key and region are ignored and no service is reached, unlike the real SDK, which
        /// connects to that region's speech service with them.
        /// </summary>
        public static SpeechTranslationConfig FromSubscription(string subscriptionKey, string region)
        {
            return new SpeechTranslationConfig();
        }

        public void AddTargetLanguage(string language)
        {
            targetLanguages.Add(language);
        }

        /// <summary>
        /// The value is dropped, whereas the real SDK sets the property on the configuration.
        /// </summary>
        public void SetProperty(PropertyId id, string value)
        {
        }
    }

    public class TranslationRecognitionResult
    {
        public string Text { get; }
        public IReadOnlyDictionary<string, string> Translations { get; }

        internal TranslationRecognitionResult(string text, Dictionary<string, string> translations)
        {
            Text = text;
            Translations = translations;
        }
    }

    public class TranslationRecognitionEventArgs : EventArgs
    {
        public TranslationRecognitionResult Result { get; }

        internal TranslationRecognitionEventArgs(TranslationRecognitionResult result)
        {
            Result = result;
        }
    }

    public class TranslationRecognizer : IDisposable
    {
        public event EventHandler<TranslationRecognitionEventArgs> Recognizing;
        public event EventHandler<TranslationRecognitionEventArgs> Recognized;
        public event EventHandler<SessionEventArgs> SessionStopped;

        private readonly SpeechTranslationConfig config;
        private readonly object gate = new object();
        private Thread thread;
        private ManualResetEventSlim stop;

        /// <summary>
        /// Only the translation config is kept, whereas the real recognizer also uses the language
        /// detection and audio configurations.
        /// </summary>
        public TranslationRecognizer(SpeechTranslationConfig config, AutoDetectSourceLanguageConfig autoDetectSourceLanguageConfig, AudioConfig audioConfig)
        {
            this.config = config;
        }

        public Task StartContinuousRecognitionAsync()
        {
            lock (gate)
            {
                if (thread == null)
                {
                    stop = new ManualResetEventSlim();
                    thread = new Thread(Recognize) { IsBackground = true };
                    thread.Start(stop);
                }
            }
            return Task.CompletedTask;
        }

        public Task StopContinuousRecognitionAsync()
        {
            return Task.Run(() =>
            {
                Thread running;
                ManualResetEventSlim signal;
                lock (gate)
                {
                    running = thread;
                    signal = stop;
                    thread = null;
                }
                if (running == null)
                {
                    return;
                }
                signal.Set();
                running.Join();
                SessionStopped?.Invoke(this, new SessionEventArgs());
            });
        }

        private void Recognize(object stopSignal)
        {
            var stopped = (ManualResetEventSlim)stopSignal;
            string path = Environment.GetEnvironmentVariable("SPEECH_STANDIN_TEXT");
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            foreach (var line in File.ReadAllLines(path))
            {
                // the time it takes to say the line
                if (stopped.Wait(1000))
                {
                    return;
                }
                var translations = new Dictionary<string, string>();
                foreach (var language in config.targetLanguages)
                {
                    translations[TranslationCode(language)] = line;
                }
                // Recognizing is raised once with the whole line, whereas the real SDK raises it
                // repeatedly with partial text while the speech goes on.
                Recognizing?.Invoke(this, new TranslationRecognitionEventArgs(new TranslationRecognitionResult(line, new Dictionary<string, string>(translations))));
                Recognized?.Invoke(this, new TranslationRecognitionEventArgs(new TranslationRecognitionResult(line, translations)));
            }
        }

        /// <summary>
        /// The service keys translations by translation code: en-US gives en, zh-CN gives zh-Hans.
        /// </summary>
        private static string TranslationCode(string language)
        {
            switch (language)
            {
                case "zh-CN": return "zh-Hans";
                case "zh-TW": return "zh-Hant";
                case "zh-HK": return "yue";
            }
            return language.Length == 5 && language[2] == '-' ? language.Substring(0, 2) : language;
        }

        public void Dispose()
        {
            lock (gate)
            {
                stop?.Set();
                thread = null;
            }
        }
    }
}
