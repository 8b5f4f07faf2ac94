// Stand-in implementation of the barcode scheme service (IInvBarCodeSolutionService): a scheme (aa_invbarcodesolution, its kind an
// item of eap_enumitem) is a row of fields in order (aa_invbarcodesolutionitem: the grid column it takes, title, length); an
// inventory names its scheme (aa_inventory.idinvbarcodesolution). A code is the fields' values one after the other, each filled to
// its length with leading zeros; printing splits a code back into its fields by their lengths.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.AA.Interface
{
    public class InvBarCodeSolutionService : IInvBarCodeSolutionService
    {
        /// <summary>The fields of the scheme of that id, or of the scheme of the inventory of that id; none when there is none.</summary>
        public IList<InvBarCodeInfo> GetBarCodeInfos(string id)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("id", id ?? "");
            return Fields(session, "s.id = @id or s.id = (select idinvbarcodesolution from aa_inventory where id = @id)")
                .Select(r => new InvBarCodeInfo
                {
                    SolutionID = r["id"].ToString(), SolutionCode = r["code"] as string, SolutionName = r["name"] as string, Name = r["field"] as string,
                    Title = r["title"] as string, Visible = true,
                    BarCodeType = r["typeid"] == DBNull.Value ? null : new Ufida.T.EAP.Domains.EnumItem { Id = r["typeid"].ToString(), Code = r["typecode"] as string, Name = r["typename"] as string }
                }).ToList();
        }

        /// <summary>The code of each row by the scheme all of whose fields the row (with the head) holds.</summary>
        public List<string> BarCodeMatch(List<Dictionary<string, string>> details, Dictionary<string, string> head, string menuCode)
        {
            var codes = new List<string>();
            foreach (Dictionary<string, string> row in details)
            {
                var values = new Dictionary<string, string>(row);
                foreach (KeyValuePair<string, string> pair in head ?? new Dictionary<string, string>())
                    values[pair.Key] = pair.Value;
                List<DataRow> fields = Fields(DBSessionFactory.getDBSession(), "1 = 1").GroupBy(r => r["id"].ToString())
                    .Select(g => g.ToList()).FirstOrDefault(g => g.All(r => values.ContainsKey((string)r["field"])));
                if (fields == null)
                    throw new BusinessException("No barcode scheme is made of the fields " + string.Join(", ", values.Keys));
                codes.Add(string.Concat(fields.Select(r => Part(values[(string)r["field"]] ?? "", Convert.ToInt32(r["length"]), (string)r["title"]))));
            }
            return codes;
        }

        /// <summary>The values in the code by the titles of the scheme's fields.</summary>
        public Dictionary<string, string> ParseBarCodeForPrint(string barCode, string menuCode, string solutionId)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("id", solutionId ?? "");
            var parsed = new Dictionary<string, string>();
            int at = 0;
            foreach (DataRow field in Fields(session, "s.id = @id"))
            {
                int length = Convert.ToInt32(field["length"]);
                if (at + length > barCode.Length)
                    break;
                parsed[(string)field["title"]] = barCode.Substring(at, length);
                at += length;
            }
            return parsed;
        }

        private static string Part(string value, int length, string title)
        {
            if (value.Length > length)
                throw new BusinessException("The value " + value + " is longer than the " + length + " places of the barcode field " + title);
            return value.PadLeft(length, '0');
        }

        private static List<DataRow> Fields(DBSession session, string where)
        {
            return session.findDataTable("select s.id, s.code, s.name, i.name as field, i.title, i.length, e.id as typeid, e.code as typecode, e.name as typename"
                + " from aa_invbarcodesolution s join aa_invbarcodesolutionitem i on i.idsolution = s.id left join eap_enumitem e on upper(e.id) = upper(s.barcodetype)"
                + " where " + where + " order by s.code, i.sequence").Rows.Cast<DataRow>().ToList();
        }
    }
}
