// Stand-in for NVelocity's template context contract (NVelocity.Context.IContext; NVelocity is not served on NuGet): the named values a template reads.
namespace NVelocity.Context
{
    public interface IContext
    {
        object Get(string key);
        object Put(string key, object value);
    }
}
