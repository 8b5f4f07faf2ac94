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

        /// <summary>The settings row of that kind (eap_messagesettings.kind is the type's name), null when there is none.</summary>
        private static object FindSettings(Type settingsType)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("kind", settingsType.Name);
            object serviceType = session.findValue("select servicetype from eap_messagesettings where kind = @kind");
            if (serviceType == null || serviceType == DBNull.Value)
                return null;
            object settings = Activator.CreateInstance(settingsType);
            System.Reflection.PropertyInfo property = settingsType.GetProperty("ServiceType");
            if (property != null)
                property.SetValue(settings, Convert.ToInt32(serviceType), null);
            return settings;
        }

        /// <summary>Internal messages need no setup; e-mail and SMS need their settings.</summary>
        public bool CheckSettings(Ufida.T.EAP.MessageCenter.DTO.MessageType messageType)
        {
            switch (messageType)
            {
                case Ufida.T.EAP.MessageCenter.DTO.MessageType.InnerMsg:
                    return true;
                case Ufida.T.EAP.MessageCenter.DTO.MessageType.SMS:
                    return FindSettings(typeof(Ufida.T.EAP.MessageCenter.DTO.SMSettings)) != null;
                default:
                    return FindSettings(typeof(Ufida.T.EAP.MessageCenter.DTO.EmailSettings)) != null;
            }
        }

        /// <summary>No settings are kept here: the defaults (the host is reached by this machine's own address).</summary>
        public object GetSettings(Type settingType)
        {
            if (settingType == typeof(Ufida.T.EAP.MessageCenter.DTO.HostAddressSetting))
                return new Ufida.T.EAP.MessageCenter.DTO.HostAddressSetting { IsFixIP = true };
            if (settingType == typeof(Ufida.T.EAP.MessageCenter.DTO.SMSettings) || settingType == typeof(Ufida.T.EAP.MessageCenter.DTO.EmailSettings))
                return FindSettings(settingType);
            return Activator.CreateInstance(settingType);
        }
    }
}
