// Stand-in for the platform's member (loyalty card) service (Ufida.T.AA.DR.Interface.IMember).
using Ufida.T.AA.DR.DTO;
using Ufida.T.BAP.Base;

namespace Ufida.T.AA.DR.Interface
{
    public interface IMember : IEntityService<MemberDTO>, IEntityFindService<MemberDTO>
    {
        /// <summary>Whether the member's password is the one the DTO carries.</summary>
        bool CheckPwd(MemberDTO member);

        /// <summary>Stores the password the DTO carries as the member's; gives the member back with its new Ts.</summary>
        MemberDTO ChangePwd(MemberDTO member);

        /// <summary>The member with only the fields named.</summary>
        MemberDTO FindById(string fields, object id);
        MemberDTO Enabled(MemberDTO member);
        void Enabled(System.Collections.IList ids);
        MemberDTO RecordLoss(MemberDTO member);
        MemberDTO UnRecordLoss(MemberDTO member);
        MemberDTO Logout(MemberDTO member);
        MemberDTO LogoutBalanceStorage(MemberDTO member, string incomeItemId);
        string GetMemberCode(string memberTypeCode, string storeCode, string districtCode);
        string GetMemberTS(string id);
        bool CheckMemberCardType(string cardCode);
        void UpdateIsWritedCard(string cardCode);
        void IsMemberFromEs(string ids);
        string DecryptString(string text);
        Ufida.T.EAP.Data.UFTable FindByRelation(string sourceVoucherId, string sourceVoucherType, string fields, string whereOql, int relationPosition);
        /// <summary>The rows the SQL selects.</summary>
        Ufida.T.EAP.Data.UFDataTable search(string sql);
    }
}
