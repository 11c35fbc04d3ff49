// Stand-in for Niconico's alert server, for the tests; it runs on 127.0.0.1 in the test process.
// An HTTP port answers the getalertinfo request with its own TCP port and thread; the TCP port
// takes a <thread .../> request, answers <thread resultcode="0" .../>, then sends each line given
// to Send ("lv,co,user") as a zero-terminated <chat> message to every client.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace NicoAlertServer
{
    public class AlertServer : IDisposable
    {
        public const string Thread = "1000000001";

        private readonly TcpListener http = new TcpListener(IPAddress.Loopback, 0);
        private readonly TcpListener alert = new TcpListener(IPAddress.Loopback, 0);
        private readonly List<NetworkStream> clients = new List<NetworkStream>();
        private int connections;
        private int no;

        public AlertServer()
        {
            http.Start();
            alert.Start();
            new Thread(ServeHttp) { IsBackground = true }.Start();
            new Thread(ServeAlert) { IsBackground = true }.Start();
        }

        public string AlertInfoAddress => "http://127.0.0.1:" + ((IPEndPoint)http.LocalEndpoint).Port + "/api/getalertinfo";

        /// <summary>How many thread requests have been answered.</summary>
        public int Connections => Volatile.Read(ref connections);

        public void Send(string line)
        {
            // The no attribute counts up from 1 across all calls, but date is always 0 here, where
            // the real server puts the time the message was sent.
            var chat = Encoding.UTF8.GetBytes("<chat thread=\"" + Thread + "\" no=\"" + Interlocked.Increment(ref no) + "\" date=\"0\" user_id=\"394\" premium=\"2\">" + line + "</chat>\0");
            lock (clients)
            {
                foreach (var client in clients.ToArray())
                {
                    try
                    {
                        client.Write(chat, 0, chat.Length);
                    }
                    catch (IOException)
                    {
                        clients.Remove(client);
                    }
                }
            }
        }

        private void ServeHttp()
        {
            try
            {
                while (true)
                {
                    using var client = http.AcceptTcpClient();
                    var stream = client.GetStream();
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    while (!string.IsNullOrEmpty(reader.ReadLine()))
                    {
                    }
                    var body = "<?xml version=\"1.0\" encoding=\"utf-8\"?><getalertstatus status=\"ok\" time=\"0\"><user_id>0</user_id><user_hash>0</user_hash><ms><addr>127.0.0.1</addr><port>"
                        + ((IPEndPoint)alert.LocalEndpoint).Port + "</port><thread>" + Thread + "</thread></ms></getalertstatus>";
                    var answer = Encoding.UTF8.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/xml; charset=utf-8\r\nContent-Length: " + Encoding.UTF8.GetByteCount(body) + "\r\nConnection: close\r\n\r\n" + body);
                    stream.Write(answer, 0, answer.Length);
                }
            }
            catch (SocketException)
            {
                // Dispose stopped the listener.
            }
        }

        private void ServeAlert()
        {
            try
            {
                while (true)
                {
                    var client = alert.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
            }
        }

        private void Serve(TcpClient client)
        {
            var stream = client.GetStream();
            try
            {
                int b;
                // This reads up to the terminating zero and ignores the request's attributes, so
                // every client is answered for Thread with last_res 0, whatever thread or res_from
                // it asked for, where a real server answers for the thread requested.
                while ((b = stream.ReadByte()) > 0)
                {
                }
                if (b < 0)
                {
                    return;
                }
                var answer = Encoding.UTF8.GetBytes("<thread resultcode=\"0\" thread=\"" + Thread + "\" last_res=\"0\" ticket=\"0x0\" revision=\"1\" server_time=\"0\"/>\0");
                lock (clients)
                {
                    stream.Write(answer, 0, answer.Length);
                    clients.Add(stream);
                }
                Interlocked.Increment(ref connections);
                while (stream.ReadByte() >= 0)
                {
                }
            }
            catch (IOException)
            {
            }
            finally
            {
                lock (clients)
                {
                    clients.Remove(stream);
                }
                client.Close();
            }
        }

        public void Dispose()
        {
            http.Stop();
            alert.Stop();
            lock (clients)
            {
                foreach (var client in clients)
                {
                    client.Close();
                }
            }
        }
    }
}
