// Stand-in implementation of the function-rights service: the account keeps data by marketing organisation when it has more than one
// (AA_MarketingOrgan); the menu-rights maintenance the IDE asks of it is not kept here.
using System;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Privilege.Interface
{
    public class FunctionAuthService : IFunctionAuthService
    {
        public bool IsSetupMarketOrgan()
        {
            return Convert.ToInt32(Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findValue("select count(*) from aa_marketingorgan")) > 1;
        }

        public bool CopyFunctionFieldOP(string copyMenuCode, string newMenuCode, string baseMenuCode)
        {
            throw new NotSupportedException("menu rights are not kept by this stand-in");
        }

        public void CreateByDtoInfo(string functionCode, string parentCode, string sourceCode, DTOInfo entity)
        {
            throw new NotSupportedException("menu rights are not kept by this stand-in");
        }

        public void Delete(string menuCode)
        {
            throw new NotSupportedException("menu rights are not kept by this stand-in");
        }
    }
}
