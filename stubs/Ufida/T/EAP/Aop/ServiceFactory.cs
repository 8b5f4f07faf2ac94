// Stand-in for the platform's service factory (Ufida.T.EAP.Aop.ServiceFactory): hands out an instance of the class that
// implements the service type asked for, the project's own where a part holds one, else the stand-in's, found by reflection
// over the assemblies beside the program (bin). A remote host (CallParas) is served by this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Ufida.T.EAP.Aop
{
    public static class ServiceFactory
    {
        private static readonly Dictionary<Type, Type> implementations = new Dictionary<Type, Type>();
        private static List<Type> classes;

        public static object getService(Type serviceType)
        {
            Type impl = FindImplementation(serviceType);
            return impl == null ? null : Activator.CreateInstance(impl);
        }

        public static object getService(Type serviceType, string sessionID)
        {
            return getService(serviceType);
        }

        public static object getService(Type serviceType, CallParas callParas)
        {
            return getService(serviceType);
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

        public static object getAyncService(Type serviceType, AyncListener listener)
        {
            return getService(serviceType);
        }

        private static Type FindImplementation(Type serviceType)
        {
            lock (implementations)
            {
                Type found;
                if (implementations.TryGetValue(serviceType, out found))
                    return found;
                var candidates = Classes().Where(t => serviceType.IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
                    .OrderBy(t => t.Assembly == typeof(ServiceFactory).Assembly ? 1 : 0).ThenBy(t => t.FullName, StringComparer.Ordinal);
                found = candidates.FirstOrDefault();
                implementations[serviceType] = found;
                return found;
            }
        }

        private static List<Type> Classes()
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
