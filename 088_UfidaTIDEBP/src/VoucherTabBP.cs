/*
 * Exposes VoucherTab entities as TabInfo through the base business-process class with no added
 * members.
 */
using Ufida.T.IDE.Interface;
using Ufida.T.IDE.BE;
using Ufida.T.EAP.SystemObject;
using Ufida.T.BAP.BusinessApplication.Entity;

namespace Ufida.T.IDE.BP
{
	public class VoucherTabBP : BusinessEntityBpBase<VoucherTab, TabInfo>, IVoucherTabService
	{		
	}
}
