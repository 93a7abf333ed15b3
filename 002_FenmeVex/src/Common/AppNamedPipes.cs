using log4net;
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;

namespace FenmeVex.Common
{
    /// <summary>
    /// Carries a meeting link from a second start of the program to the running one. The first
    /// instance runs the pipe server (Init) and hands each message to
    /// AppUIState.AnonymousCallNotify; a second instance writes its link with SendData and exits.
    /// </summary>
    public class AppNamedPipes
    {
        private static ILog log = LogManager.GetLogger(typeof(AppNamedPipes).Name);
        private const String PIPE_NAME = "com.evsalio.windows.app.pipe";
        private const int CONNECT_TIMEOUT_MS = 500;

        private static AppNamedPipes gInstance = new AppNamedPipes();
        private Thread mServerThread = null;
        private NamedPipeServerStream mServer = null;
        private volatile bool mRunning = false;

        public static AppNamedPipes GetInstance()
        {
            return gInstance;
        }

        public void Init()
        {
            mRunning = true;
            mServerThread = new Thread(ServerLoop);
            mServerThread.IsBackground = true;
            mServerThread.Start();
        }

        public void UnInit()
        {
            mRunning = false;
            NamedPipeServerStream server = mServer;
            if (server != null)
            {
                server.Dispose();
            }
        }

        /// <summary>
        /// Client side: returns within CONNECT_TIMEOUT_MS when no server is listening.
        /// </summary>
        public void SendData(String data)
        {
            try
            {
                using (NamedPipeClientStream client = new NamedPipeClientStream(".", PIPE_NAME, PipeDirection.Out))
                {
                    client.Connect(CONNECT_TIMEOUT_MS);
                    byte[] bytes = Encoding.UTF8.GetBytes(data);
                    client.Write(bytes, 0, bytes.Length);
                    client.Flush();
                }
            }
            catch (Exception e)
            {
                log.Error("SendData failed: " + e.Message);
            }
        }

        /// <summary>
        /// One connection at a time; a message is everything the client writes before it closes.
        /// </summary>
        private void ServerLoop()
        {
            while (mRunning)
            {
                try
                {
                    using (NamedPipeServerStream server = new NamedPipeServerStream(PIPE_NAME, PipeDirection.In, 1))
                    {
                        mServer = server;
                        server.WaitForConnection();
                        String msg;
                        using (StreamReader reader = new StreamReader(server, Encoding.UTF8))
                        {
                            msg = reader.ReadToEnd();
                        }
                        if (!String.IsNullOrEmpty(msg))
                        {
                            AppUIState.getIntance().AnonymousCallNotify(msg);
                        }
                    }
                }
                catch (Exception e)
                {
                    if (mRunning)
                    {
                        log.Error("pipe server error: " + e.Message);
                        Thread.Sleep(1000);
                    }
                }
                mServer = null;
            }
        }
    }
}
