// The platform namespaces that the portal page imports without using a type from them: declared here so the imports resolve.
namespace Ufida.T.LANVAVIA.DynamicUpdate { }
namespace Ufida.T.Plugin { }
namespace Ufida.T.Security.Principal.Interface { }
namespace Ufida.T.Security.Principal.Service { }
namespace Ufida.T.Security.Core { }
namespace Ufida.T.UAP.SM { }
namespace Ufida.T.BAP.Base.Entity { }
namespace Ufida.T.SM.Login.Interface.Data { }
namespace Ufida.T.BAP.Share { }
