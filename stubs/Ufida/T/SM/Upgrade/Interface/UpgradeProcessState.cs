// Stand-in for the platform's state of the last upgrade (Ufida.T.SM.Upgrade.Interface.UpgradeProcessState): its error messages.
using System;
using System.Collections.Generic;

namespace Ufida.T.SM.Upgrade.Interface
{
    [Serializable]
    public class UpgradeProcessState
    {
        public List<string> ErrorMessages { get; set; } = new List<string>();
    }
}
