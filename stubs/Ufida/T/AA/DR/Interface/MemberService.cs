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
    }
}
