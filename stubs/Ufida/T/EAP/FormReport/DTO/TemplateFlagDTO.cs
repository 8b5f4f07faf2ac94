// Stand-in for the form-report enum Ufida.T.EAP.FormReport.DTO.TemplateFlagDTO (the members the parts name).
namespace Ufida.T.EAP.FormReport.DTO
{
    public enum TemplateFlagDTO
    {
        Custom,
        System
    }
}
