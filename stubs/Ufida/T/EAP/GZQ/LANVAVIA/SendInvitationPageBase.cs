// Stand-in for the cloud platform's page base of inviting users to the cloud work circle (Ufida.T.EAP.GZQ.LANVAVIA.SendInvitationPageBase):
// the users are the rows of eap_user; no cloud service is reachable from here, so no user is bound to a cloud account and no invitation
// goes out.
using System;
using System.Collections.Generic;
using System.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.GZQ.DTO;
using Ufida.T.EAP.Privilege.DTO;

namespace Ufida.T.EAP.GZQ.LANVAVIA
{
    public class SendInvitationPageBase : CSPPageBase
    {
        /// <summary>The users to invite (columns ID, useraccount, username, usergroup: the names of the user's groups, usermobile, userid).</summary>
        public DataTable GetDataSource()
        {
            return DBSessionFactory.getDBSession().findDataTable("select u.id as \"ID\", u.name as useraccount, u.personname as username, (select string_agg(g.name, ',' order by g.name)"
                + " from eap_usergroup ug join eap_group g on lower(g.id) = lower(ug.groupid) where lower(ug.userid) = lower(u.id)) as usergroup,"
                + " u.mobile as usermobile, u.id as userid from eap_user u order by u.name");
        }

        /// <summary>Sends the invitations; the users whose invitation failed (here every one: no cloud service answers), by id.</summary>
        public Dictionary<string, string> SendInvitation(List<UserDTO> users)
        {
            var failed = new Dictionary<string, string>();
            foreach (UserDTO user in users)
                failed[Convert.ToString(user.ID)] = "无法连接到云服务";
            return failed;
        }

        public List<string> GetUserMobiles(List<UserDTO> users)
        {
            var mobiles = new List<string>();
            foreach (UserDTO user in users)
                if (!string.IsNullOrEmpty(user.Mobile))
                    mobiles.Add(user.Mobile);
            return mobiles;
        }

        /// <summary>The cloud accounts bound to these mobile numbers: none, no user being bound to a cloud account here.</summary>
        public List<CSPUserRelationDTO> GetUserRelationDTOsByMobiles(List<string> mobiles)
        {
            return new List<CSPUserRelationDTO>();
        }

        public UserDTO GetUserDTO(string userId)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@id", userId);
            DataTable rows = session.findDataTable("select id, name, personname, mobile from eap_user where id = @id");
            if (rows.Rows.Count == 0)
                return null;
            DataRow row = rows.Rows[0];
            return new UserDTO { ID = row["id"], Code = Convert.ToString(row["name"]), Name = Convert.ToString(row["personname"]), Mobile = Convert.ToString(row["mobile"]) };
        }
    }
}
