// Stand-in for the platform's user service: users are the rows of eap_user, menus the rows of eap_menu. Like the platform's services,
// an instance belongs to the caller's session: it takes the signed-in user when it is made.
using System;
using System.Data;
using System.Web;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.SM.Login.Interface;

namespace Ufida.T.EAP.Privilege.Interface
{
    public class UserService : IUserService
    {
        private readonly UserInfo user;

        public UserService()
        {
            if (HttpContext.Current != null && HttpContext.Current.Session != null)
                user = HttpContext.Current.Session["UserInfo"] as UserInfo;
        }

        /// <summary>The menu rows the user may see (columns SupMenuID, Order, IsItemGroup, EndGrade, Code, Name, RequestUrl, ShortCut):
        /// an administrator every menu; another user the menus of his function rights (eap_functionauth) and the menus above them.</summary>
        public UFTable GetUserMenu(string userId, AccountCharacterEnum accountCharacter)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@userid", userId);
            return new UFTable(session.findDataTable("with recursive allowed (code, supmenuid) as ("
                + " select m.code, m.supmenuid from eap_menu m where exists (select 1 from eap_user u where u.id = @userid and u.isadmin = 1)"
                + " or exists (select 1 from eap_functionauth a where a.userid = @userid and lower(a.menucode) = lower(m.code))"
                + " union select p.code, p.supmenuid from eap_menu p join allowed c on p.code = c.supmenuid)"
                + " select supmenuid as \"SupMenuID\", sortno as \"Order\", isitemgroup as \"IsItemGroup\", endgrade as \"EndGrade\", code as \"Code\","
                + " name as \"Name\", requesturl as \"RequestUrl\", shortcut as \"ShortCut\" from eap_menu where code in (select code from allowed)"));
        }

        public Ufida.T.EAP.Privilege.DTO.UserDTO GetCurrentUser()
        {
            if (user == null)
                throw new Ufida.T.EAP.ErrorInfo.SessionException();
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@id", user.UserID);
            DataTable rows = session.findDataTable("select id, name, shownewfuncintro, idmarketingorgan from eap_user where id = @id");
            if (rows.Rows.Count == 0)
                return null;
            var current = new Ufida.T.EAP.Privilege.DTO.UserDTO { ID = rows.Rows[0]["id"], Name = Convert.ToString(rows.Rows[0]["name"]), ShowNewFuncIntro = Convert.ToInt32(rows.Rows[0]["shownewfuncintro"]) };
            MarketingOrgan(current, rows.Rows[0]["idmarketingorgan"]);
            return current;
        }

        /// <summary>The user's marketing organisation (eap_user.idmarketingorgan), with the organisation itself (aa_marketingorgan).</summary>
        private static void MarketingOrgan(Ufida.T.EAP.Privilege.UserDTO user, object id)
        {
            if (id == DBNull.Value)
                return;
            user.IdMarketingOrgan = id;
            user.MarketingOrganDTO = (Ufida.T.AA.DTO.MarketingOrganDTO)new Ufida.T.EAP.Domains.NewDTOPersister().SearchByID(new Ufida.T.AA.DTO.MarketingOrganDTO(), id);
            if (user is Ufida.T.EAP.Privilege.DTO.UserDTO)
                ((Ufida.T.EAP.Privilege.DTO.UserDTO)user).MarketingOrganDTO = user.MarketingOrganDTO;
        }

