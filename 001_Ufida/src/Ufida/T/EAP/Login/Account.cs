/*
 * Supplies account data for the login step. GetAccountInfo reads the account list from an XML file
 * inside the site. IsChecked reads a single setting through the AccountInfo service, which is
 * resolved once when the object is constructed.
 */
using System.Collections;
using System.Web;
using System.Xml;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.EAP.Login
{
	public class Account
	{
	    private const string ACCOUNT_PATH = "~/UFControls/Xml/Account.xml";
        private AccountInfo accountInfoService = (AccountInfo)ServiceFactory.getService(typeof(AccountInfo));

        /// <summary>
        /// Maps each child element's Name attribute to its Id attribute, sorted by name; a repeated
        /// Name makes SortedList.Add throw ArgumentException.
        /// </summary>
        public SortedList GetAccountInfo()
        {
            SortedList list = new SortedList();
            XmlDocument doc = new XmlDocument();
            doc.Load(HttpContext.Current.Server.MapPath(ACCOUNT_PATH));
            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {                
                list.Add(node.Attributes["Name"].Value, node.Attributes["Id"].Value);
            }
            return list;
        }
        /// <summary>
        /// 判断是否需要验证门户中心
        /// </summary>
        public bool IsChecked()
        {
            bool result = true;
            // Returns true only when the setting's value is exactly "1"; the cast throws
            // InvalidCastException if the service returns another DTO type.
            AccountInfoDTO dto = accountInfoService.GetAccountInfo("", "DiaplayNavagationWindow");
            if (((AccInformationDTO)dto).Value == "1")
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

	}
}
