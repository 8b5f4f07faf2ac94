using System;
using System.Globalization;
using Ufida.T.SM.Login.Interface;

namespace Ufida.T.EAP.Dog.Service
{
    /// <summary>
    /// IDogWrapper over the key service: the other members are the service's own, the service term
    /// (yyyymmdd) becomes a date, DateTime.MaxValue when it is no date.
    /// </summary>
    public partial class HardEncService : IDogWrapper
    {
        DateTime IDogWrapper.MyServiceTime()
        {
            DateTime serviceTime;
            if (DateTime.TryParseExact(MyServiceTime(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out serviceTime))
                return serviceTime;
            return DateTime.MaxValue;
        }
    }
}