        /// <summary>Whether the user's marketing organisation is the head office (aa_marketingorgan.isheaderquaters).</summary>
        public bool IsHeadMarketingOrgan(string userId)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@id", userId ?? "");
            return session.getCount("eap_user u join aa_marketingorgan m on m.id = u.idmarketingorgan", "lower(u.id) = lower(@id) and m.isheaderquaters = 1") > 0;
        }

        public void UpdateShowNewFuncIntro(Guid userId, int value)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@id", userId.ToString());
            session.addParamenter("@value", value);
            session.executeNonQuery("update eap_user set shownewfuncintro = @value where id = @id");
        }

        /// <summary>Changes the password of the user of that name when the old one (encrypted) matches.</summary>
        public bool ChangeSystemPassWord(string userName, string oldPassword, string newPassword)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@name", userName);
            session.addParamenter("@old", oldPassword);
            session.addParamenter("@new", newPassword);
            return session.executeNonQuery("update eap_user set password = @new where name = @name and password = @old") > 0;
        }

        /// <summary>The user of that name (columns id, name); one database holds every account's users here.</summary>
        public UFTable GetUserByName(string dsName, string userName, int flag)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@name", userName);
            return new UFTable(session.findDataTable("select id, name from eap_user where name = @name"));
        }

        public bool ChangePassWord(string dsName, string userId, string oldPassword, string newPassword)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@id", userId);
            session.addParamenter("@old", oldPassword);
            session.addParamenter("@new", newPassword);
            return session.executeNonQuery("update eap_user set password = @new where id = @id and password = @old") > 0;
        }

        /// <summary>The user of that id; for an unknown id a user with no id and no name, as its callers read it (022 CheckUserExist
        /// reads the name, 053 the id).</summary>
        public UserDTO FindById(Guid id)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@id", id.ToString());
            DataTable rows = session.findDataTable("select id, name, personname, password, isstop, idmarketingorgan, memo, esnaccount from eap_user where lower(id) = lower(@id)");
            if (rows.Rows.Count == 0)
                return new UserDTO();
            DataRow row = rows.Rows[0];
            var found = new UserDTO { ID = row["id"], Name = row["name"] as string, Code = row["personname"] as string, PersionName = row["personname"] as string,
                Password = row["password"] as string, IsStoped = Convert.ToInt32(row["isstop"]) == 1, Memo = row["memo"] as string, EsnAccount = row["esnaccount"] as string };
            MarketingOrgan(found, row["idmarketingorgan"]);
            return found;
        }

        /// <summary>Deletes the user and its role memberships; false when there was no such user.</summary>
        public bool Delete(Ufida.T.EAP.Privilege.UserDTO user)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@id", Convert.ToString(user.ID));
            return session.executeNonQuery("delete from eap_usergroup where lower(userid) = lower(@id); delete from eap_user where lower(id) = lower(@id)") > 0;
        }

        public System.Collections.Generic.List<Ufida.T.EAP.Privilege.GroupDTO> FindGroupObjects(string userId)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@id", userId ?? "");
            var groups = new System.Collections.Generic.List<Ufida.T.EAP.Privilege.GroupDTO>();
            foreach (DataRow row in session.findDataTable("select g.id, g.name from eap_group g join eap_usergroup u on lower(u.groupid) = lower(g.id) where lower(u.userid) = lower(@id) order by g.name").Rows)
                groups.Add(new Ufida.T.EAP.Privilege.GroupDTO { ID = row["id"], Name = row["name"] as string });
            return groups;
        }

        public UFTable ConstructUserMenu()
        {
            return new UFTable(DBSessionFactory.getDBSession().findDataTable(
                "select g.id as \"Id\", cast(null as varchar) as \"ParentID\", g.name as \"Name\", cast(null as varchar) as \"RealName\", cast(null as varchar) as \"MarketingName\", 'False' as \"isStop\", 'group' as \"Category\" from eap_group g"
                + " union all select u.id, ug.groupid, u.name, u.personname, null, case when u.isstop = 1 then 'True' else 'False' end, 'user' from eap_user u join eap_usergroup ug on lower(ug.userid) = lower(u.id)"));
        }

        public bool IsAccountManager(string userId)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@id", userId ?? "");
            return session.getCount("eap_usergroup", "lower(userid) = lower(@id) and lower(groupid) = 'f4cd8148-6b07-4e49-97da-bc3c97049ca2'") > 0;
        }

        public UFTable FindUserGroup(string userId)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@id", userId ?? "");
            return new UFTable(session.findDataTable("select groupid as \"GroupId\" from eap_usergroup where lower(userid) = lower(@id)"));
        }

        public UFTable GetUserByName(string userName)
        {
            return GetUserByName(null, userName, 0);
        }

        public bool CheckUserRefed(string userId, string[] errors)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@id", userId ?? "");
            return session.getCount("eap_wftask", "lower(userid) = lower(@id) and handled = 0") > 0;
        }

        public bool Create(Ufida.T.EAP.Privilege.UserDTO user)
        {
            return Save(user, "insert into eap_user (id, name, personname, password, isstop, idmarketingorgan, memo, esnaccount) values (@id, @name, @personname, @password, @isstop, @organ, @memo, @esn)");
        }

        public bool Update(Ufida.T.EAP.Privilege.UserDTO user)
        {
            return Save(user, "update eap_user set name = @name, personname = @personname, password = coalesce(@password, password), isstop = @isstop,"
                + " idmarketingorgan = coalesce(@organ, idmarketingorgan), memo = @memo, esnaccount = @esn where lower(id) = lower(@id)");
        }

        private static bool Save(Ufida.T.EAP.Privilege.UserDTO user, string sql)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@id", Convert.ToString(user.ID));
            session.addParamenter("@name", user.Name);
            session.addParamenter("@personname", user.PersonName ?? user.PersionName);
            session.addParamenter("@password", (object)user.Password ?? DBNull.Value);
            session.addParamenter("@isstop", user.IsStoped ? 1 : 0);
            session.addParamenter("@memo", (object)user.Memo ?? DBNull.Value);
            session.addParamenter("@esn", (object)user.EsnAccount ?? DBNull.Value);
            session.addParamenter("@organ", user.IdMarketingOrgan == null ? (object)DBNull.Value : user.IdMarketingOrgan.ToString());
            return session.executeNonQuery(sql) > 0;
        }

        public void AssignUserToGroup(Ufida.T.EAP.Privilege.UserDTO user, System.Collections.Generic.IList<Ufida.T.EAP.Privilege.GroupDTO> groups)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@id", Convert.ToString(user.ID));
            session.executeNonQuery("delete from eap_usergroup where lower(userid) = lower(@id)");
            foreach (Ufida.T.EAP.Privilege.GroupDTO group in groups)
            {
                DBSession insert = DBSessionFactory.getDBSession();
                insert.addParamenter("@id", Convert.ToString(user.ID));
                insert.addParamenter("@group", Convert.ToString(group.ID));
                insert.executeNonQuery("insert into eap_usergroup (userid, groupid) values (@id, @group)");
            }
        }

        public void AssignDLUserToGroup(Ufida.T.EAP.Privilege.UserDTO user, System.Collections.Generic.IList<Ufida.T.EAP.Privilege.GroupDTO> groups)
        {
            AssignUserToGroup(user, groups);
        }

        /// <summary>A user's sign-in data is read from eap_user each time: no cache to clear.</summary>
        public void ClearUserSessionCache(string userId)
        {
        }
    }
}
