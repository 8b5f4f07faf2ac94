// Stand-in implementation of the AR/AP write-off service (IArapStrikeBalance) over arap_detail: advance receipts (page 28, AR rows) or
// advance payments (29, AP rows) are written off against the same partner's receivables or payables, oldest first, by raising both
// rows' written-off amount (origsettleamount) up to their amount (origamount).
using System;
using System.Data;
using System.Linq;
using Ufida.T.EAP.Dal;

namespace Ufida.T.ARAP.Interface
{
    public class ArapStrikeBalanceService : IArapStrikeBalance
    {
        /// <summary>The number of write-offs made. The conditions name the detail's fields as ArapDetailDTO.Field.</summary>
        public object AutomaticWriteOff(string advanceWhere, string detailWhere, string pageCode)
        {
            DBSession session = DBSessionFactory.getDBSession();
            DataTable advances = Open(session, pageCode, 1, advanceWhere), details = Open(session, pageCode, 0, detailWhere);
            int written = 0;
            session.beginTransaction();
            try
            {
                foreach (DataRow advance in advances.Rows)
                    foreach (DataRow detail in details.Rows.Cast<DataRow>().Where(d => d["idpartner"].Equals(advance["idpartner"]) && (decimal)d["balance"] > 0))
                    {
                        decimal amount = Math.Min((decimal)advance["balance"], (decimal)detail["balance"]);
                        if (amount <= 0)
                            break;
                        advance["balance"] = (decimal)advance["balance"] - amount;
                        detail["balance"] = (decimal)detail["balance"] - amount;
                        session.addParamenter("amount", amount);
                        session.addParamenter("advance", advance["id"]);
                        session.addParamenter("detail", detail["id"]);
                        session.executeNonQuery("update arap_detail set origsettleamount = coalesce(origsettleamount, 0) + @amount where id in (@advance, @detail)");
                        written++;
                    }
                session.commit();
            }
            catch
            {
                session.rollback();
                throw;
            }
            return written;
        }

        /// <summary>The rows of the side (AR for page 28, else AP) and kind (advance or not) that meet the condition and are not
        /// yet written off, oldest first, with what is left of each.</summary>
        private static DataTable Open(DBSession session, string pageCode, int advance, string where)
        {
            session.addParamenter("ar", pageCode == "28" ? 1 : 0);
            session.addParamenter("advance", advance);
            return session.findDataTable("select id, idpartner, origamount - coalesce(origsettleamount, 0) as balance from arap_detail"
                + " where isarflag = @ar and isadvance = @advance and origamount - coalesce(origsettleamount, 0) > 0 and ("
                + where.Replace("ArapDetailDTO.", "") + ") order by voucherdate, id");
        }
    }
}
