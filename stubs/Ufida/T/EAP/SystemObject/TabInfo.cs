// Stand-in for the platform's tab of a voucher (Ufida.T.EAP.SystemObject.TabInfo).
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
    public class TabInfo : Ufida.T.EAP.Domains.DTO
    {
        /// <summary>The id of the definition a designer deletes through this part: its own.</summary>
        public object DeleteID { get { return ID; } }
        public List<LabelControlInfo> LabelControls { get; set; } = new List<LabelControlInfo>();
        public List<WebControlInfo> WebControls { get; set; } = new List<WebControlInfo>();
        public bool IsUpdated(string field) { return ChangedProperty.Contains(field); }
        public bool AutoReDeploy { get; set; }
        public bool Enable { get; set; }
        public bool FootTab { get; set; }
        public string OriginalTitle { get; set; }
        public string Title { get; set; }
        /// <summary>Shown on the card; a new tab is (a page that makes one sets only what differs, 009).</summary>
        public bool Visible { get; set; } = true;
        public object VoucherID { get; set; }
        public bool IsAllowUDI { get; set; }
    }
}
