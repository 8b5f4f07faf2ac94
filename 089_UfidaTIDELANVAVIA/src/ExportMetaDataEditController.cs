/*
 * Drives a modal card page where a user picks which metadata categories to export for one menu,
 * and then receives a zip of SQL scripts. GetInstance checks all nine category flags when the page
 * loads. ExecuteAjaxAction calls ExportSql before the base handling, so for the ExportMD and
 * ExportDiffMD actions the zip is built and a client script is queued before the framework
 * processes the request. ExportSql finds the menu by code and asks the export service for a
 * dictionary of table key to SQL script. It writes the zip into a per-user temp folder and passes
 * the file name to the client through $$ServerExport. The toolbar and voucher state hooks are
 * overridden with empty bodies.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Query.DTO;
using Ufida.T.EAP.Query.Interface;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.BAP.Web.BaseInfo.Card;
using Ufida.T.EAP.SystemObject;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.BAP.Web.Util;
using Ufida.T.BAP.Web.View.ExtJs;
using Ufida.T.IDE.Interface;
using Ufida.T.BAP.Web.View;
namespace Ufida.T.IDE.LANVAVIA
{
    /// <summary>
    /// 导出元数据编辑页面
    /// </summary>
    [ClientObject("Ufida.T.IDE.Client.ExportMetaDataEdit")]
    public class ExportMetaDataEditController : BaseInfoCardController<ICreateNewService, CreateNewDTO>
    {
        /// <summary>
        /// 客户端所需的JS文件
        /// </summary>
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            // The path goes up one level from the controller config folder into the Js folder;
            // this file is added after the base files are imported, so it loads after them.
            AddJsFile(ControllerConfigFolder + "../Js/ExportMetaDataEdit.js");
        }
        /// <summary>
        /// 预览SQL脚本导出压缩包
        /// </summary>
        protected override void ExecuteAjaxAction(AjaxActionContext ctx)
        {
            // ExportSql acts only for the two export actions; any other action falls straight
            // through to the base handling. The script it adds and the ViewDto it sets are already
            // in place when base.ExecuteAjaxAction runs.
            ExportSql(ctx);
            base.ExecuteAjaxAction(ctx);
        }

        /// <summary>
        /// The DTO posted by the client under "dto" wins; the as cast yields null if that entry has
        /// another type. A fresh DTO with a new Guid is built and set as ViewDto only when no such
        /// key exists, so the posted-DTO path leaves ViewDto alone.
        /// </summary>
        public override CreateNewDTO GetDTO()
        {
            //获取客户端传回来的DTO
            if (AjaxActionContext.RequestData.ContainsKey("dto"))
            {
                return AjaxActionContext.RequestData["dto"] as CreateNewDTO;
            }
            // 实例化DTO
            CreateNewDTO dto = new CreateNewDTO();
            dto.ID = Guid.NewGuid();
            // 设置界面显示用的实体类型为界面入口类型
            ViewDto = dto;
            return dto;
        }
        /// <summary>
        /// 初始化模板信息
        /// </summary>
        protected override void InitTemplateInfo()
        {
            base.InitTemplateInfo();
            IsModalDialog = true; //以模态窗口打开
            HasHelpLink = false;//隐藏帮助
        }
        /// <summary>
        /// 注册客户端事件，该方法在InitVoucher()方法调用完后调用.
        /// </summary>
        protected override void RegisterClientEvent()
        {
            base.RegisterClientEvent();
            // Each of the four reference labels is wired to the same client handler, linkClick,
            // but only when the control exists in the template and is visible; a missing or hidden
            // label is skipped without error.
            LabelControlInfo refPop = VoucherInfo.FindLabelControl("ReferPop");
            if (refPop != null)
            {
                if (refPop.Visible)
                {
                    refPop.SetFieldValue("OnLabelClick", "linkClick");
                }
            }
            LabelControlInfo refDrop = VoucherInfo.FindLabelControl("ReferDrop");
            if (refDrop != null)
            {
                if (refDrop.Visible)
                {
                    refDrop.SetFieldValue("OnLabelClick", "linkClick");
                }
            }
            LabelControlInfo refEntity = VoucherInfo.FindLabelControl("ReferEntity");
            if (refEntity != null)
            {
                if (refEntity.Visible)
                {
                    refEntity.SetFieldValue("OnLabelClick", "linkClick");
                }
            }
            LabelControlInfo refEnum = VoucherInfo.FindLabelControl("ReferEnum");
            if (refEnum != null)
            {
                if (refEnum.Visible)
                {
                    refEnum.SetFieldValue("OnLabelClick", "linkClick");
                }
            }
        }
        public override CreateNewDTO GetInstance(object args)
        {
            // The base builds the instance; only the Load action changes it afterwards, so later
            // actions keep whatever flags the user set.
            CreateNewDTO dto = base.GetInstance(args);
            //加载时设置默认导出所有的元数据项
            if (Action == "Load")
            {
                dto.SetDynamicFieldValue("MenuMD", true);
                dto.SetDynamicFieldValue("ToolBarMD", true);
                dto.SetDynamicFieldValue("EntityMD", true);
                dto.SetDynamicFieldValue("VoucherMD", true);
                dto.SetDynamicFieldValue("ViewSetMD", true);
                dto.SetDynamicFieldValue("SearchMD", true);
                dto.SetDynamicFieldValue("ColumnSetMD", true);
                dto.SetDynamicFieldValue("RefSetMD", true);
                dto.SetDynamicFieldValue("AuthMD", true);
            }
            return dto;
        }
        /// <summary>
        /// 工具栏状态不做处理
        /// </summary>
        protected override void SetToolbarState()
        {
        }
        /// <summary>
        /// 表体状态不做处理
        /// </summary>
        protected override void SetVoucherControlState()
        {
        }
        /// <summary>
        /// 表头状态不做处理
        /// </summary>
        protected override void SetVoucherState()
        {
        }
        /// <summary>
        /// Expects RequestData to hold both "dto" and "menuCode" whenever the action is one of the
        /// two export actions.
        /// </summary>
        private void ExportSql(AjaxActionContext ctx)
        {
            if (Action == "ExportMD" || Action == "ExportDiffMD")
            {
                CreateNewDTO dto = ctx.RequestData["dto"] as CreateNewDTO;
                string menucode = ctx.RequestData["menuCode"].ToString();
                IIDEMenuService menuService=ServiceFactory.getService(typeof(IIDEMenuService)) as IIDEMenuService;
                int count = 0;
                // Single quotes in the menu code are doubled before it goes into the filter, e.g.
                // ab'c becomes code='ab''c'; the menu's Code, not the raw request value, is what
                // the export service receives.
                MenuInfoDTO menuDto = menuService.FindFirst(ref count,new MenuInfoDTO(),string.Format("code='{0}'",menucode.Replace("'", "''")), 0);
                //获取元数据导出的服务
                IExportMetaDataService exportService=ServiceFactory.getService(typeof(IExportMetaDataService)) as IExportMetaDataService;
                //Key:元数据Key(数据库表名称)，Value:SQL脚本
                Dictionary<string, string> dicSql=null;
                // The outer if admits only these two actions, so exactly one branch runs and
                // dicSql is assigned before its Count is read.
                if (Action == "ExportMD")
                {
                    //生成完全脚本(不连接数据库)
                    dicSql = exportService.ExportFullSql(menuDto.Code,dto);
                }
                else if (Action == "ExportDiffMD")
                {
                    //连接数据库的验证工作
                    IStdDbService dbService=ServiceFactory.getService(typeof(IStdDbService)) as IStdDbService;
                    // Only the diff export checks the connection, because it compares against the
                    // database; the full export builds scripts without one.
                    if (!dbService.IsConnSuccess())//如果失败那么直接抛出异常告诉连接失败
                        throw new Exception("连接数据库失败，请重新设置数据库连接");
                    //生成区别SQL脚本                    
                    dicSql = exportService.ExportDiffSql(menuDto.Code,dto);
                }

                // An empty dictionary means no selected category produced SQL, so the request
                // stops with a message asking the user to select items and no zip is written.
                if (dicSql.Count == 0)
                    throw new Exception("请选择要导出元数据项！");
                
                //压缩文件(到临时文件夹里)
                string userid = BusinessContext.Current.UserInfo.UserID; 
                // Each user gets a separate folder under ~/ListExportTemp, mapped to a physical
                // path; e.g. user id 5 maps to the ListExportTemp\5 folder under the application
                // root.
                string path = System.Web.HttpContext.Current.Server.MapPath("~/ListExportTemp/" + userid);
                //输出压缩包
                string fileName = exportService.OutputMetaDataZip(path, menuDto, dicSql);
                //最终的压缩包内容输出        
                string script = "$$ServerExport('" + fileName + "');";
                // The zip's file name is embedded in a call to the client function $$ServerExport
                // and queued in the response's script list.
                ctx.ResponseData.Script.Add(script);
                // The posted DTO becomes the view DTO, so the base handling that follows works
                // from the user's current choices.
                this.ViewDto = dto; 
            }
        }

    }
}
