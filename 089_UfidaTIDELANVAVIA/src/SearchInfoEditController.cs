/*
 * Card controller for editing a search-info record and its two child collections. It adds its own
 * page script. From the Ajax data it takes the tree node value as the initial argument, and for a
 * new record it resets every child row to New with a fresh id before the base class processes the
 * data. The toolbar and control-state hooks are left empty. The voucher becomes read-only only
 * when the AllowCustomerDevelop account option is true and the record's TFlag is 1.
 */
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.LANVAVIA;
using Ufida.T.IDE.Interface;
using System.Collections.Generic;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.EAP.SystemObject;
using AjaxPro;
using Ufida.T.EAP.Domains;
using Ufida.T.Composition;
using Ufida.T.SM.AccountOption.Interface;
namespace Ufida.T.IDE.LANVAVIA
{
    /// <summary>
    /// SearchInfo编辑界面
    /// </summary>
    [ClientObject("Ufida.T.IDE.Client.SearchInfoEdit")]
    public class SearchInfoEditController : Ufida.T.BAP.Web.BaseInfo.Card.BaseInfoCardController<ISearchInfoService, SearchInfoAA>
    {
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            AddJsFile(this.ControllerConfigFolder + "../Js/SearchInfoEdit.js");
        }
        /// <summary>
        /// 处理Ajax URL中传来的数据
        /// </summary>
        /// <param name="data"></param>
        protected override void InitAjaxProcess(Dictionary<string, object> data)
        {
            // The clicked tree node value becomes the argument the base card uses when it
            // initialises.
            if (data.ContainsKey("NodeValue"))
                InitArgument = data["NodeValue"];
            if (data.ContainsKey("dto"))
            {
                SearchInfoAA dto = data["dto"] as SearchInfoAA;
                // Only for a new head record, every row in both child collections gets status New
                // and an id generated here, replacing the status and id the row arrived with.
                if (dto.Status == DTOStatus.New)
                {
                  foreach(SearchItemCtrlInfoAA aa in dto.SearchItemCtrlInfoAAs)
                  {
                      aa.Status = DTOStatus.New;
                      // `GetNewGuid` is asked for one id and its first element is used.
                      aa.ID = GetNewGuid(1)[0];
                  }
                 foreach(SearchItemAA aa in dto.SearchItemAAs)
                  {
                      aa.Status = DTOStatus.New;
                      aa.ID = GetNewGuid(1)[0];
                  }   
                }
            }
            // The base call comes after the row reset, so base processing sees the rows already
            // marked New with their new ids.
            base.InitAjaxProcess(data);
            
        }
       /// <summary>
        /// 新建时也生成
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public override SearchInfoAA GetInstance(object args)
        {
            // Passes the argument straight to the service and returns its instance unchanged.
            SearchInfoAA dto = CurrentService.GetInstance(args);
            return dto;
        }
        /// <summary>
        /// 将状态保存到卡片上去
        /// </summary>
        protected override void SaveStateToView()
        {
            base.SaveStateToView();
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
            // The option value is cast to bool, so it must come back as a boolean. Both the option
            // and TFlag equal to 1 are required before the voucher is locked.
            if ((bool)accountOptionService.GetAccValue(typeof(bool), "AllowCustomerDevelop") && GetDTO().TFlag == 1)//并且为实施基线
            {
                VoucherInfo.SetFieldValue("ReadOnly", true);
            }
        }
    }
}
