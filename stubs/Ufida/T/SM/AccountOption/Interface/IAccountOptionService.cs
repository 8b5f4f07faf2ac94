// Stand-in for the platform's account option service (Ufida.T.SM.AccountOption.Interface.IAccountOptionService).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.SM.AccountOption.Interface
{
    public interface IAccountOptionService
    {
    }
}
