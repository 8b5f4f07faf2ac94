// Stand-in for the print module's kind of a printed voucher (Ufida.T.EAP.Print.Controller.PrintType).
namespace Ufida.T.EAP.Print.Controller
{
    public enum PrintType
    {
        Routing,
        Report
    }
}
