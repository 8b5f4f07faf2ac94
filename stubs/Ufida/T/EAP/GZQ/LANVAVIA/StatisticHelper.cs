// Stand-in for the cloud platform's usage statistics (Ufida.T.EAP.GZQ.LANVAVIA.StatisticHelper): no statistics are sent to a cloud
// service from here.
namespace Ufida.T.EAP.GZQ.LANVAVIA
{
    public static class StatisticHelper
    {
        public static void RecordPageOpen(string pageCode)
        {
        }

        public static void RecordAction(string actionCode)
        {
        }
    }
}
