// Stand-in for the site's App_GlobalResources (GetGlobalResourceObject / GetLocalResourceObject): a resource of a class is the row of eap_resource (module = class, key); null when there is none.
using System.Globalization;
using System.Resources;
using System.Web.Compilation;

namespace Resources
{
    public class GlobalResourceProviderFactory : ResourceProviderFactory
    {
        public override IResourceProvider CreateGlobalResourceProvider(string classKey)
        {
            return new TableResourceProvider(classKey);
        }

        public override IResourceProvider CreateLocalResourceProvider(string virtualPath)
        {
            return new TableResourceProvider(System.IO.Path.GetFileName(virtualPath));
        }

        private class TableResourceProvider : IResourceProvider
        {
            private readonly string module;

            public TableResourceProvider(string module)
            {
                // Mono names a global resource class by its generated type, "Resources." + class
                this.module = module != null && module.StartsWith("Resources.") ? module.Substring("Resources.".Length) : module;
            }

            public object GetObject(string resourceKey, CultureInfo culture)
            {
                return ResourceHelper.GetResourceValue(module, resourceKey);
            }

            public IResourceReader ResourceReader
            {
                get { return null; }
            }
        }
    }
}
