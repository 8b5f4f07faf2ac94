/*
 * Builds inventory user-defined column lists for report selects in two forms: each column wrapped
 * in max() with its Inventorypri alias kept, or ten null columns ending in a trailing comma.
 */
using System;
using Ufida.T.BAP.BusinessApplication.Report;

namespace Ufida.T.ST.Report.Service
{
    public class ReportUserDefineHelper
    {
        //期初表/[存货]最近期初主体信息
        public static string getUserDefineFunction() {
            string defineSqlString = AbstractDetailReport.SqlCategoryOfDefine("Inventory", UserDefineSourceType.Inventory, true);
            // Traced on text shaped like "a Inventorypri1,b Inventorypri2,", the steps give
            // "max(a) Inventorypri1,max(b) Inventorypri2,"; the last replace removes the empty
            // ",max()" that the trailing comma produces.
            defineSqlString = defineSqlString.Replace(",", ",max(").Trim() + ")"; // max 去Size.
            defineSqlString = defineSqlString.Replace(" Inventorypri", ") Inventorypri");
            defineSqlString = "max(" + defineSqlString.Replace(",max()", ",");
            return defineSqlString;
        }
        public static string getUserDefineSumFunction() { 
            return @"null Inventorypriuserdefnvc1,
                     null Inventorypriuserdefnvc2,
                     null Inventorypriuserdefnvc3,
                     null Inventorypriuserdefnvc4,
                     null Inventorypriuserdefnvc5,
 
                     null Inventorypriuserdefdecm1, 
                     null Inventorypriuserdefdecm2,
                     null Inventorypriuserdefdecm3,
                     null Inventorypriuserdefdecm4,
                     null Inventorypriuserdefdecm5,";
        }
    }
}
