// Stand-in for the stock module's drill-in query parameters (Ufida.T.ST.DTO.QueryParamDTO): the item (and free items) a report row stands for.
using System;

namespace Ufida.T.ST.DTO
{
    [Serializable]
    public class QueryParamDTO : Ufida.T.EAP.Domains.DTO
    {
        public object Idwarehouse { get; set; }
        public DateTime ProductionDate { get; set; }
        public DateTime ExpiryDate { get; set; }
        public string Batch { get; set; }
        public object Idinventory { get; set; }
    }
}
