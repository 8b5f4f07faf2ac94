// Stand-in for the platform's remote-service server (Ufida.T.EAP.Aop.Server.ServiceServer): listens on 127.0.0.1 at the
// port given and answers the calls that ServiceFactory.getService(type, CallParas) sends, each one a call of an
// interface method on the class that implements it in this process, found through ServiceFactory.
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;

namespace Ufida.T.EAP.Aop.Server
{
    public class ServiceServer
    {
        private TcpListener listener;

        /// <summary>The two switches that the callers pass change nothing here.</summary>
        public ServiceServer(bool flag1, bool flag2)
        {
        }

        public void initStart(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void shutdown()
        {
            listener.Stop();
        }

        private void Accept()
        {
            try
            {
                while (true)
                    ThreadPool.QueueUserWorkItem(Serve, listener.AcceptTcpClient());
            }
            catch (Exception)
            {
                // the listener was stopped
            }
        }

        /// <summary>A call is { interface type, method token, arguments }; the answer { exception, result, arguments }.</summary>
        private static void Serve(object state)
        {
            using (TcpClient client = (TcpClient)state)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    BinaryFormatter formatter = new BinaryFormatter();
                    object[] call = (object[])formatter.Deserialize(stream);
                    object[] args = (object[])call[2];
                    object[] answer;
                    try
                    {
                        Type type = Type.GetType((string)call[0], true);
                        MethodBase method = type.Module.ResolveMethod((int)call[1]);
                        answer = new object[] { null, method.Invoke(ServiceFactory.getService(type), args), args };
                    }
                    catch (Exception e)
                    {
                        answer = new object[] { e is TargetInvocationException ? e.InnerException : e, null, null };
                    }
                    formatter.Serialize(stream, answer);
                }
                catch (Exception)
                {
                    // a connection that brings no call (ServiceFactory's probe) or breaks off
                }
            }
        }
    }
}
