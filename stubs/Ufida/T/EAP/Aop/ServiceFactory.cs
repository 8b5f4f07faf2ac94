// Stand-in for the platform's service factory (Ufida.T.EAP.Aop.ServiceFactory): hands out an instance of the class that
// implements the service type asked for, the project's own where a part holds one, else the stand-in's, found by reflection
// over the assemblies beside the program (bin). A remote host (CallParas) is served by this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Serialization.Formatters.Binary;

namespace Ufida.T.EAP.Aop
{
    public static class ServiceFactory
    {
        private static readonly Dictionary<Type, Type> implementations = new Dictionary<Type, Type>();
        private static List<Type> classes;

        [ThreadStatic]
        private static HashSet<Type> making;

        public static object getService(Type serviceType)
        {
            Type impl = FindImplementation(serviceType);
            if (impl == null)
                return null;
            // A service whose making asks for its own service (a field set from getService of its own interface) gets a proxy
            // that makes the service at its first call, instead of making itself again without end.
            if (making == null)
                making = new HashSet<Type>();
            if (serviceType.IsInterface && making.Contains(impl))
                return new LazyProxy(serviceType).GetTransparentProxy();
            object service;
            making.Add(impl);
            try { service = Activator.CreateInstance(impl); }
            finally { making.Remove(impl); }
            // While someone watches the calls (BeforeInvoke/AfterInvoke), an interface is served through a proxy that tells them.
            if (serviceType.IsInterface && (BeforeInvoke != null || AfterInvoke != null))
                return new InvokeProxy(serviceType, service).GetTransparentProxy();
            return service;
        }

        public delegate void BeforeInvokeHandler(IMethodCallMessage message);

        public delegate void AfterInvokeHandler(IMethodCallMessage message, object returnValue);

        /// <summary>Raised before each call of a service method made by getService, with the call.</summary>
        public static event BeforeInvokeHandler BeforeInvoke;

        /// <summary>Raised after each call of a service method made by getService, with the call and its result.</summary>
        public static event AfterInvokeHandler AfterInvoke;

        /// <summary>The id of the caller of this call: what the call context holds under "c_u_i_d".</summary>
        public static string Cuid
        {
            get { return CallContext.GetData("c_u_i_d") + ""; }
        }

        /// <summary>Calls a service method named by type, method name and parameter types (assembly-qualified names).</summary>
        public interface ICallService
        {
            object CallService(string typeName, string methodName, string[] methodSignature, object[] args);
        }

        /// <summary>The local ICallService: its transparent proxy calls the method on the service getService gives.</summary>
        public class DynamicCallLocalProxyImpl : RealProxy
        {
            public DynamicCallLocalProxyImpl() : base(typeof(ICallService))
            {
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                Type type = Type.GetType((string)call.Args[0], true);
                Type[] signature = ((string[])call.Args[2]).Select(t => Type.GetType(t, true)).ToArray();
                MethodInfo method = type.GetMethod((string)call.Args[1], signature);
                try
                {
                    return new ReturnMessage(method.Invoke(getService(type), (object[])call.Args[3]), null, 0, call.LogicalCallContext, call);
                }
                catch (TargetInvocationException e)
                {
                    return new ReturnMessage(e.InnerException, call);
                }
            }
        }

        private class LazyProxy : RealProxy
        {
            private readonly Type serviceType;
            private object service;

            public LazyProxy(Type serviceType) : base(serviceType)
            {
                this.serviceType = serviceType;
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                if (service == null)
                    service = getService(serviceType);
                object[] args = call.Args;
                try
                {
                    object result = call.MethodBase.Invoke(service, args);
                    return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
                }
                catch (TargetInvocationException e)
                {
                    return new ReturnMessage(e.InnerException, call);
                }
            }
        }

        private class InvokeProxy : RealProxy
        {
            private readonly object service;

            public InvokeProxy(Type serviceType, object service) : base(serviceType)
            {
                this.service = service;
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                BeforeInvoke?.Invoke(call);
                object[] args = call.Args;
                try
                {
                    object result = call.MethodBase.Invoke(service, args);
                    AfterInvoke?.Invoke(call, result);
                    return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
                }
                catch (TargetInvocationException e)
                {
                    return new ReturnMessage(e.InnerException, call);
                }
            }
        }

        public static object getService(Type serviceType, string sessionID)
        {
            return getService(serviceType);
        }

