// Stand-in for the platform's grid of a message rule's other receivers (the grid helper of Ufida.T.SM.LANVAVIA
// .VoucherManualSendController): its rows are the receivers posted in the form field "OtherReceivers", one a line, "e-mail;phone".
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
                rows.Add(new MessageReceiversDTO { Email = parts[0], Phone = parts.Length > 1 ? parts[1] : null });
            }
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
