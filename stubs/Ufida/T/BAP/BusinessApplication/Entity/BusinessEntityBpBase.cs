// Stand-in for the platform's entity service base (Ufida.T.BAP.BusinessApplication.Entity.BusinessEntityBpBase<TBE,TDTO>):
// the service methods of IEntityService / IEntityFindService, each handed to a new business entity TBE.
using System.Collections;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;

namespace Ufida.T.BAP.BusinessApplication.Entity
{
    public class BusinessEntityBpBase<TBE, TDTO> : IEntityService<TDTO>, IEntityFindService<TDTO>, IPrintCount<TDTO>
        where TBE : BusinessEntityTemplate<TDTO>, new()
        where TDTO : DTO, new()
    {
        /// <summary>A new business entity for each call, as the platform gives one per operation.</summary>
        protected TBE Be
        {
            get { return new TBE(); }
        }

        public virtual TDTO GetInstance(object args) { return Be.GetInstance(args); }
        public virtual void Create(TDTO dto) { Be.Create(dto); }
        public virtual void Update(TDTO dto) { Be.Update(dto); }
        public virtual void Delete(TDTO dto) { Be.Delete(dto); }
        public virtual TDTO Copy(TDTO dto) { return Be.Copy(dto); }
        public virtual TDTO FindById(object id) { return Be.FindById(id); }
        public virtual TDTO FindByIdNoAuth(object id) { return Be.FindById(id); }
        public virtual IList FindList(string selectFields, string whereOql) { return Be.FindList(selectFields, whereOql); }
        public virtual IList FindListWithLevel(string selectFields, string whereOql, int level) { return Be.FindListWithLevel(selectFields, whereOql, level); }
        public virtual TDTO FindFirst(ref int totalCount, TDTO dto, string whereOql) { return Be.FindFirst(ref totalCount, dto, whereOql); }
        public virtual TDTO FindFirst(ref int totalCount, TDTO dto, string whereOql, int level) { return Be.FindFirst(ref totalCount, dto, whereOql, level); }
        public virtual int FindTotalCount(TDTO dto, string whereOql) { return Be.FindTotalCount(dto, whereOql); }
        public virtual UFTable FindTable(string selectFields, string whereOql) { return Be.FindTable(selectFields, whereOql); }

        public virtual UFTable FindPage(out int totalCount, out int totalPage, string whereOql, int currentPage, int pageSize, string selectFields, string aggregateField)
        {
            return Be.FindPage(out totalCount, out totalPage, whereOql, currentPage, pageSize, selectFields, aggregateField);
        }
    }
}