        /// <summary>
        /// A service of the server at the host and port given: while a server listens there (ServiceServer), an interface
        /// is served through a proxy that sends each call to it; else the service is made here.
        /// </summary>
        public static object getService(Type serviceType, CallParas callParas)
        {
            string host = callParas.HostWithPort.Substring(0, Math.Max(0, callParas.HostWithPort.LastIndexOf(':')));
            int port;
            if (serviceType.IsInterface && int.TryParse(callParas.HostWithPort.Substring(host.Length + 1), out port) && ServerListens(host, port))
                return new RemoteProxy(serviceType, host, port).GetTransparentProxy();
            return getService(serviceType);
        }

        private static bool ServerListens(string host, int port)
        {
            try
            {
                using (new TcpClient(host, port))
                    return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>Sends a call { interface type, method token, arguments } to ServiceServer and gives back its answer.</summary>
        private class RemoteProxy : RealProxy
        {
            private readonly string host;
            private readonly int port;

            public RemoteProxy(Type serviceType, string host, int port) : base(serviceType)
            {
                this.host = host;
                this.port = port;
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                try
                {
                    object[] answer;
                    using (var client = new TcpClient(host, port))
                    {
                        var formatter = new BinaryFormatter();
                        formatter.Serialize(client.GetStream(), new object[] { call.MethodBase.DeclaringType.AssemblyQualifiedName, call.MethodBase.MetadataToken, call.Args });
                        answer = (object[])formatter.Deserialize(client.GetStream());
                    }
                    if (answer[0] != null)
                        return new ReturnMessage((Exception)answer[0], call);
                    var args = (object[])answer[2];
                    return new ReturnMessage(answer[1], args, args.Length, call.LogicalCallContext, call);
                }
                catch (Exception e)
                {
                    return new ReturnMessage(e, call);
                }
            }
        }

        public static T getService<T>()
        {
            return (T)getService(typeof(T));
        }

        /// <summary>The form a few lines call with no type and the result thrown away: no service is named, so none is made.</summary>
        public static object getService()
        {
            return null;
        }

        /// <summary>The service for a call whose end a listener is told of: each call runs, then the listener hears whether it
        /// succeeded, with the result or the exception, and the method's name.</summary>
        public static object getAyncService(Type serviceType, AyncListener listener)
        {
            object service = getService(serviceType);
            return listener == null || !serviceType.IsInterface ? service : new NotifyProxy(serviceType, service, listener).GetTransparentProxy();
        }

        private class NotifyProxy : RealProxy
        {
            private readonly object service;
            private readonly AyncListener listener;

            public NotifyProxy(Type serviceType, object service, AyncListener listener) : base(serviceType)
            {
                this.service = service;
                this.listener = listener;
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                object[] args = call.Args;
                object result = null;
                try
                {
                    result = call.MethodBase.Invoke(service, args);
                    listener.notify(true, result, call.MethodName);
                }
                catch (TargetInvocationException e)
                {
                    listener.notify(false, e.InnerException, call.MethodName);
                }
                return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
            }
        }

        private static Type FindImplementation(Type serviceType)
        {
            lock (implementations)
            {
                Type found;
                if (implementations.TryGetValue(serviceType, out found))
                    return found;
                var candidates = Classes().Where(t => serviceType.IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
                    .OrderBy(t => t.Assembly == typeof(ServiceFactory).Assembly ? 1 : 0).ThenBy(t => t.FullName, StringComparer.Ordinal).ToList();
                found = candidates.FirstOrDefault();
                // Where several of the parts' classes implement the service (each report its own drill-down), the stand-in's own
                // (the platform's service that hands each call to the right one) serves it.
                if (candidates.Count(t => t.Assembly != typeof(ServiceFactory).Assembly) > 1 && candidates.Last().Assembly == typeof(ServiceFactory).Assembly)
                    found = candidates.Last();
                implementations[serviceType] = found;
                return found;
            }
        }

        /// <summary>The classes of the assemblies beside the program.</summary>
        internal static List<Type> Classes()
        {
            if (classes != null)
                return classes;
            var dirs = new List<string> { AppDomain.CurrentDomain.BaseDirectory };
            string relative = AppDomain.CurrentDomain.RelativeSearchPath;
            if (!string.IsNullOrEmpty(relative))
                dirs.AddRange(relative.Split(';').Select(d => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, d)));
            foreach (string file in dirs.Where(Directory.Exists).SelectMany(d => Directory.GetFiles(d, "*.dll").Concat(Directory.GetFiles(d, "*.exe"))))
            {
                try { Assembly.Load(AssemblyName.GetAssemblyName(file)); }
                catch (Exception) { }
            }
            var list = new List<Type>();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                catch (Exception) { continue; }
                list.AddRange(types.Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters));
            }
            return classes = list;
        }
    }
}
