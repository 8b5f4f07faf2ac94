/*
 * Returns one level of the menu tree from eap_menu, selecting rows by SupMenuID and ordering them
 * by the order column.
 */
using System;
using System.Linq;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.IDE.BE;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.BAP.Base;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.Dal;

namespace Ufida.T.IDE.BP
{
    //实体菜单转菜单BP
    public class EntityDTOBP : BusinessEntityBpBase<EntityDTOBE, EntityDTO>, IEntityDTOService
    {
        //查询目录
        public Ufida.T.EAP.Data.UFTable FindTableByParent(string selectedFields, string parentCode)
        {
            string whereString = "";
            Ufida.T.EAP.Dal.DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            // Top-level menus are those whose SupMenuID is NULL or empty; otherwise parentCode has
            // its quotes doubled and must equal SupMenuID exactly.
            if (string.IsNullOrEmpty(parentCode))
                whereString = "SupMenuID IS NULL OR SupMenuID=''";
            else
                whereString = "SupMenuID='" + parentCode.Replace("'", "''") + "'";
            return session.findTable(string.Format("select {0} from eap_menu where {1} order by [order]",
                    string.IsNullOrEmpty(selectedFields) ? "*" : selectedFields, whereString));
        }
    }
}
