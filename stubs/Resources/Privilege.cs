// Stand-in for the site's global resource class of the rights pages (Resources.Privilege, from App_GlobalResources): texts from eap_resource (module Privilege).
namespace Resources
{
    public static class Privilege
    {
        public static string Error001
        {
            get { return ResourceHelper.GetResourceValue("Privilege", "Error001"); }
        }

        public static string Error004
        {
            get { return ResourceHelper.GetResourceValue("Privilege", "Error004"); }
        }

        public static string Error005
        {
            get { return ResourceHelper.GetResourceValue("Privilege", "Error005"); }
        }
    }
}
