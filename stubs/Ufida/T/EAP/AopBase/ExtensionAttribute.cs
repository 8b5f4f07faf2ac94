// Stand-in for the platform's extension-point attribute (Ufida.T.EAP.AopBase.ExtensionAttribute): names a class as an extension (code, title, format).
using System;

namespace Ufida.T.EAP.AopBase
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ExtensionAttribute : Attribute
    {
        public ExtensionAttribute(string code, string name)
        {
            Code = code;
            Name = name;
        }

        public string Code { get; private set; }
        public string Name { get; private set; }
        public string Description { get; set; }
        public string DisplayFmt { get; set; }
    }
}
