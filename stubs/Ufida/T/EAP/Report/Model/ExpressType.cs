// Stand-in for the platform's kinds of report column expression (Ufida.T.EAP.Report.Model.ExpressType).
namespace Ufida.T.EAP.Report.Model
{
    public enum ExpressType
    {
        Visible, DataCellBackColorExp, DataCellForeColorExp, Value
    }
}
