// Stand-in for the platform's resource text helper (Ufida.T.BAP.BusinessApplication.Util.BapResourceHelper): the text of a key in a
// global resource file; the resources are not here, so the key itself is the text.
namespace Ufida.T.BAP.BusinessApplication.Util
{
    public static class BapResourceHelper
    {
        public static string GetGlobalResourceText(string classKey, string resourceKey)
        {
            object text = null;
            try
            {
                text = System.Web.HttpContext.GetGlobalResourceObject(classKey, resourceKey);
            }
            catch (System.Exception)
            {
            }
            return text as string ?? resourceKey;
        }
    }
}
