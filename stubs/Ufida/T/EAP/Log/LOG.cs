// Stand-in for the platform's simple log (Ufida.T.EAP.Log.LOG); the parts only import it under another name.
namespace Ufida.T.EAP.Log
{
    public static class LOG
    {
    }
}
