// Stand-in for the platform's member card-change service (Ufida.T.AA.DR.Interface.IMemberChangeCard).
using Ufida.T.AA.DR.DTO;

namespace Ufida.T.AA.DR.Interface
{
    public interface IMemberChangeCard
    {
        MemberChangeCardDTO GetInstance(MemberDTO member);
        void Create(MemberChangeCardDTO changeCard);
    }
}
