// Stand-in for the platform's checked row of an archive list (Ufida.T.BAP.Web.BaseInfo.List.RowInfo) as the page's script posts it.
namespace Ufida.T.BAP.Web.BaseInfo.List
{
    public class RowInfo
    {
        public object ID { get; set; }
        public object SequenceNumber { get; set; }
        public object Ts { get; set; }
    }
}
