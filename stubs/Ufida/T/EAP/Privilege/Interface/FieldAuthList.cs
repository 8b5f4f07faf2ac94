// Part of the field-permission stand-in (no platform type of its own): the granted fields, which the parts read both as a List<string> and as a string[].
using System.Collections.Generic;

namespace Ufida.T.EAP.Privilege.Interface
{
    public class FieldAuthList : List<string>
    {
        public static implicit operator string[](FieldAuthList list)
        {
            return list.ToArray();
        }
    }
}
