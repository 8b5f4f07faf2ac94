// Stand-in for the platform's entity service contract (Ufida.T.BAP.Base.IEntityService<T>): create, update, delete, copy, new instance.
namespace Ufida.T.BAP.Base
{
    public interface IEntityService<T>
    {
        void Create(T dto);
        void Update(T dto);
        void Delete(T dto);
        T Copy(T dto);
        T GetInstance(object args);
    }
}
