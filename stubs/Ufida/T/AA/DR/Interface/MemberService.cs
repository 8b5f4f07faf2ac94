// Stand-in implementation of the member service (IMember): members are rows of aa_member.
using System;
using System.Data;
using Ufida.T.AA.DR.DTO;
using Ufida.T.EAP.Dal;

namespace Ufida.T.AA.DR.Interface
{
    public class MemberService : IMember
    {
        public bool CheckPwd(MemberDTO member)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@id", Convert.ToString(member.ID));
            object password = session.findValue("select password from aa_member where id = @id");
            return password != null && (password as string ?? "") == (member.Password ?? "");
        }

        public MemberDTO ChangePwd(MemberDTO member)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@id", Convert.ToString(member.ID));
            session.addParamenter("@password", member.Password ?? "");
            session.addParamenter("@ts", DateTime.Now.Ticks.ToString());
            DataTable row = session.findDataTable("update aa_member set password = @password, ts = @ts where id = @id returning id, code, name, ts");
            if (row.Rows.Count == 0)
                throw new InvalidOperationException("no member " + member.ID);
            member.Code = row.Rows[0]["code"] as string;
            member.Name = row.Rows[0]["name"] as string;
            member.Ts = (string)row.Rows[0]["ts"];
            return member;
        }

        public System.Collections.IList FindList(string fields, string where)
        {
            DataTable table = DBSessionFactory.getDBSession().findDataTable("select " + fields + " from aa_member where " + where);
            var list = new System.Collections.ArrayList();
            foreach (DataRow row in table.Rows)
            {
                var member = new MemberDTO();
                foreach (DataColumn column in table.Columns)
                    member.SetFieldValue(column.ColumnName, row[column] == DBNull.Value ? null : row[column]);
                list.Add(member);
            }
            return list;
        }

        public MemberDTO FindById(object id)
        {
            return FindById("*", id);
        }

        public MemberDTO FindById(string fields, object id)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@id", Convert.ToString(id));
            DataTable table = session.findDataTable("select * from aa_member where id = @id");
            if (table.Rows.Count == 0)
                return null;
            var member = new MemberDTO();
            foreach (DataColumn column in table.Columns)
                member.SetFieldValue(column.ColumnName, table.Rows[0][column] == DBNull.Value ? null : table.Rows[0][column]);
            return member;
        }

        public MemberDTO FindByIdNoAuth(object id)
        {
            return FindById(id);
        }

        public string GetMemberTS(string id)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@id", id);
            return Convert.ToString(session.findValue("select ts from aa_member where id = @id"));
        }

        public Ufida.T.EAP.Data.UFDataTable search(string sql)
        {
            return new Ufida.T.EAP.Data.UFDataTable(DBSessionFactory.getDBSession().findDataTable(sql));
        }

        // The card states, codes, balances and links of the platform's member module are not held by this stand-in.
        public void Create(MemberDTO member) { throw new NotSupportedException("IMember.Create"); }
        public MemberDTO Enabled(MemberDTO member) { throw new NotSupportedException("IMember.Enabled"); }
        public void Enabled(System.Collections.IList ids) { throw new NotSupportedException("IMember.Enabled"); }
        public MemberDTO RecordLoss(MemberDTO member) { throw new NotSupportedException("IMember.RecordLoss"); }
        public MemberDTO UnRecordLoss(MemberDTO member) { throw new NotSupportedException("IMember.UnRecordLoss"); }
        public MemberDTO Logout(MemberDTO member) { throw new NotSupportedException("IMember.Logout"); }
        public MemberDTO LogoutBalanceStorage(MemberDTO member, string incomeItemId) { throw new NotSupportedException("IMember.LogoutBalanceStorage"); }
        public string GetMemberCode(string memberTypeCode, string storeCode, string districtCode) { throw new NotSupportedException("IMember.GetMemberCode"); }
        public bool CheckMemberCardType(string cardCode) { throw new NotSupportedException("IMember.CheckMemberCardType"); }
        public void UpdateIsWritedCard(string cardCode) { throw new NotSupportedException("IMember.UpdateIsWritedCard"); }
        public void IsMemberFromEs(string ids) { throw new NotSupportedException("IMember.IsMemberFromEs"); }
        public string DecryptString(string text) { throw new NotSupportedException("IMember.DecryptString"); }
        public Ufida.T.EAP.Data.UFTable FindByRelation(string sourceVoucherId, string sourceVoucherType, string fields, string whereOql, int relationPosition) { throw new NotSupportedException("IMember.FindByRelation"); }
    }
}
