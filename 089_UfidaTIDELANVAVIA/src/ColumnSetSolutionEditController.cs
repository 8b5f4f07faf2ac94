/*
 * Card controller for column-set solutions. InitAjaxProcess picks the init argument from the
 * request. GetInstance treats that argument as a DTO-object id and prefills the new solution's
 * DtoName from it. InitVoucher fixes the grid layout, and SetVoucherState applies the same
 * read-only rule as BusOperationEditController. GetDTOPropertyById lets the client look up a DTO
 * property.
 */
using System.Collections.Generic;
using Ufida.T.BAP.Web.BaseInfo.Card;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.BAP.Web.Base;
using Ufida.T.EAP.DTO.Voucher;
using System.Web.UI.WebControls;
using ModelNavigaFramewk;
using Ufida.T.EAP.DTO.Interface;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.BAP.Web.Manager;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.VCache;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.EAP.Data;
using Newtonsoft.Json.Linq;
using Ufida.T.EAP.Schema;
using Ufida.T.EAP.Domains;
using Microsoft.Practices.EnterpriseLibrary.Data;
using AjaxPro;
using Ufida.T.Performance;
using Ufida.T.EAP.LANVAVIA.Menu.XmlHandler;




namespace Ufida.T.IDE.LANVAVIA
{
    /// <summary>
    /// 列集方案(引用，带入项，取数条件)定义操作编辑页
    /// </summary>
    [ClientObject("Ufida.T.IDE.Client.ColumnSetSolutionEdit")]
    public class ColumnSetSolutionEditController : BaseInfoCardController<IColumnSetSolutionService, ColumnSetSolutionDTO>
    {
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            this.AddJsFile(this.ControllerConfigFolder + "../Js/ColumnSetSolutionEdit.js");
        }

        protected override void InitAjaxProcess(Dictionary<string, object> data)
        {
            if (data.ContainsKey("NodeValue")) this.InitArgument = data["NodeValue"];
            // When both keys are present, isDTO overrides NodeValue because it is assigned second.
            if (data.ContainsKey("isDTO")) this.InitArgument = data["isDTO"];
            base.InitAjaxProcess(data);
        }
        public override ColumnSetSolutionDTO GetInstance(object args)
        {
            var dto = this.CurrentService.GetInstance(args);
            if (args != null && args.ToString() != "root")
            {
                // Any exception from the lookup or the assignments is caught and ignored, so the
                // DTO built by the service is still returned.
                try
                {
                    var service = (Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IDTOObjService))) as IDTOObjService;
                    DTOObjDTO temp = service.FindById(args.ToString());
                    dto.DtoName = temp.Name;                   
                    // Title and Name are cleared so the user fills them in for the new solution.
                    dto.Title = "";
                    dto.Name = "";


                }
                catch
                {

                }

            }
            return dto;
        }


        protected override void SaveStateToView()
        {
            base.SaveStateToView();
        }

        protected override void SetToolbarState()
        {
        }

        protected override void SetVoucherControlState()
        {
        }

        protected override void SetVoucherState()
        {
            IAccountOptionService accOptionService = (Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IAccountOptionService))) as IAccountOptionService;
            if (accOptionService.GetAccValue<bool>("AllowCustomerDevelop") == true && this.GetDTO().TFlag == (int)TFlag.Default)
            {
                VoucherInfo.SetFieldValue("ReadOnly", true);//切换账套客户化修改的数据不允许编辑
            }

        }

        protected override void RegisterClientEvent()
        {
            base.RegisterClientEvent();
            this.VoucherInfo.OnRefChanged = "OnRefChangedHandler"; // VTBiz 引用方式进行单据的设计，对指定表体字段绑定OnRefChanged 事件
            VoucherInfo.SetFieldValue(BusinessConst.ONBODYREFCHANGED, BusinessConst.ONBODYREFCHANGEDHANDLER); // VTBiz 引用方式进行单据的设计，对指定表头字段进行OnRefChange绑定

        }

        protected override void InitVoucher()
        {
            base.InitVoucher();
            // Table 0 gets 4 empty rows and a fixed 300 height. The footer is hidden below.
            VoucherInfo.Tables[0].SetFieldValue(BusinessConst.EMPTY_ROW_COUNT, 4);
            VoucherInfo.Tables[0].SetFieldValue(BusinessConst.TABLE_FIXED_HEIGHT, "300");

            VoucherInfo.ShowFoot = false;
            VoucherInfo.Tables[0].SetFieldValue(BusinessConst.TABLE_CARD_FIXED_HEIGHT, "true");//加卡片样式模式
        }

        /// <summary>
        /// 通过id获取DTO属性
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod]
        public DTOPropertyDTO GetDTOPropertyById(string id)
        {
            var service = (Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IDTOPropertyService))) as IDTOPropertyService;
            // Returns whatever the property service finds for the id.
            DTOPropertyDTO dto = service.FindById(id);

            return dto;
        }


    }
}
