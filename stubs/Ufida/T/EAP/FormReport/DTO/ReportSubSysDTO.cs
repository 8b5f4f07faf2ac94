// Stand-in for the form-report subsystem enum (Ufida.T.EAP.FormReport.DTO.ReportSubSysDTO): the subsystem a report, template or formula belongs to.
namespace Ufida.T.EAP.FormReport.DTO
{
    public enum ReportSubSysDTO
    {
        SYSTEM = 0,
        QT = 1,
        ZQT = 2,
        U = 3,
        Voucher = 4,
        U9 = 5
    }
}
