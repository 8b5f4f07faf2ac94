// Stand-in for the platform's message-center service: the messages are the rows of the table eap_messagebox.
using System;
using Ufida.T.EAP.Dal;

namespace Ufida.T.EAP.MessageCenter.Interface
{
    public class MessageCenterService : IMessageCenterService
    {
        public static bool HostStarted { get; private set; }

        /// <summary>Starts the message host: here, checks that the message table can be read.</summary>
        public void HostInit()
        {
            DBSessionFactory.getDBSession().findValue("select count(*) from eap_messagebox");
            HostStarted = true;
        }

        /// <summary>The number of messages matching the caller's filter (given SQL, run as written).</summary>
        public int GetMessageCount(string whereString)
        {
            return DBSessionFactory.getDBSession().getCount("EAP_MessageBox", whereString);
        }
    }
}
