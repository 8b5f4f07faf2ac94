// The platform namespaces that 082's files import without taking a type from them (declared here, not in stubs/, so that
// no other part's bare names such as Enum or Context are shadowed).
// Two stand-ins carry the name StoreDTO; the retail store of these files is the DR one (StoreImportCustomize imports only that namespace).
global using StoreDTO = Ufida.T.AA.DR.DTO.StoreDTO;
namespace Ufida.T.SM.LANVAVIA.WebComponent { internal static class NamespaceNote { } }
namespace Ufida.T.SM.LANVAVIA.Vouchers { internal static class NamespaceNote { } }
namespace Ufida.T.EAP.Util.RTTI { internal static class NamespaceNote { } }
namespace Ufida.T.EAP.Util.Context { internal static class NamespaceNote { } }
namespace Ufida.T.EAP.QueryObject { internal static class NamespaceNote { } }
namespace Ufida.T.EAP.MetaData.SqlBuilderNS { internal static class NamespaceNote { } }
namespace Ufida.T.EAP.GlobalResource.Interface { internal static class NamespaceNote { } }
namespace Ufida.T.EAP.Enum { internal static class NamespaceNote { } }
namespace Ufida.T.EAP.DataStruct.Function { internal static class NamespaceNote { } }
namespace Ufida.T.BAP.entity.DTO.Base { internal static class NamespaceNote { } }
namespace Ufida.T.BAP.Web.Voucher.VoucherCard { internal static class NamespaceNote { } }
namespace Ufida.T.BAP.Web.Msg { internal static class NamespaceNote { } }
namespace Ufida.T.BAP.Web.DataLogic.VoucherGeneral { internal static class NamespaceNote { } }
namespace Ufida.T.BAP.Web.BaseInfo.Edit { internal static class NamespaceNote { } }
namespace Ufida.T.BAP.Web.BaseInfo.Card.Attribute { internal static class NamespaceNote { } }
namespace Ufida.T.BAP.Web.BaseInfo.Archive { internal static class NamespaceNote { } }
namespace Ufida.T.BAP.Web.Base.WebPage { internal static class NamespaceNote { } }
namespace Ufida.T.BAP.Interface.CardStyle { internal static class NamespaceNote { } }
namespace Ufida.T.AA.LANVAVIA.Util { internal static class NamespaceNote { } }
namespace Ufida.T.AA.LANVAVIA.ParamQuery { internal static class NamespaceNote { } }
namespace Ufida.T.AA.LANVAVIA.Common { internal static class NamespaceNote { } }
namespace Ufida.T.AA.Baseinfo.Interface { internal static class NamespaceNote { } }
namespace Ufida.T.AA.Baseinfo.DTO { internal static class NamespaceNote { } }
