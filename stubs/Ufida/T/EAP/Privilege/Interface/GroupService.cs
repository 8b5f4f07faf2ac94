// Stand-in implementation of the role service: roles are rows of eap_group, memberships rows of eap_usergroup.
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;

namespace Ufida.T.EAP.Privilege.Interface
{
    public class GroupService : IGroupService
    {
        public UFTable FindUser(string groupId)
        {
            return new UFTable(Session(groupId).findDataTable("select userid as \"UserID\" from eap_usergroup where lower(groupid) = lower(@id)"));
        }

        /// <summary>Deletes the role and its memberships; false when there was no such role.</summary>
        public bool Delete(Ufida.T.EAP.Privilege.GroupDTO group)
        {
            return Session(System.Convert.ToString(group.ID)).executeNonQuery("delete from eap_usergroup where lower(groupid) = lower(@id); delete from eap_group where lower(id) = lower(@id)") > 0;
        }

        public bool CheckUser(string groupId)
        {
            return Session(groupId).getCount("eap_usergroup", "lower(groupid) = lower(@id)") > 0;
        }

        public Ufida.T.EAP.Privilege.GroupDTO FindById(System.Guid id)
        {
            System.Data.DataTable rows = Session(id.ToString()).findDataTable("select id, name, isheadquarters from eap_group where lower(id) = lower(@id)");
            return rows.Rows.Count == 0 ? null : new Ufida.T.EAP.Privilege.GroupDTO { ID = rows.Rows[0]["id"], Name = rows.Rows[0]["name"] as string,
                IsHeadQuarters = System.Convert.ToInt32(rows.Rows[0]["isheadquarters"]) == 1 };
        }

        public UFTable FindAll()
        {
            return new UFTable(DBSessionFactory.getDBSession().findDataTable("select id, name from eap_group order by name"));
        }

        private static DBSession Session(string id)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@id", id ?? "");
            return session;
        }
    }
}
