/*
 * Checks report solutions for a duplicate Name before creating them.
 * Utility.ProcessCustomerDevelopFlag is applied to the DTO in Create and also after each base
 * create, update and delete hook.
 */
using System;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.BAP.BusinessApplication.BizAccOption;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Report.DTO;

namespace Ufida.T.IDE.BE
{
    public class ReportSolutionBE : BusinessEntityTemplate<Ufida.T.EAP.Report.DTO.ReportSolution>
    {
        /// <summary>
        /// A duplicate Name throws a plain Exception, which the PlatformException catch does not
        /// intercept. A PlatformException with code DTOManage1003 becomes BusinessException AA0351.
        /// The flag is applied to dto before base.Create receives it.
        /// </summary>
        public override Ufida.T.EAP.Report.DTO.ReportSolution Create(Ufida.T.EAP.Report.DTO.ReportSolution dto)
        {
            OqlCommand cm = new OqlCommand();
            cm.OPathStr = "Name";

            try
            {
                if (new NewDTOPersister().CheckUnqueForCreate(dto, cm)) throw new Exception("报表名称已存在，请重新输入!");
            }
            catch (PlatformException e)
            {
                if (e.ErrorCode == "DTOManage1003") throw new BusinessException("AA0351");
            }
            Utility.ProcessCustomerDevelopFlag(dto);
            
            return  base.Create(dto);
            
        }


        protected override void OnCreating()
        {
            base.OnCreating();
            Utility.ProcessCustomerDevelopFlag(this.DTO);
        }

        protected override void OnUpdating()
        {
            base.OnUpdating();
            Utility.ProcessCustomerDevelopFlag(this.DTO);
        }
        protected override void OnDeleting()
        {
            base.OnDeleting();
            Utility.ProcessCustomerDevelopFlag(this.DTO);
        }

    }
}
