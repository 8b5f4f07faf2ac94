// Stand-in for the platform's entity query contract (Ufida.T.BAP.Base.IEntityFindService<T>): by id, list, first, table, page.
using System.Collections;
using Ufida.T.EAP.Data;

namespace Ufida.T.BAP.Base
{
    public interface IEntityFindService<T>
    {
        T FindById(object id);
        T FindByIdNoAuth(object id);
        IList FindList(string selectFields, string whereOql);
        IList FindListWithLevel(string selectFields, string whereOql, int level);
        T FindFirst(ref int totalCount, T dto, string whereOql);
        T FindFirst(ref int totalCount, T dto, string whereOql, int level);
        int FindTotalCount(T dto, string whereOql);
        UFTable FindTable(string selectFields, string whereOql);
        UFTable FindPage(out int totalCount, out int totalPage, string whereOql, int currentPage, int pageSize, string selectFields, string aggregateField);
    }
}
