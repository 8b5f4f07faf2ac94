/*
 * Plain data holder with three read-write properties, an Object ID, an Int32 Code and a String
 * Name, each stored in its own private field and assigned without any checks.
 */
using System;

namespace Ufida.T.IDE.Interface
{
   public class ChildGridAncherType
    {
        private Object _ID;

        public Object ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        private Int32 _Code;

        public Int32 Code
        {
            get { return _Code; }
            set { _Code = value; }
        }

        private String _Name;

        public String Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
    }
}
