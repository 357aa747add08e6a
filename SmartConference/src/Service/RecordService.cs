using NAudio.Wave;
using SmartConference.Utils;
using System;
using System.IO;

namespace SmartConference.Service
{
    class RecordService
    {
        private static WaveInEvent waveIn;
        private static WasapiLoopbackCapture capture;// used to capture sound of speaker

        private WebSocketService wsService;

        WaveFileWriter writerForMic;
        WaveFileWriter writerForSpeaker;
        // held while a buffer is written, and while the writers are closed
        private readonly object writing = new object();
        string audioFile = "";

        string dateTime;
        string micTmpFileName = "MeetingRecord_MicTmp_{0}.wav";
        string speakerTmpFileName = "MeetingRecord_SpeakerTmp_{0}.wav";
        string strFileName = "MeetingRecord_{0}.wav";
        public RecordService(string jwt)
        {
        }

        /// <summary>
        /// Starts recording of microphone and speaker
        /// </summary>
        public void StartRecording()
        {
            string userInitializationPath = IniUtil.userInitializationPath + "Record\\";
            DirectoryInfo userPath = new DirectoryInfo(userInitializationPath);
            if (!userPath.Exists)
            {
                Directory.CreateDirectory(userInitializationPath);
            }
            dateTime = DateTime.Now.ToString("yyyyMMdd_HHmm");
            this.micTmpFileName = Path.Combine(userInitializationPath, string.Format(this.micTmpFileName, dateTime));
            this.speakerTmpFileName = Path.Combine(userInitializationPath, string.Format(this.speakerTmpFileName, dateTime));
            this.strFileName = Path.Combine(userInitializationPath, string.Format(this.strFileName, dateTime));

            waveIn = new WaveInEvent();
            capture = new WasapiLoopbackCapture();

            //set sampling rate
            waveIn.WaveFormat = new WaveFormat(16000, 16, 1);
            capture.WaveFormat = new WaveFormat(16000, 16, 1);

            //register listener
            waveIn.DataAvailable += waveIn_DataAvailable;
            capture.DataAvailable += capture_DataAvailable;

            //speak to be written in wav file
            writerForMic = new WaveFileWriter(micTmpFileName, waveIn.WaveFormat);

            //sound of speaker is stored in a specified path
            writerForSpeaker = new WaveFileWriter(speakerTmpFileName, waveIn.WaveFormat);
            waveIn.StartRecording();
            capture.StartRecording();
        }

        /// <summary>
        /// Stops recording and mixes the recorded files
        /// </summary>
        public void StopRecording()
        {
            waveIn.StopRecording();
            capture.StopRecording();
            // a buffer being written finishes first; one that comes after is dropped
            lock (writing)
            {
                writerForMic.Dispose();
                writerForSpeaker.Dispose();
                writerForMic = null;
                writerForSpeaker = null;
            }
            waveIn.Dispose();
            capture.Dispose();
            this.AudioMixing();
        }

        /// <summary>
        /// Event handler that is triggered when data is written by a listening device
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void waveIn_DataAvailable(object sender, WaveInEventArgs e)
        {
            if(0 != e.BytesRecorded)
            {
                lock (writing)
                {
                    writerForMic?.Write(e.Buffer, 0, e.BytesRecorded);
                }
            }
        }

        private void capture_DataAvailable(object sender, WaveInEventArgs e)
        {
            if (0 != e.BytesRecorded)
            {
                lock (writing)
                {
                    writerForSpeaker?.Write(e.Buffer, 0, e.BytesRecorded);
                }
            }            
        }

        public void AudioMixing()
        {
            using (var sp1 = new AudioFileReader(this.micTmpFileName))
            using (var sp2 = new AudioFileReader(this.speakerTmpFileName))
            {
                var mixer = new NAudio.Wave.SampleProviders.MixingSampleProvider(new[] { sp1, sp2 });
                WaveFileWriter.CreateWaveFile16(this.strFileName, mixer);
            }
            File.Delete(this.micTmpFileName);
            File.Delete(this.speakerTmpFileName);
        }
    }
}
