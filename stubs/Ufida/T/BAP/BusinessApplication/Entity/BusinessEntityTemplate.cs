// Stand-in for the platform's business entity base (Ufida.T.BAP.BusinessApplication.Entity.BusinessEntityTemplate<T>):
// holds the DTO being worked on, marks it (modified, to delete) and runs the hooks around each save (OnCreating / OnCreated,
// ...), and saves and finds through the persister stand-in.
using System;
using System.Collections;
using System.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;

namespace Ufida.T.BAP.BusinessApplication.Entity
{
    public class BusinessEntityTemplate<T> where T : DTO, new()
    {
        public T DTO { get; set; }

        /// <summary>A new DTO, with a new id, and the entity's default values.</summary>
        public virtual T GetInstance(object args)
        {
            DTO = new T();
            DTO.ID = ObjectID.NewObjectID().ToString();
            OnSetDefaultValue();
            return DTO;
        }

        public virtual T Create(T dto)
        {
            DTO = dto;
            OnSetDefaultValue();
            Create();
            return DTO;
        }

        public virtual void Update(T dto)
        {
            DTO = dto;
            Update();
        }

        public virtual void Delete(T dto)
        {
            DTO = dto;
            Delete();
        }

        /// <summary>A new, unsaved DTO with the values of the given one (and copies of its children).</summary>
        public virtual T Copy(T dto)
        {
            T copy = (T)dto.Clone();
            copy.ID = null;
            copy.Status = DTOStatus.New;
            return copy;
        }

        protected virtual void Create()
        {
            OnCreating();
            new NewDTOPersister().SaveMultilayer(DTO);
            OnCreated();
        }

        protected virtual void Update()
        {
            if (DTO.Status == DTOStatus.Unchanged)
                DTO.Status = DTOStatus.Modified;
            OnUpdating();
            new NewDTOPersister().SaveMultilayer(DTO);
            OnUpdated();
        }

        protected virtual void Delete()
        {
            DTO.Status = DTOStatus.Deleted;
            OnDeleting();
            new NewDTOPersister().SaveMultilayer(DTO);
            OnDeleted();
        }

        protected virtual void Validate() { }
        protected virtual void OnSetDefaultValue() { }
        protected virtual void OnCreating() { }
        protected virtual void OnCreated() { }
        protected virtual void OnUpdating() { }
        protected virtual void OnUpdated() { }
        protected virtual void OnDeleting() { }
        protected virtual void OnDeleted() { }

        public virtual T FindById(object id)
        {
            return (T)NewDTOPersister.FindById(typeof(T), id, FindOption.FIND_LEVEL3);
        }

        /// <summary>The DTOs with their own child collections (as the platform loads them when read).</summary>
        public virtual IList FindList(string selectFields, string whereOql)
        {
            return NewDTOPersister.Find(typeof(T), selectFields, whereOql, FindOption.FIND_LEVEL2);
        }

        public virtual IList FindListWithLevel(string selectFields, string whereOql, int level)
        {
            return NewDTOPersister.Find(typeof(T), selectFields, whereOql, level);
        }

        public virtual T FindFirst(ref int totalCount, T dto, string whereOql)
        {
            return FindFirst(ref totalCount, dto, whereOql, FindOption.FIND_LEVEL3);
        }

        /// <summary>The first DTO the where text selects (null if none); totalCount is how many it selects.</summary>
        public virtual T FindFirst(ref int totalCount, T dto, string whereOql, int level)
        {
            IList list = NewDTOPersister.Find(typeof(T), null, whereOql, level);
            totalCount = list.Count;
            return list.Count == 0 ? null : (T)list[0];
        }

        public virtual int FindTotalCount(T dto, string whereOql)
        {
            return new NewDTOPersister().GetCount(dto ?? new T(), whereOql);
        }

        public virtual UFTable FindTable(string selectFields, string whereOql)
        {
            return new UFTable(NewDTOPersister.Table(typeof(T), selectFields, whereOql));
        }

        /// <summary>One page (from 1) of the rows the where text selects; totalCount rows in totalPage pages.</summary>
        public virtual UFTable FindPage(out int totalCount, out int totalPage, string whereOql, int currentPage, int pageSize, string selectFields, string aggregateField)
        {
            DataTable all = NewDTOPersister.Table(typeof(T), selectFields, whereOql);
            totalCount = all.Rows.Count;
            totalPage = pageSize <= 0 ? 1 : (totalCount + pageSize - 1) / pageSize;
            if (pageSize <= 0)
                return new UFTable(all);
            DataTable page = all.Clone();
            for (int i = Math.Max(currentPage - 1, 0) * pageSize; i < totalCount && page.Rows.Count < pageSize; i++)
                page.ImportRow(all.Rows[i]);
            return new UFTable(page);
        }
    }
}
