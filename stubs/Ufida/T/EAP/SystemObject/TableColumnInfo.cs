// Stand-in for the platform's column of a voucher grid (Ufida.T.EAP.SystemObject.TableColumnInfo).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.SM.MessageCenter.DTO;

namespace Ufida.T.EAP.SystemObject
{
    [Serializable]
    public class TableColumnInfo : Ufida.T.EAP.SystemObject.TongGrid.TableColumnInfo
    {
        public void SaveDynPropertyToField(string field) { SetFieldValue(field, DynamicFieldsXml.ToXml(this)); }
    }
}
