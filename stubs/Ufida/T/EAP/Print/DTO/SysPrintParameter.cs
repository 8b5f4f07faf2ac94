// Stand-in for the print module's system print parameter (Ufida.T.EAP.Print.DTO.SysPrintParameter): a value every template can print
// (maker, print date, page, ...).
namespace Ufida.T.EAP.Print.DTO
{
    public class SysPrintParameter
    {
        public string Name { get; set; }
        public string Title { get; set; }
    }
}
