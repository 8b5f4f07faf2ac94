using Ufida.T.IDE.Interface;
using Ufida.T.IDE.BE;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Interface;

namespace Ufida.T.IDE.BP
{
/// <summary>
/// 查询方案BP
/// </summary>
public class SearchPlanItemBP : BusinessEntityBpBase<SearchPlanItemBE, SearchPlanItemAA>, ISearchPlanItemService
		{
		}
}
