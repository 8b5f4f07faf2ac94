// Stand-in implementation of the chart-of-accounts service (IAccountService) over aa_account and aa_parentaccount: a copy puts the
// accounts under the source account (its code the prefix of theirs) under the target, a leaf account, which stops being a leaf.
using System;
using System.Collections.Generic;
using System.Data;
using Ufida.T.AA.FI.DTO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.AA.FI.Interface
{
    public class AccountService : IAccountService
    {
        public AccountDTO FindById(string id)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@id", int.Parse(id));
            DataTable table = session.findDataTable("select id, code, name, isendnode from aa_account where id = @id");
            if (table.Rows.Count == 0)
                return null;
            DataRow row = table.Rows[0];
            return new AccountDTO { ID = row["id"], Code = (string)row["code"], Name = row["name"] as string, IsEndNode = Convert.ToInt32(row["isendnode"]) == 1 };
        }

        public void CopyAccounts(AccountDTO source, AccountDTO target)
        {
            if (!target.IsEndNode)
                throw new BusinessException("AA_Account_TargetNotEnd", target.Code, "目标科目不是末级科目");
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@code", source.Code);
            DataTable children = session.findDataTable("select id, code, name, dcdirection, isendnode from aa_account where code like @code || '%' and code <> @code order by code");
            if (children.Rows.Count == 0)
                throw new BusinessException("AA_Account_SrcNoChild", source.Code, "源科目没有下级科目");
            var ids = new Dictionary<string, int> { { source.Code, Convert.ToInt32(target.ID) } };
            int next = Convert.ToInt32(DBSessionFactory.getDBSession().findValue("select coalesce(max(id), 0) from aa_account")) + 1;
            foreach (DataRow row in children.Rows)
            {
                string code = (string)row["code"];
                string parent = source.Code;
                foreach (string known in ids.Keys)
                    if (code.StartsWith(known) && known.Length > parent.Length)
                        parent = known;
                DBSession insert = DBSessionFactory.getDBSession();
                insert.addParamenter("@id", next);
                insert.addParamenter("@code", target.Code + code.Substring(source.Code.Length));
                insert.addParamenter("@name", row["name"]);
                insert.addParamenter("@dcdirection", row["dcdirection"]);
                insert.addParamenter("@isendnode", row["isendnode"]);
                insert.addParamenter("@idparent", ids[parent]);
                insert.executeNonQuery("insert into aa_account (id, code, name, dcdirection, isendnode) values (@id, @code, @name, @dcdirection, @isendnode);"
                    + " insert into aa_parentaccount (idparent, idson) values (@idparent, @id)");
                ids[code] = next++;
            }
            DBSession leaf = DBSessionFactory.getDBSession();
            leaf.addParamenter("@id", Convert.ToInt32(target.ID));
            leaf.executeNonQuery("update aa_account set isendnode = 0 where id = @id");
        }
    }
}
