// Stand-in for the platform's object-relational metadata (Ufida.T.EAP.Domains.ORM): the table of a DTO named in
// eap_dto, and the reset of the metadata cache (the column lists the persister keeps).
using Ufida.T.EAP.Dal;

namespace Ufida.T.EAP.Domains
{
    public static class ORM
    {
        public static void ResetMetaDataCache()
        {
            DTOTables.Reset();
        }

        /// <summary>The table of the DTO of that name, as eap_dto records it (null if none).</summary>
        public static string getTableName(string dtoName)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("name", dtoName);
            object value = session.findValue("select tablename from eap_dto where name=@name");
            return value == null || value == System.DBNull.Value ? null : value.ToString();
        }

        /// <summary>The table of the DTO's type: as eap_dto records it, else where the persister keeps that type.</summary>
        public static string getTableName(DTO dto)
        {
            return getTableName(dto.GetType().Name) ?? DTOTables.TableOfName(dto.GetType().Name);
        }
    }
}
