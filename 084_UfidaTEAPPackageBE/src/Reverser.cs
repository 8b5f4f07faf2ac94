/*
 * Orders objects by a public instance property named at construction, read by reflection on every
 * comparison. Values go through CaseInsensitiveComparer, and a non-ASC direction swaps the two
 * values first.
 */
using System;
using System.Collections.Generic;
namespace Ufida.T.EAP.Package.BE
{
    public class Reverser<T> : IComparer<T>
    {
        private Type type;
        private ReverserInfo info;

        public Reverser(Type type, string name, ReverserInfo.Direction direction)
        {
            this.type = type;
            info.name = name;
            // The struct's default direction is ASC, the first enum value, so skipping the
            // assignment for ASC has the same effect.
            if (direction != ReverserInfo.Direction.ASC)
                info.direction = direction;
        }

        public Reverser(string className, string name, ReverserInfo.Direction direction)
        {
            try
            {
                // Passing true makes GetType throw on an unknown class name; the rethrown
                // exception keeps only the message.
                type = Type.GetType(className, true);
                info.name = name;
                info.direction = direction;
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        public Reverser(T t, string name, ReverserInfo.Direction direction)
        {
            // t must be non-null. The property is looked up on t's runtime type.
            this.type = t.GetType();
            info.name = name;
            info.direction = direction;
        }

        #region IComparer<T> ≥…‘±

        int IComparer<T>.Compare(T t1, T t2)
        {
            // InvokeMember throws mid-sort if the property is not a public instance property.
            object v1 = type.InvokeMember(info.name,
                                System.Reflection.BindingFlags.Instance
                                | System.Reflection.BindingFlags.Public
                                | System.Reflection.BindingFlags.GetProperty,
                                null, t1, null);
            object v2 = type.InvokeMember(info.name,
                System.Reflection.BindingFlags.Instance
                | System.Reflection.BindingFlags.Public
                | System.Reflection.BindingFlags.GetProperty,
                null, t2, null);
            // Example with DESC: values 3 and 5 are swapped, Compare(5, 3) is positive, so 3 sorts
            // after 5.
            if (info.direction != ReverserInfo.Direction.ASC)
                Swap(ref  v1, ref v2);
            // Strings compare ignoring case in the current culture, and null sorts before any
            // value.
            return new System.Collections.CaseInsensitiveComparer().Compare(v1, v2);
        }

        private void Swap(ref object x, ref  object y)
        {
            object t = null;
            t = x;
            x = y;
            y = t;
        }
        #endregion
        
    }
}
