// Stand-in implementation of the member card-change service (IMemberChangeCard) over aa_member: a change gives the member the new
// card (and code, when one is given) if the member was not changed since it was read (ts).
using System;
using System.Data;
using Ufida.T.AA.DR.DTO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.AA.DR.Interface
{
    public class MemberChangeCardService : IMemberChangeCard
    {
        public MemberChangeCardDTO GetInstance(MemberDTO member)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@id", Convert.ToString(member.ID));
            DataTable table = session.findDataTable("select id, code, name, cardcode, ts from aa_member where id = @id");
            if (table.Rows.Count == 0)
                throw new BusinessException("no member " + member.ID);
            DataRow row = table.Rows[0];
            if (!string.IsNullOrEmpty(member.Ts) && member.Ts != row["ts"] as string)
                throw new BusinessException("会员已被他人修改，请刷新后再试");
            return new MemberChangeCardDTO
            {
                Member = new MemberDTO { ID = row["id"], Code = row["code"] as string, Name = row["name"] as string, CardCode = row["cardcode"] as string, Ts = row["ts"] as string }
            };
        }

        public void Create(MemberChangeCardDTO changeCard)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@id", Convert.ToString(changeCard.Member.ID));
            session.addParamenter("@ts", changeCard.Member.Ts ?? "");
            session.addParamenter("@cardcode", changeCard.NewCardCode ?? "");
            session.addParamenter("@code", string.IsNullOrEmpty(changeCard.NewCode) ? null : changeCard.NewCode);
            session.addParamenter("@newts", DateTime.Now.Ticks.ToString());
            DataTable table = session.findDataTable("update aa_member set cardcode = @cardcode, code = coalesce(@code, code), ts = @newts where id = @id and coalesce(ts, '') = @ts returning code, ts");
            if (table.Rows.Count == 0)
                throw new BusinessException("会员已被他人修改，请刷新后再试");
            changeCard.NewCode = (string)table.Rows[0]["code"];
            changeCard.Member.Ts = (string)table.Rows[0]["ts"];
        }
    }
}
