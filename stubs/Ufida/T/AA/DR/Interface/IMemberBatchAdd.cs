// Stand-in for the platform's batch member creation service (Ufida.T.AA.DR.Interface.IMemberBatchAdd).
using Ufida.T.AA.DR.DTO;
using Ufida.T.BAP.Base;

namespace Ufida.T.AA.DR.Interface
{
    public interface IMemberBatchAdd : IEntityService<MemberBatchAddDTO>, IEntityFindService<MemberBatchAddDTO>
    {
        string GetMemberCode(string[] codingPrefixions);
    }
}
