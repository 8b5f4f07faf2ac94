/*
 * Code-behind for a wizard step page built on NavigatorStepPage that hides the inherited Profile
 * and ApplicationInstance members with typed accessors read from the current HttpContext. It
 * overrides CollectControls to return its designer controls keyed by name.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Ufida.T.SM.FC
{
    using Ufida.T.BAP.Web.Navigator;
    
    public partial class FcWizardStep4: NavigatorStepPage, System.Web.SessionState.IRequiresSessionState
    {
        /// <summary>
        /// 类型安全的个性化配置对象
        /// </summary>
        protected new System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                // The explicit cast throws InvalidCastException if the context profile is some
                // other profile type, while a null profile passes through as null.
                return (System.Web.Profile.DefaultProfile)this.Context.Profile;
            }
        }

        /// <summary>
        /// 类型安全的全局应用程序对象
        /// </summary>
        protected new System.Web.HttpApplication ApplicationInstance
        {
            get
            {
                return this.Context.ApplicationInstance;
            }
        }
        #region CollectControls 收集设计器中控件及其定义
        /// <summary>收集控件信息</summary>
        /// <returns>控件名称与控件的对应表</returns>
        protected override System.Collections.Generic.Dictionary<string, System.Web.UI.Control> CollectControls()
        {
            // A fresh map is built on every call, and each key repeats its field name.
            System.Collections.Generic.Dictionary<string, System.Web.UI.Control> dic = new System.Collections.Generic.Dictionary<string, System.Web.UI.Control>();
            // Keys must stay unique, because Dictionary.Add throws ArgumentException on a
            // duplicate name.
            dic.Add("gridContainer", this.gridContainer);
            dic.Add("docTypeSpan", this.docTypeSpan);
            dic.Add("DropDownGrid1", this.DropDownGrid1);
            dic.Add("DocType", this.DocType);
            dic.Add("img1", this.img1);
            dic.Add("cbDocData2", this.cbDocData2);
            dic.Add("EntryOrder", this.EntryOrder);
            return dic;
        }
        #endregion
    }
}
