// Stand-in for the platform's enumeration item (Ufida.T.EAP.Domains.EnumItem): one value of a user enumeration.
using System;

namespace Ufida.T.EAP.Domains
{
    [Serializable]
    public class EnumItem
    {
        public string Id { get; set; }
        public string EnumId { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public int IsExtend { get; set; }
        public int Position { get; set; }
        public bool CustomUse { get; set; }
        public int IsDelete { get; set; }
    }
}
