// Stand-in for the NetHelper library's HttpServer: a small HTTP/1.0 server on a TcpListener. Start binds at
// once (throwing when it cannot), then a background thread accepts clients and serves each on its own thread.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace NetHelper
{
    public abstract class HttpServer
    {
        protected string ipAddress;
        protected int port;

        private readonly object lockable = new object();
        private TcpListener listener;
        private volatile bool isRunning;

        protected HttpServer(string ip, int port)
        {
            this.ipAddress = ip;
            this.port = port;
        }

        public bool IsRunning()
        {
            return this.isRunning;
        }

        /// <summary>
        /// Does nothing while already running. Throws (FormatException, SocketException) when the
        /// address is invalid or the port cannot be bound.
        /// </summary>
        public void Start()
        {
            lock (this.lockable)
            {
                if (this.isRunning)
                {
                    return;
                }
                TcpListener newListener = new TcpListener(IPAddress.Parse(this.ipAddress), this.port);
                newListener.Start();
                this.listener = newListener;
                this.isRunning = true;
                Thread thread = new Thread(() => this.AcceptClients(newListener));
                thread.IsBackground = true;
                thread.Name = "HttpServer " + this.ipAddress + ":" + this.port;
                thread.Start();
            }
        }

        /// <summary>
        /// Stops listening. Requests in progress run on; handlers see IsRunning() turn false.
        /// </summary>
        public void Stop()
        {
            lock (this.lockable)
            {
                if (!this.isRunning)
                {
                    return;
                }
                this.isRunning = false;
                this.listener.Stop();
                this.listener = null;
            }
        }

        public abstract void HandleGETRequest(HttpProcessor p);

        public abstract void HandlePOSTRequest(HttpProcessor p, StreamReader inputData);

        private void AcceptClients(TcpListener acceptingListener)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = acceptingListener.AcceptTcpClient();
                }
                catch (Exception ex)
                {
                    // Stop closes the listener, which ends the wait with an exception.
                    if (ex is SocketException && this.listener == acceptingListener)
                    {
                        continue;
                    }
                    return;
                }
                HttpProcessor processor = new HttpProcessor(client, this);
                Thread thread = new Thread(processor.Process);
                thread.IsBackground = true;
                thread.Start();
            }
        }
    }
}
