/*
 * Binds SearchPlanItemAA to BusinessEntityTemplate; its OnCreating and Create overrides only call
 * the base versions.
 */
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.Domains;
namespace Ufida.T.IDE.BE
{
    public class SearchPlanItemBE : BusinessEntityTemplate<Ufida.T.EAP.MetaInfo.SearchPlanItemAA>
    {
        protected override void OnCreating()
        {
            base.OnCreating();
            
        }

        protected override void Create()
        {
          
            base.Create();

        }
    }
}
