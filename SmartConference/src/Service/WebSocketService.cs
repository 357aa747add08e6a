/*
 * Opens a websocket to the server with the user's token, sends AudioData as JSON and watches the
 * server's replies. Each incoming message may update conversationId and set Warningflag from the
 * remaining time. The Warningflag setter raises OnValueChanged only when the value changes. The
 * constructor blocks until the socket is alive or about ten seconds pass, so creating the service
 * can stall the calling thread.
 */
using SmartConference.Entity;
using Newtonsoft.Json;
using System;
using System.Threading;
using WebSocketSharp;

namespace SmartConference.Service
{
    public class WebSocketService
    {
        private WebSocket websocket;

        public string conversationId;

        /// <summary>
        /// warning flag
        /// </summary>
        private string warningflag;
        /// <summary>
        /// Setting the same value again raises no event, so listeners see each change once.
        /// </summary>
        public string Warningflag
        {
            get { return this.warningflag; }
            set
            {
                if (value != this.warningflag)
                {
                    this.warningflag = value;
                    this.WhenValueChange();
                }
            }
        }

        public string jwt;
        public long dept;

        // errMsg
        private string errMsg;

        public delegate void ValueChanged(object sender, EventArgs e);

        public event ValueChanged OnValueChanged;
        public WebSocketService(string jwt)
        {
            this.jwt = jwt;
            // Set through the field, so construction raises no event.
            this.warningflag = "0";
            this.websocket = new WebSocket(Const.websocketURL + jwt);
            this.websocket.OnMessage += (sender, e) =>
            {
                // A body that is not JSON, or a remainingTimeSeconds that is not an integer,
                // throws inside this handler.
                SendInfo sendInfo = JsonConvert.DeserializeObject<SendInfo>(e.Data);
                if (sendInfo.conversationId != null  && !sendInfo.conversationId.Equals(""))
                {
                    this.conversationId = sendInfo.conversationId;
                }
                // For example, 1200 sets 1, -5 sets 2, and 0 or any value from 1800 up leaves the
                // flag as it is, so nothing here sets it back to 0.
                if (sendInfo.remainingTimeSeconds != null && !sendInfo.remainingTimeSeconds.Equals("") && int.Parse(sendInfo.remainingTimeSeconds) < 1800 && int.Parse(sendInfo.remainingTimeSeconds) > 0)
                {
                    this.Warningflag = "1";
                }
                else if (sendInfo.remainingTimeSeconds != null && !sendInfo.remainingTimeSeconds.Equals("") && int.Parse(sendInfo.remainingTimeSeconds) < 0)
                {
                    this.Warningflag = "2";
                }
            };
            this.websocket.OnError += (sender, e) =>
            {
                // Keeps only the most recent error text.
                this.errMsg = e.Message;
            };
            this.websocket.Connect();

            const int MaxWaitTimeInMillisecond = 10000; // in here, time is 10seconds
            const int CheckIntervalInMillisecond = 500; // in here,time is 0.5seconds
            // Checks every 500 ms, so it sleeps at most 20 times and stops early once the socket
            // is alive; the constructor returns even if the socket never opens.
            for (var msSpan = 0;
                !this.websocket.IsAlive && msSpan < MaxWaitTimeInMillisecond;
                msSpan += CheckIntervalInMillisecond)
            {
                Thread.Sleep(CheckIntervalInMillisecond);
            }
        }

        public void Send(AudioData audioData)
        {
            try
            {
                // dept is recorded before serializing, so it keeps the new value even if the send
                // then fails.
                this.dept = audioData.dept;
                string json = JsonConvert.SerializeObject(audioData);
                // Any exception from the send is caught and ignored, so the caller is not told the
                // message was lost.
                this.websocket.Send(json);
            }
            catch (Exception)
            {
            }
        }

        public void Close()
        {
            this.websocket.Close();
        }

        /// <summary>
        /// Is Websocket alive
        /// </summary>
        /// <returns></returns>
        public bool IsAlive()
        {
            return this.websocket.IsAlive;
        }

        /// <summary>
        /// Raises OnValueChanged
        /// </summary>
        private void WhenValueChange()
        {
            if (this.OnValueChanged != null)
            {
                // Passes null as the EventArgs, so handlers must not read it.
                OnValueChanged(this, null);
            }
        }
    }
}
