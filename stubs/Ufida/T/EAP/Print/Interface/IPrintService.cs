// Stand-in for the print module's template service (Ufida.T.EAP.Print.Interface.IPrintService).
using System.Collections.Generic;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Print.DTO;

namespace Ufida.T.EAP.Print.Interface
{
    public interface IPrintService
    {
        /// <summary>The template directories (columns id, name, title), all or the voucher's.</summary>
        UFTable GetDirs();
        UFTable GetDirs(string voucherName);
        /// <summary>The templates of the directory (voucher name) shown for choosing.</summary>
        IList<PrintTemplateDTO> GetSelectTemplateList(string voucherName);
        /// <summary>Makes the template its voucher's one default.</summary>
        void SetDefaultTemplateChangeSys(string templateId);
        void SetDefaultTemplate(string templateId);
        void DeleteTemplate(string templateId, string voucherName);
        bool HasTheTemplateByTitle(string voucherName, string title);
        void UpdateTemplateTitle(string templateId, string title);
        string GetMenuCodeByVoucherName(string voucherName);
        string GetModuleNameByVoucherName(string voucherName);
        string GetVoucherNameByTemplateID(string templateId);
        PrintTemplateDTO GetPrintTemplateInfoByID(string templateId);
        PrintTemplateDTO GetTemplateByID(string templateId);
        /// <summary>The id of the voucher's template of that title (null when none); the third argument names the detail it prints.</summary>
        string GetTemplateIdByName(string voucherName, string title, string detailName);
        /// <summary>The voucher's directory with its templates.</summary>
        PrintDirDTO GetTemplatesByName(string voucherName);
        /// <summary>The voucher's default template, null when it has none.</summary>
        PrintTemplateDTO GetDefaultTemplateByName(string voucherName);
        /// <summary>Drops the field from, or keeps it in, the directory's fields a template must show.</summary>
        void DeleteDesignField(string voucherName, string fieldName);
        void UpdateDesignField(string voucherName, string fieldName, bool mustShow);
        IList<PrintDesignFieldDTO> GetPrintOtherVouchers(string voucherName);
    }
}
