// Stand-in for the platform's define level of a DTO property (Ufida.T.EAP.Domains.DefineLevel); System (1) has no
// column. Sys is the other spelling the parts use for System.
namespace Ufida.T.EAP.Domains
{
    public enum DefineLevel
    {
        Default = Global,
        Predefine = System,
        Manual = Custom,
        Global = 0,
        System = 1,
        Custom = 2,
        Sys = System
    }
}
