// Stand-in for the platform's signed-in user context (Ufida.T.EAP.DataStruct.Context.UserInfo), kept in Session["UserInfo"] by the sign-in stand-in.
using System;

namespace Ufida.T.EAP.DataStruct.Context
{
    [Serializable]
    public class UserInfo
    {
        public string UserID { get; set; }
        public string UserName { get; set; }
        public string PersonName { get; set; }
        public bool IsAdmin { get; set; }
        public string AccountID { get; set; }
        public string Account { get; set; }
        public string DataSource { get; set; }
        public int AccountantYear { get; set; }
        public DateTime LoginDate { get; set; }
        public VersionTypeEnum VersionType { get; set; }
        /// <summary>The kind of the signed-in account set.</summary>
        public string AccountType { get; set; }
    }
}
