/*
 * Connects the platform IEnumService to the import/export base class and to run-time template
 * alteration. Export and import calls are passed on with their voucher name, AlterTemplateMetaData
 * returns the service's enum metadata for a name, and AlterTemplate returns null.
 */
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Lib.Resources;
using Ufida.T.EAP.RefSet.Interface;
using Ufida.T.EAP.SystemObject;
using Ufida.T.BAP.Web.ImportExport;
using Ufida.T.EAP.SystemObject.TongGrid;
using TableInfo = Ufida.T.EAP.SystemObject.TongGrid.TableInfo;

namespace Ufida.T.EAP.LANVAVIA
{
    public class EnumController : BaseIOData, IAlterTemplateInRunTime
    {

        /// <summary>
        /// Each instance resolves the service once, when it is constructed, and keeps it for all
        /// its calls.
        /// </summary>
        private IEnumService enumService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IEnumService)) as IEnumService;
        static EnumController enumInstance = null;
        /// <summary>
        /// EnumController类的实例
        /// </summary>
        public static EnumController EnumInstance
        {
            // Created on first access and returned on every later one; the field is static, so all
            // requests share this instance.
            get
            {
                if (null == enumInstance)
                {
                    enumInstance = new EnumController();
                }
                return enumInstance;
            }
        }

        public override IList ConcreteExportData(string voucherName, string condition)
        {

            return enumService.ConcreteExportData(voucherName, condition);
        }

        public override void ConcreteImportData(string voucherName, Domains.DTO dto)
        {
            enumService.ConcreteImportData(voucherName, dto);
        }


        #region IAlterTemplateInRunTime 成员

        public VoucherInfo AlterTemplate(string voucherName)
        {
            return null;
        }

        public TableInfo AlterTemplateMetaData(string name)
        {
            return enumService.GetEnumMetaData(name);
        }

        #endregion
    }
}
