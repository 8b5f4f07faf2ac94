// Stand-in for the platform's report parameter types (Ufida.T.EAP.ReportModel.TDataType); the parts name the integer type in several ways, all listed here.
namespace Ufida.T.EAP.ReportModel
{
    public enum TDataType
    {
        Numeric, NVarChar, Bit, boolean_type, integer_type,
        String, Int, INT, System_Int32, Decimal, DateTime, Boolean
    }
}
