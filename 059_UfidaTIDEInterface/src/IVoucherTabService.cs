/*
 * Combines the entity, print-count and find contracts for TabInfo, adding nothing.
 */
namespace Ufida.T.IDE.Interface
{
    using Ufida.T.BAP.Base;
    using Ufida.T.EAP.SystemObject;

    public interface IVoucherTabService : IEntityService<TabInfo>, IPrintCount<TabInfo>, IEntityFindService<TabInfo>
    {
    }
}
