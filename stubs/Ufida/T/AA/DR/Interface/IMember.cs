// Stand-in for the platform's member (loyalty card) service (Ufida.T.AA.DR.Interface.IMember).
using Ufida.T.AA.DR.DTO;

namespace Ufida.T.AA.DR.Interface
{
    public interface IMember
    {
        /// <summary>Whether the member's password is the one the DTO carries.</summary>
        bool CheckPwd(MemberDTO member);

        /// <summary>Stores the password the DTO carries as the member's; gives the member back with its new Ts.</summary>
        MemberDTO ChangePwd(MemberDTO member);

        /// <summary>The members (only the fields named) that the where clause selects.</summary>
        System.Collections.IList FindList(string fields, string where);
    }
}
