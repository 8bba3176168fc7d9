/*
 * Serves HTTP on loopback at the port taken from the ReportURL setting. The constructor starts
 * listening, and a background task then answers connections one at a time. For each one it stores
 * the request body in Body, replacing the previous one, and replies 200 with the fixed answer.
 * This goes on until Dispose stops the listener.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace EvdeVik.Tests
{
    /// <summary>
    /// The tests' own HTTP server on 127.0.0.1 at the port of the servers' addresses in the tests'
    /// App.config: it records each request's body and answers it with a fixed body.
    /// </summary>
    sealed class Listener : IDisposable
    {
        readonly TcpListener listener;
        internal string Body;

        internal Listener(string answer)
        {
            Uri server = new Uri(System.Configuration.ConfigurationManager.AppSettings["ReportURL"]);
            listener = new TcpListener(IPAddress.Loopback, server.Port);
            listener.Start();
            Task.Run(() =>
            {
                while (true)
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    using (NetworkStream stream = client.GetStream())
                    {
                        StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                        int length = 0;
                        // Headers end at the empty line. The length follows the 15 characters of
                        // "Content-Length:", and int.Parse allows the space after them, so
                        // "Content-Length: 42" gives 42.
                        for (string line = reader.ReadLine(); !string.IsNullOrEmpty(line); line = reader.ReadLine())
                            if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) length = int.Parse(line.Substring(15));
                        char[] body = new char[length];
                        // Read can return fewer characters than asked for, so it loops until the
                        // whole body is in.
                        for (int read = 0; read < length; ) read += reader.Read(body, read, length - read);
                        Body = new string(body);
                        byte[] reply = Encoding.UTF8.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + Encoding.UTF8.GetByteCount(answer) + "\r\nConnection: close\r\n\r\n" + answer);
                        stream.Write(reply, 0, reply.Length);
                    }
                }
            });
        }

        public void Dispose() { listener.Stop(); }
    }
}
