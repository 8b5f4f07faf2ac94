// Stand-in for NVelocity's template context (NVelocity.VelocityContext; NVelocity is not served on NuGet): named values over a Hashtable.
using System.Collections;
using NVelocity.Context;

namespace NVelocity
{
    public class VelocityContext : IContext
    {
        private readonly Hashtable values;

        public VelocityContext(Hashtable values)
        {
            this.values = values ?? new Hashtable();
        }

        public object Get(string key)
        {
            return values[key];
        }

        public object Put(string key, object value)
        {
            object old = values[key];
            values[key] = value;
            return old;
        }
    }
}
