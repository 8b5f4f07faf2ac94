// Stand-in for the platform's voucher service contract (Ufida.T.BAP.Base.IVoucherService<T>); the parts only name it as a controller's service type.
namespace Ufida.T.BAP.Base
{
    public interface IVoucherService<T>
    {
    }
}
