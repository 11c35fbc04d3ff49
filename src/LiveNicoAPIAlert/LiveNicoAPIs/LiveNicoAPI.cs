using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;

using Client.Stream;
using Client.Trace;

namespace LiveNicoAPIAlert.LiveNicoAPIs
{
    /// <summary>
    /// Niconama alert client: asks alertInfoAddress for the alert server, keeps a connection to it
    /// on a background thread and raises LiveStarted for each broadcast start it announces.
    /// </summary>
    internal class LiveNicoAPI
    {
        public String alertInfoAddress = "http://live.nicovideo.jp/api/getalertinfo";

        public event EventHandler<LiveEventArgs> LiveStarted = (s, e) => { };

        private readonly object sync = new object();
        /// <summary>
        /// Set anew by each Start and cleared by Stop; a reader raises events only while the
        /// session it was started with is still this one.
        /// </summary>
        private volatile object session;
        private TcpClient client;

        /// <summary>
        /// Returns at once: the connection is made on a background thread, and a failure there
        /// only ends that thread. An open connection is replaced.
        /// </summary>
        public void Start()
        {
            Stop();
            var current = new object();
            session = current;
            var thread = new Thread(() => Run(current));
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            lock(sync)
            {
                session = null;
                if(client != null)
                {
                    client.Close();
                    client = null;
                }
            }
        }

        private void Run(object current)
        {
            TcpClient tcp = null;
            try
            {
                var info = new XmlDocument();
                info.LoadXml(new WebClient { Encoding = Encoding.UTF8 }.DownloadString(alertInfoAddress));
                var ms = info.SelectSingleNode("/getalertstatus/ms");
                var thread = ms["thread"].InnerText;

                tcp = new TcpClient(ms["addr"].InnerText, int.Parse(ms["port"].InnerText));
                lock(sync)
                {
                    if(session != current)
                    {
                        return;
                    }
                    client = tcp;
                }
                var stream = tcp.GetStream();
                var request = Encoding.UTF8.GetBytes("<thread thread=\"" + thread + "\" version=\"20061206\" res_from=\"-1\"/>\0");
                stream.Write(request, 0, request.Length);

                var buffer = new StreamBuffer();
                var splitter = new BufferSplitter();
                buffer.Added += splitter.OnAdded;
                splitter.LineRead += (s, e) => OnLineRead(current, e.oneLine);

                var readData = new byte[4096];
                int readBytes;
                while(0 < (readBytes = stream.Read(readData, 0, readData.Length)))
                {
                    buffer.Add(readData, readBytes);
                }
            }
            catch(Exception ex)
            {
                Logger.Write(ex.ToString(), Logger.LogLevel.L3_ERR);
            }
            finally
            {
                if(tcp != null)
                {
                    tcp.Close();
                }
            }
        }

        /// <summary>
        /// A chat message "lv,co,user" announces a broadcast; anything else, such as the thread
        /// answer, raises nothing.
        /// </summary>
        private void OnLineRead(object current, String line)
        {
            var match = Regex.Match(line, "^<chat[^>]*>([^,<]+),([^,<]+),([^,<]+)</chat>$");
            if(!match.Success || session != current)
            {
                return;
            }
            var e = new LiveEventArgs();
            e.liveAddress = match.Groups[1].Value;
            e.liveCommunity = match.Groups[2].Value;
            e.liveUser = match.Groups[3].Value;
            e.lineString = line;
            LiveStarted(this, e);
        }
    }
}
