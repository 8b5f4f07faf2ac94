// Stand-in for the platform's lookup list service (Ufida.T.EAP.Interface.IRefListService).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Interface
{
    public interface IRefListService
    {
    }
}
