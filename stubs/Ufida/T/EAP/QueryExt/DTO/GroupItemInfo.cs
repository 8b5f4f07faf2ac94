// Stand-in for the platform's group item of a query plan (Ufida.T.EAP.QueryExt.DTO.GroupItemInfo).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.QueryExt.DTO
{
    [Serializable]
    public class GroupItemInfo : Ufida.T.EAP.Domains.DTO
    {
    }
}
