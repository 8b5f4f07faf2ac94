// Stand-in for the form-report enum Ufida.T.EAP.FormReport.DTO.TemplateChangeFlagDTO (the members the parts name).
namespace Ufida.T.EAP.FormReport.DTO
{
    public enum TemplateChangeFlagDTO
    {
        Unchanged,
        Equal,
        ReportContentChanged
    }
}
