/*
 * Exposes two AjaxPro methods under the client namespace MemberChangePwd; each resolves an IMember
 * service on every call and passes the member DTO straight to CheckPwd or ChangePwd.
 */
using Ufida.T.EAP.Aop;
using Ufida.T.AA.DR.Interface;
using Ufida.T.AA.DR.DTO;
using AjaxPro;

namespace Ufida.T.CodeBehind.BaseInfo.DR.Member
{
    [AjaxNamespace("MemberChangePwd")]
    public class ChangePassword
    {
        [AjaxMethod]
        public bool CheckPwd(MemberDTO memberDTO)
        {
            IMember iMember = ServiceFactory.getService(typeof(IMember)) as IMember;
            return iMember.CheckPwd(memberDTO);
        }
        [AjaxMethod]
        public MemberDTO ChangePwd(MemberDTO memberDTO)
        {

            IMember iMember = ServiceFactory.getService(typeof(IMember)) as IMember;
            return iMember.ChangePwd(memberDTO);
        }
    }
}
