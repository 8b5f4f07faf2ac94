// Stand-in for the platform's grouping items of a plan (Ufida.T.EAP.QueryExt.DTO.GroupItemInfoCollection).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.QueryExt.DTO
{
    [Serializable]
    public class GroupItemInfoCollection : List<GroupItemInfo>
    {
        /// <summary>The item on the field (name compared without case), or null.</summary>
        public GroupItemInfo FindByFieldName(string fieldName)
        {
            return Find(item => string.Equals(item.FieldName, fieldName, StringComparison.OrdinalIgnoreCase));
        }
    }
}
