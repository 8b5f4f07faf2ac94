// Stand-in for the platform's grid of a message rule's other receivers (the grid helper of Ufida.T.SM.LANVAVIA
// .VoucherManualSendController): its rows are the receivers posted in the form field "OtherReceivers", one a line, "e-mail;phone;user"
// (the user by account name, eap_user).
using System;
using System.Collections.Generic;
using System.Web;
using Ufida.T.EAP.Data;
using Ufida.T.SM.MessageCenter.DTO;

namespace Ufida.T.SM.LANVAVIA
{
    public class ReceiverGrid
    {
        private readonly List<MessageReceiversDTO> rows = new List<MessageReceiversDTO>();

        public ReceiverGrid(HttpRequest request)
        {
            string posted = request == null ? null : request.Form["OtherReceivers"];
            foreach (string line in (posted ?? "").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = line.Trim().Split(';');
                rows.Add(new MessageReceiversDTO { Email = parts[0], Phone = parts.Length > 1 ? parts[1] : null, UserDTO = parts.Length > 2 ? User(parts[2].Trim()) : null });
            }
        }

        private static Ufida.T.EAP.Privilege.UserDTO User(string account)
        {
            Ufida.T.EAP.Dal.DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            session.addParamenter("name", account);
            System.Data.DataTable user = session.findDataTable("select id, name, personname from eap_user where name = @name");
            return user.Rows.Count == 0 ? null : new Ufida.T.EAP.Privilege.UserDTO { ID = user.Rows[0]["id"], Name = (string)user.Rows[0]["name"], PersonName = user.Rows[0]["personname"] as string };
        }

        public UFTable GetUFTable()
        {
            return new UFTable(rows);
        }

        public IList<T> GetDtoList<T>() where T : class
        {
            return rows.ConvertAll(r => r as T);
        }
    }
}
