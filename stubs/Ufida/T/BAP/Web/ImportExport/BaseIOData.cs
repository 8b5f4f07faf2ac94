// Stand-in for the platform's import/export controller base (Ufida.T.BAP.Web.ImportExport.BaseIOData).
using System.Collections;
using Ufida.T.EAP.Domains;

namespace Ufida.T.BAP.Web.ImportExport
{
    public abstract class BaseIOData
    {
        public abstract IList ConcreteExportData(string voucherName, string condition);

        public abstract void ConcreteImportData(string voucherName, DTO dto);

        /// <summary>Imports each DTO through ConcreteImportData: counts those that went in, keeps the message of each that failed.</summary>
        public virtual Ufida.T.EAP.DTS.DTO.OperateLogs ImportData(string voucherName, IList dtos)
        {
            var logs = new Ufida.T.EAP.DTS.DTO.OperateLogs();
            foreach (DTO dto in dtos)
            {
                try
                {
                    ConcreteImportData(voucherName, dto);
                    logs.SuccessCount++;
                }
                catch (System.Exception ex)
                {
                    logs.Errors.Add(ex.Message);
                }
            }
            return logs;
        }
    }
}
