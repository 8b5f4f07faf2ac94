/*
 * Contract for BusOperationMainDTO that inherits IEntityService, IPrintCount and
 * IEntityFindService for that type. It adds a Copy driven by a ParamContext, creation of a list
 * from a DTOObjDTO and an untyped export list.
 */
namespace Ufida.T.IDE.Interface
{
    using Ufida.T.BAP.Base;
    using Ufida.T.EAP.Data;
    using Ufida.T.EAP.MetaInfo;
    using Ufida.T.EAP.Statistics;
    using System.Collections;
    using System.Collections.Generic;

    public interface IBusOperationMainService : IEntityService<BusOperationMainDTO>, IPrintCount<BusOperationMainDTO>, IEntityFindService<BusOperationMainDTO>
    {
        bool Copy(ParamContext pc);
        List<BusOperationMainDTO> CreateByDtoInfo(DTOObjDTO dtoInfo);
        IList FindExportList();
    }
}
