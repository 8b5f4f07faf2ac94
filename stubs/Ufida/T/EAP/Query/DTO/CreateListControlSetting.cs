// Stand-in for the platform's list control settings (Ufida.T.EAP.Query.DTO.CreateListControlSetting); the parts only import it under another name.
namespace Ufida.T.EAP.Query.DTO
{
    public class CreateListControlSetting
    {
    }
}
