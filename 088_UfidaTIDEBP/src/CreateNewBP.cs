/*
 * Exposes the create-new entity through the shared entity business base and ICreateNewService.
 */
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.IDE.BE;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.MetaInfo;

namespace Ufida.T.IDE.BP
{
    public class CreateNewBP : BusinessEntityBpBase<CreateNewBE, CreateNewDTO>, ICreateNewService{
    }
}
