// Stand-in for the system-management account option (Ufida.T.SM.AccountInfo.DTO.AccInformationDTO): an account option with its value.
using System;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.SM.AccountInfo.DTO
{
    [Serializable]
    public class AccInformationDTO : AccountInfoDTO
    {
        // Value: from AccountInfoDTO.

        /// <summary>The period in which the function was enabled.</summary>
        public Ufida.T.SM.PeriodSetting.DTO.PeriodDTO EnablePeriod { get; set; }
    }
}
