// Stand-in implementation of the batch member creation service (IMemberBatchAdd): a batch is a row of aa_dr_memberbatchadd; saving
// a new one makes its members (IMember.Create), coded by the member code rule with the level's and the store's codes as prefixes.
using Ufida.T.AA.DR.DTO;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.AA.DR.Interface
{
    public class MemberBatchAddService : BusinessEntityBpBase<BusinessEntityTemplate<MemberBatchAddDTO>, MemberBatchAddDTO>, IMemberBatchAdd
    {
        public string GetMemberCode(string[] codingPrefixions)
        {
            return MemberService.NextCode(codingPrefixions ?? new string[0]);
        }

        public override void Create(MemberBatchAddDTO batch)
        {
            if (batch.Quantity <= 0)
                throw new BusinessException("The number of members to add must be more than 0");
            var members = (IMember)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IMember));
            MemberTypeDTO level = batch.MemberType == null ? null : Ufida.T.EAP.Aop.ServiceFactory.getService<IMemberType>().FindById(batch.MemberType.ID);
            base.Create(batch);
            for (int i = 0; i < batch.Quantity; i++)
            {
                string code = GetMemberCode(new[] { level == null ? null : level.Code, batch.Store == null ? null : batch.Store.Code });
                if (code.Length == 0)
                    throw new BusinessException("Members are added in a batch only with the member code rule (voucher type AA1060)");
                members.Create(new MemberDTO
                {
                    Code = code, CardCode = code, Name = "", MemberType = level, Store = batch.Store, Password = batch.Password,
                    EffectiveDate = batch.EffectiveDate, ExpirationDate = batch.ExpirationDate
                });
            }
        }
    }
}
