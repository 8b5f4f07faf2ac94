namespace Ufida.T.SM.MessageCenter.UI {
    using System.Web;
    using System.Web.Caching;
    using System.Web.DynamicData;
    using System.Web.Profile;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using AjaxPro;
    using Ufida.T.Workflow.Interface;
    using Ufida.T.Workflow.BP;
    using Ufida.T.SM.Interface;
    using Ufida.T.SM.DataMigrateImport;
    using Ufida.T.SM.IMP;
    using Ufida.T.EAP.Log;
    using Ufida.T.EAP.Log.Manager;
    using Ufida.T.EAP.Log.Domain;
    using Ufida.T.M.LANVAVIA;
    using Ufida.T.SM.LANVAVIA;
    
    
    ///<summary>
    ///发送数据定义
    ///</summary>
    public class VoucherItemKeyVlaue {
        
        ///<summary>
        ///ItemKey
        ///</summary>
        public string ItemKey;
        
        ///<summary>
        ///ItemValue
        ///</summary>
        public string ItemValue;
    }
    
    ///<summary>
    ///区间记录
    ///</summary>
    public struct LR {
        
        ///<summary>
        ///循环的起始位置
        ///</summary>
        public int L;
        
        ///<summary>
        ///循环的结束位置
        ///</summary>
        public int R;
    }
}
