/*
 * Card controller for editing a search plan. The tree node value becomes the initial argument, and
 * a new plan copies it into IdSearchInfo unless it is "root". On registration it binds client
 * handler names to voucher, first-table and label events. The voucher turns read-only under the
 * same AllowCustomerDevelop and TFlag rule as the search-info card. Two Ajax methods look up an id
 * by name, one for the head and one for a body item.
 */
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.LANVAVIA;
using Ufida.T.IDE.Interface;
using System.Collections.Generic;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.EAP.SystemObject;
using System.Data;
using AjaxPro;
using Ufida.T.EAP.Domains;
using Ufida.T.Composition;
using Ufida.T.SM.AccountOption.Interface;

namespace Ufida.T.IDE.LANVAVIA
{
    /// <summary>
    /// SearchPlanInfo编辑界面
    /// </summary>
    [ClientObject("Ufida.T.IDE.Client.SearchPlanInfoEdit")]
    public class SearchPlanInfoEditController : Ufida.T.BAP.Web.BaseInfo.Card.BaseInfoCardController<ISearchPlanInfoService, SearchPlanInfoAA>
    {
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            AddJsFile(this.ControllerConfigFolder + "../Js/SearchPlanInfoEdit.js");
        }
        /// <summary>
        /// 处理Ajax URL中传来的数据
        /// </summary>
        /// <param name="data"></param>
        protected override void InitAjaxProcess(Dictionary<string, object> data)
        {
            // The clicked tree node value is kept as the argument later passed to `GetInstance`.
            if (data.ContainsKey("NodeValue"))
                InitArgument = data["NodeValue"];
           
            base.InitAjaxProcess(data);
        }

       /// <summary>
        /// 新建时也生成
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public override SearchPlanInfoAA GetInstance(object args)
        {
             SearchPlanInfoAA dto = CurrentService.GetInstance(args);
             // A null or "root" argument leaves IdSearchInfo as the service set it. Any other
             // value links the new plan to that search info.
             if (args != null && args.ToString() != "root")
             {
                 dto.IdSearchInfo = args.ToString();
             }
             return dto;
        }

        protected override void RegisterClientEvent()
        {
            base.RegisterClientEvent();
            //参照列表展开
            VoucherInfo.SetFieldValue("BeforeDropDown", "BeforePlanItemDropDown");
            VoucherInfo.SetFieldValue("OnRefClicked", "BeforePlanItemDropDown");
            // Assumes the voucher has at least one table. The cell-edit handler is set on the
            // first one only.
            VoucherInfo.Tables[0].SetFieldValue("BeforeCellEdit", "BeforeCellEdit");
            VoucherInfo.OnRefChanged = "MyOnValueChange";
            VoucherInfo.SetFieldValue("OnBodyValueChange", "OnBodyValueChangeHandler");
            VoucherInfo.SetFieldValue("OnBodyRefChanged", "OnBodyValueChangeHandler");
            VoucherInfo.SetFieldValue("OnBodyRefClicked", "BeforeBodyRef");
            VoucherInfo.SetFieldValue("OnBodyTabClick","BeforeTabRef");
            //条件表达式
            LabelControlInfo lcInfo = VoucherInfo.FindLabelControl("FormulaValue");
            // The label control may be absent. In that case no dropdown handler is attached for
            // the formula value.
            if (lcInfo != null)
            {
                lcInfo.SetFieldValue("BeforeDropDown", "BeforeBodyDropDown");
            }
        }
        /// <summary>
        /// 设置工具条本身的状态
        /// </summary>
        protected override void SetToolbarState()
        {

        }

        /// <summary>
        /// 设置单据控件的状态;
        /// </summary>
        protected override void SetVoucherControlState()
        {
            
        }

        /// <summary>
        /// 设置单据的状态，允许客户开发且为实施基线时设为只读
        /// </summary>
        protected override void SetVoucherState()
        {
            IAccountOptionService accountOptionService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            if ((bool)accountOptionService.GetAccValue(typeof(bool), "AllowCustomerDevelop") && GetDTO().TFlag == 1)//并且为实施基线
            {
                VoucherInfo.SetFieldValue("ReadOnly", true);
            }
        }
        /// <summary>
        /// 获取方案Id
        /// </summary>
        /// <param name="SearchName"></param>
        /// <returns></returns>
        [AjaxMethod]
        public string GetSearchID(string SearchName)
        {
            // Returns an empty string when the table is null or has no rows. With several rows the
            // last row's Id is returned.
            string Result = "";
            ISearchPlanInfoService svc = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(ISearchPlanInfoService)) as ISearchPlanInfoService;
            Ufida.T.EAP.Data.UFTable utb = svc.FindIdByName(SearchName);
            if (utb != null)
            {
                foreach (DataRow dr in utb)
                {
                    Result = dr["Id"].ToString();
                }
            }
            return Result;
        }

        [AjaxMethod]
        public string GetBodyId(string strItemName, string strId)
        {
            // Same rule as `GetSearchID`: empty when there are no rows, otherwise the Id of the
            // last row found for the item name and id.
            string Result = "";
            ISearchPlanInfoService svc = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(ISearchPlanInfoService)) as ISearchPlanInfoService;
            Ufida.T.EAP.Data.UFTable utb = svc.FindBodyIdByName(strItemName,strId);
            if (utb != null)
            {
                foreach (DataRow dr in utb)
                {
                    Result = dr["Id"].ToString();
                }
            }
            return Result;
        }
    }
}
