// Stand-in for the platform's member type (level) service (Ufida.T.AA.DR.Interface.IMemberType).
using Ufida.T.AA.DR.DTO;
using Ufida.T.BAP.Base;

namespace Ufida.T.AA.DR.Interface
{
    public interface IMemberType : IEntityService<MemberTypeDTO>, IEntityFindService<MemberTypeDTO>
    {
        /// <summary>The first value the SQL selects.</summary>
        object FindValue(string sql);
        bool CheckMemberTypeHasMember(string code);
    }
}
