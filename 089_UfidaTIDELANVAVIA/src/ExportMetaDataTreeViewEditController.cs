/*
 * Tree-and-form variant of the metadata export page: it inherits all of the export behaviour and
 * adds a menu tree by implementing ITree. InitStaticVoucherTemplate hides the form footer, places
 * the help control and splits the page into a tree pane and a grid pane. GetData feeds the tree
 * one level at a time by loading the child menus of a node from the menu service; the "root" node
 * stands for the top level. The remaining ITree members return empty strings, null, nothing or
 * fixed values.
 */
using System;
using System.Collections.Generic;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.BAP.Web.BaseInfo.Card;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.EAP.Report.DTO;
using System.IO;
using System.Collections;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.BAP.Web.View;
using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Web.Util;
using Ufida.T.SM.Interface;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.Data;
using Ufida.T.BAP.Base;
using Ufida.T.IDE.Interface;

namespace Ufida.T.IDE.LANVAVIA
{
    /// <summary>
    /// "导出元数据"专用
    /// </summary>
    [ClientObject("Ufida.T.IDE.Client.ExportMetaDataTreeViewEdit")]
    public class ExportMetaDataTreeViewEditController : ExportMetaDataEditController, ITree
    {
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            AddJsFile(ControllerConfigFolder + "../Js/ExportMetaDataTreeViewEdit.js");
        }
        protected override void InitStaticVoucherTemplate()
        {
            // Set before base.InitStaticVoucherTemplate runs, so the template the base builds
            // already has the footer turned off.
            VoucherInfo.ShowFoot = false; //因为保存按钮这边不需要因此值显示为false
            base.InitStaticVoucherTemplate();
            HelpControl.PutContainer(View.Form, RawUrl, 20);
            // Client script that creates a splitter between the tree-side and grid-side elements,
            // passing 200 as given.
            JsRender.Add("$T.Bap.UI.Splitter.Create('tree-side','grid-side',200);");
        }

        #region ITree 成员
        public string AddUrl
        {
            get { return "";}
        }

        public Ufida.T.BAP.Web.Base.AjaxAction.ResponseData AjaxClickEvent(System.Collections.Generic.Dictionary<string, object> data)
        {
            return null;
        }

        public void Delete(object value, int level)
        {
           
        }

        public string FunctionCode
        {
            get { return ""; }
        }

        public IList<TreeNodeInfo> GetData(object value, int level)
        {           
           IIDEMenuService menuService= ServiceFactory.getService(typeof(IIDEMenuService)) as IIDEMenuService;
            //获取下级菜单
           UFTable ut=menuService.FindTableByParent("ID,Code,Name,EndGrade",value.ToString()=="root"?"":value.ToString());
           IList<TreeNodeInfo> dtoList = new List<TreeNodeInfo>();
            if (ut != null && ut.Count > 0)
            {
                for(int i=0;i<ut.Count;i++)
                {
                    TreeNodeInfo noder = new TreeNodeInfo();
                    // An EndGrade of 1 marks a leaf. The text joins code and name with a space,
                    // e.g. "01 Sales", and the value is the menu code, the same form GetData
                    // accepts as a parent.
                    noder.IsLeaf=Convert.ToInt32(ut[i]["EndGrade"])==1?true:false;
                    noder.Text = string.Format("{0} {1}", ut[i]["Code"], ut[i]["Name"]); ;
                    noder.Value = ut[i]["Code"].ToString();
                    dtoList.Add(noder);
                }
            }
        
            // A null or empty table yields an empty list, never null.
            return dtoList;
        }

        public string RootName
        {
            get { return "菜单"; }
        }

        public bool Visible
        {
            get { return true; }
        }
        #endregion
    }
}
