/*
 * Wraps the default create, update and delete steps for menu tree relation records, so that after
 * the base hook runs, each one also passes the record to Utility.ProcessCustomerDevelopFlag.
 */
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;

namespace Ufida.T.IDE.BE
{
    public class MenuTreeRelation : BusinessEntityTemplate<MenuTreeRelationDTO>
    {
        protected override void OnCreating()
        {
            base.OnCreating();
            Utility.ProcessCustomerDevelopFlag(DTO);
        }
        protected override void OnUpdating()
        {
            base.OnUpdating();
            Utility.ProcessCustomerDevelopFlag(DTO);
        }
        protected override void OnDeleting()
        {
            base.OnDeleting();
            Utility.ProcessCustomerDevelopFlag(DTO);
        }
    }
}
