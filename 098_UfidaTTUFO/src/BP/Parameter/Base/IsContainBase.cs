/*
 * Flag parameter for whether unposted vouchers are included. An explicit argument wins; otherwise
 * a keyproof report keyword decides, and with neither present the flag defaults to "1". An N
 * answer gives "1" and any other answer gives "%". The flag is fixed at construction and adds no
 * SQL filter itself.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Ufida.T.TUFO.Interface;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Dal.MainDB.DTO;
using Ufida.T.TUFO.BP.Companent.BaseInfo;
using Ufida.T.TUFO.BP.Common;
using Ufida.T.EAP.Security;
using Ufida.T.EAP.MDP.CommonModel;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.BAP.Base;
using Ufida.T.SM.LANVAVIA;
using Ufida.T.SM.PeriodSetting.Interface;

namespace Ufida.T.TUFO.BP.Parameter.Base
{
    public class IsContainBase : IParameter
    {
        private string _isContain;
        public string IsContain
        {
            get { return _isContain; }
        }

        /// <summary>
        /// 包不包括未记账凭证
        /// </summary>
        public IsContainBase(String strIsContain, List<Ufida.T.EAP.FormReport.DTO.ReportKeyWordsDataDTO> keyWordsList)
        {
            if (!string.IsNullOrEmpty(strIsContain) && strIsContain.Length > 0)
            {
                strIsContain = strIsContain.ToUpper();
                // The comparison ignores case, so "n" and "N" both give "1"; any other non-empty
                // text, such as "Y", gives "%".
                _isContain = string.Compare(strIsContain, "N", true) == 0 ? "1" : "%";
            }
            else
            {
                if (keyWordsList != null && keyWordsList.Count > 0)
                {
                    // Preset so the result is defined even when no keyproof entry is found in the
                    // list.
                    _isContain = "1";
                    foreach (Ufida.T.EAP.FormReport.DTO.ReportKeyWordsDataDTO groupText in keyWordsList)
                    {
                        // Matched case-insensitively; if several keyproof entries exist, the last
                        // one decides.
                        if (string.Equals(groupText.KeyName, "keyproof", StringComparison.OrdinalIgnoreCase))
                        {
                            if (string.IsNullOrEmpty(groupText.KeyValue))
                            {
                                // If keywords exist but none is keyproof, _isContain stays "1".
                                // The "1" default also applies when the list is null or empty.
                                _isContain = "1";
                            }
                            else
                            {
                                // Same mapping as the explicit argument: N gives "1", anything
                                // else gives "%".
                                _isContain = string.Compare(groupText.KeyValue, "N", true) == 0 ? "1" : "%";
                            }
                        }
                    }
                }
                else
                {
                    _isContain = "1";
                }
            }
        }

        public bool Verify()
        {
            return true;
        }

        public string SqlWhere()
        {
            return string.Empty;
        }
    }
}
