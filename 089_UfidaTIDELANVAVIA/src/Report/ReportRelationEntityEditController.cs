/*
 * Backs the edit card for report relation entities. The base card controller does the page work,
 * and the overrides add the page script, bind the reference-field client handlers, and narrow two
 * reference lookups with SQL filter text. Creation goes through RelationEntityManage instead of
 * the base service. BeforeSave fills in the report name from the Ajax request and checks the join
 * type before saving. The persisted DTO then becomes the view DTO.
 */
using System;
using System.Linq;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.BAP.Web.BaseInfo.Card;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.DTO.Interface;
using Ufida.T.EAP.AppBase;
using Ufida.T.EAP.Metadata.Service.Interface;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Data;
using Ufida.T.Util.Log;
using Ufida.T.EAP.Interface;
using Ufida.T.BAP.Web.Base;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Report.Interface;
using AjaxPro;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.Aop;

namespace Ufida.T.IDE.LANVAVIA.Report
{
    [ClientObject("Ufida.T.IDE.Client.ReportRelationEntityEdit")]
    public class ReportRelationEntityEditController : BaseInfoCardController<IReportRelationEntityService, ReportRelationEntityDTO>
    {
        #region 虚方法
        /// <summary>
        /// The three state hooks are empty overrides, so nothing runs here in place of the base
        /// implementations.
        /// </summary>
        protected override void SetToolbarState()
        {
        }

        protected override void SetVoucherControlState()
        {
        }

        protected override void SetVoucherState()
        {
        }


        #endregion
        #region 导入className文件


        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            // The page script is added after the base scripts, and its path is resolved one folder
            // up from the controller configuration folder.
            AddJsFile(ControllerConfigFolder + "../Js/ReportRelationEntityEdit.js");
        }

        #endregion

        #region 事件
        protected override void RegisterClientEvent()
        {
            base.RegisterClientEvent();
            // These are handler names held as strings, so renaming a function in the client script
            // means changing the matching string here.
            VoucherInfo.OnRefChanged = "OnRefChangedHandler";
            VoucherInfo.OnRefClick = "OnRefClickHandler";
            VoucherInfo.OnRefClicked = "OnRefClickedHandler";
        }
        #endregion


        #region 前台界面设置
        protected override void InitControl()
        {
            base.InitControl();
            //【字段变参照】 后台设置界面 EntityType 参照
            {
                LabelControlInfo lti = VoucherInfo.FindLabelControl("EntityType");
                if (lti != null)
                {
                    // The drop-down list and the pop-up picker get the same filter, so both ways
                    // of choosing an entity type offer the same codes.
                    string where = " Code in ('MainEntity','RelationEntity')"; //是 主实体 或 关系实体
                    lti.SetFieldValue("DropDownWhere", where);//默认下拉值 
                    lti.SetFieldValue("RefWhere", where);//点击弹出窗值
                }
            }
            //【字段变参照】SelMainDto 参照
            {
                LabelControlInfo lti = VoucherInfo.FindLabelControl("SelMainDto");
                if (lti != null)
                {
                    // A missing ReportName query parameter becomes an empty string, and single
                    // quotes are doubled before it goes into the SQL literal, so O'Neil becomes
                    // O''Neil.
                    string where = "1=2 : name in (select distinct DTOName from EAP_ReportRelationEntity where ReportName='" + (Request.QueryString["ReportName"] ?? "").Replace("'", "''") + "' and entityType='1DF36DF4-5166-4DE5-AA7C-7A33C4977051')"; //是 primary主实体
                    lti.SetFieldValue("DropDownWhere", where);//默认下拉值 
                    lti.SetFieldValue("RefWhere", where);//点击弹出窗值
                }
            }


        }
        #endregion

        public override void Create(ReportRelationEntityDTO dto)
        {
            // ReportName is filled in and checked before the manager is built, so the manager
            // receives the completed DTO.
            BeforeSave(dto);
            RelationEntityManage manage = new RelationEntityManage(dto);
            manage.Save();
            //让界面Grid刷新显示
            ViewDto = manage.PersistedDTO;
        }

        //检查是否允许保存
        private void BeforeSave(ReportRelationEntityDTO dto)
        {
            // The report name comes from the Ajax request data, not from the page, and a missing
            // value throws, which stops the save.
            object objReportName = AjaxActionContext.RequestData["ReportName"];
            if (objReportName == null) throw new Exception("参数ReportName未有值");
            dto.ReportName = objReportName.ToString();
            // Main entities need no extra check, while relation entities must carry a value in the
            // dynamic field idjointype; any other code passes unchecked.
            if (dto.EntityType.Code == "MainEntity")
            { }
            else if (dto.EntityType.Code == "RelationEntity")
            {
                object oJoinType = dto.GetDynamicFieldValue("idjointype");
                if (oJoinType == null) throw new Exception("请选择 连接类型");
            }
        }



        public override ReportRelationEntityDTO GetInstance(object args)
        {
            ReportRelationEntityDTO dto = new ReportRelationEntityDTO();
            // With no args, a new DTO with a fresh ID is returned without loading anything;
            // otherwise the base loads the record.
            if (args == null)
            {
                dto.ID = ObjectID.NewObjectID();
                return dto;
            }
            return base.GetInstance(args);
        }


        [AjaxMethod]
        public DTOObjDTO GetDTOObj(string id)
        {
            // This Ajax-callable lookup resolves the service through the service factory on every
            // call and returns the DTO object with the given id.
            IDTOObjService service = ServiceFactory.getService(typeof(IDTOObjService)) as IDTOObjService;
            return service.FindById(id);
        }

    }
}
