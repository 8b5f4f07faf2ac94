/*
 * Applies report template rules. New templates receive a default report type, display style,
 * negative-number format, and page header, footer and page-number flags. Every create or update
 * must have a name and a title that are each unique and that differ from one another. Enum items
 * for the defaults come from an IEnumService resolved once per instance, and Validate runs before
 * the uniqueness queries, with the base hooks running only after all checks pass.
 */
using System;
using System.IO;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Dal;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.BAP.BusinessApplication.Services;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.MetaInfo.Enums;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.MetaInfo.Services;
namespace Ufida.T.IDE.BE
{
    public class ReportTemplateBE : BusinessEntityTemplate<ReportTemplate>
    {
        /// <summary>
        /// Resolved when the instance is built, and reused by OnSetDefaultValue.
        /// </summary>
        private Ufida.T.EAP.Interface.IEnumService iEnumService = ServiceFactory.getService(typeof(Ufida.T.EAP.Interface.IEnumService)) as Ufida.T.EAP.Interface.IEnumService;

        public override ReportTemplate Create(ReportTemplate dto)
        {
            Utility.ProcessCustomerDevelopFlag(dto);
            return base.Create(dto);
        }

        protected override void OnSetDefaultValue()
        {
            base.OnSetDefaultValue();
            // Report type item "1" is stored twice: as the enum item under ReportTypeNew and as
            // its code converted to a byte in ReportType.
            EnumItem item = iEnumService.getEnumValue("ReportType", "1");
            DTO.SetFieldValue("ReportTypeNew", item);//表格
            DTO.ReportType = Convert.ToByte(item.Code);
            EnumItem item1 = iEnumService.getEnumValue("DisplaysStyles", "1");
            DTO.SetFieldValue("DisplaysStyles", item1);//表格式显示
            EnumItem item2 = iEnumService.getEnumValue("NegativeFormat", "4");
            DTO.SetFieldValue("NegativeFormat", item2);//红字 -加()
            DTO.SetFieldValue("IsDisplayZero", true);//0值是否显示
            DTO.SetFieldValue("ShowPageHeaderPage", true);//首页显示页眉
            DTO.SetFieldValue("ShowPageFooterPage", true);//首页显示页脚
            DTO.SetFieldValue("IsShowFontPage", true);//首页显示页码
            DTO.SetFieldValue("IsShowOtherPage", true);//其他页显示页码
        }

        protected override void OnCreating()
        {
            //判断报表名称，报表标题，是否有重复。
            this.Validate();

            #region 报表名称唯一性验证
            OqlCommand cmd = new Ufida.T.EAP.Domains.OqlCommand();
            cmd.OPathStr = "name";
            // Name and title are checked separately, each against all templates, so a repeated
            // name is refused even when the titles differ.
            if (new NewDTOPersister().CheckUnqueForCreate(this.DTO, cmd))
            {
                // The message is put in the inner exception; the BusinessException tells it as its own.
                throw new BusinessException("", new System.Exception("报表名称不能重复！"));
            }
            #endregion

            #region 报表标题唯一性验证
            cmd.OPathStr = "title";
            if (new NewDTOPersister().CheckUnqueForCreate(this.DTO, cmd))
            {
                throw new BusinessException("", new System.Exception("报表标题不能重复！"));
            }
            #endregion

            #region 报表名称和报表标题是否相等
            // Plain string equality, so the comparison is case-sensitive and untrimmed: "Sales"
            // and "sales" pass.
            if (this.DTO.Name == this.DTO.Title)
            {
                throw new BusinessException("", new System.Exception("报表标题与名称不能相同！"));
            }
            #endregion

            base.OnCreating();
        }

        protected override void OnUpdating()
        {
            this.Validate();

            #region 报表名称唯一性验证
            OqlCommand cmd = new Ufida.T.EAP.Domains.OqlCommand();
            cmd.OPathStr = "name";
            // The update variant of the uniqueness query is used; otherwise the same three rules
            // apply as on create.
            if (new NewDTOPersister().CheckUnqueForUpdate(this.DTO, cmd))
            {
                throw new BusinessException("", new System.Exception("报表名称不能重复！"));
            }
            #endregion

            #region 报表标题唯一性验证
            cmd.OPathStr = "title";
            if (new NewDTOPersister().CheckUnqueForUpdate(this.DTO, cmd))
            {
                throw new BusinessException("", new System.Exception("报表标题不能重复！"));
            }
            #endregion

            #region 报表名称和报表标题是否相等
            if (this.DTO.Name == this.DTO.Title)
            {
                throw new BusinessException("", new System.Exception("报表标题与名称不能相同！"));
            }
            #endregion

            base.OnUpdating();
        }

        protected override void Validate()
        {
            // The customer-development flag is processed after base validation, so both the create
            // and update paths set it through Validate.
            base.Validate();
            Utility.ProcessCustomerDevelopFlag(DTO);
        }

        protected override void OnDeleting()
        {
            base.OnDeleting();
            Utility.ProcessCustomerDevelopFlag(DTO);
        }
    }
}
