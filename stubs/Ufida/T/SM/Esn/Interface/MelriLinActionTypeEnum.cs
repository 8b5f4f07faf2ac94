// Stand-in for the platform's kind of call made from the enterprise social network (Ufida.T.SM.Esn.Interface.MelriLinActionTypeEnum).
namespace Ufida.T.SM.Esn.Interface
{
    public enum MelriLinActionTypeEnum
    {
        None,
        List,
        Report,
        // 001's names of the same calls
        NoCall = None,
        GoPTNew = List,
        GoPTView = Report
    }
}
