/*
 * Accepts TCP connections on the loopback address at the given port and hands each one to an
 * HttpProcessor on its own thread. Subclasses answer requests through the two abstract handlers.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.IO;

namespace SimpleHttpServer
{
    public abstract class HttpServer
    {
        protected int port;
        TcpListener listener;

        bool is_active = true;

        public HttpServer(int port)
        {
            this.port = port;
        }

        /// <summary>
        /// Runs until stop is called: stopping the listener makes AcceptTcpClient throw, and the
        /// empty catch then ends the loop and the method.
        /// </summary>
        public void listen()
        {
            try
            {
                listener = new TcpListener(IPAddress.Loopback, port);
                listener.Start();
                while (is_active)
                {
                    TcpClient s = listener.AcceptTcpClient();
                    HttpProcessor processor = new HttpProcessor(s, this);
                    Thread thread = new Thread(new ThreadStart(processor.process));
                    thread.Start();
                    Thread.Sleep(1);
                }
            }
            catch (Exception)
            {
            }
        }

        public void stop()
        {
            is_active = false;
            listener.Stop();
        }

        public abstract void handleGETRequest(HttpProcessor p);
        public abstract void handlePOSTRequest(HttpProcessor p, StreamReader inputData);
    }
}
