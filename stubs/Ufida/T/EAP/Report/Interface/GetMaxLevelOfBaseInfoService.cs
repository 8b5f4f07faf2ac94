// Stand-in implementation of the platform's archive-tree service (IGetMaxLevelOfBaseInfo): an archive is a tree (a level archive)
// when its entity (eap_dto) has a relation to itself (eap_dtorelation), as the parent of a tree node points at its own entity.
using Ufida.T.EAP.Dal;

namespace Ufida.T.EAP.Report.Interface
{
    public class GetMaxLevelOfBaseInfoService : IGetMaxLevelOfBaseInfo
    {
        /// <summary>Whether the entity of that name is a tree.</summary>
        public bool IsLevelBaseInfo(string dtoName)
        {
            return GetTableNameByFieldName(dtoName) != null;
        }

        /// <summary>The table of the tree entity the field names (the entity of that name, or of that name with "DTO"); null when the
        /// field names no tree.</summary>
        public string GetTableNameByFieldName(string fieldName)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("name", fieldName ?? string.Empty);
            return session.findValue("select d.tablename from eap_dto d where (lower(d.name) = lower(@name) or lower(d.name) = lower(@name) || 'dto')"
                + " and exists (select 1 from eap_dtorelation r where r.idfromdto = d.id and r.idtodto = d.id)") as string;
        }
    }
}
