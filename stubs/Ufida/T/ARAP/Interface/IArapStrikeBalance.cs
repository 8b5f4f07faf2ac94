// Stand-in for the platform's AR/AP strike-balance (write-off) service (Ufida.T.ARAP.Interface.IArapStrikeBalance).
namespace Ufida.T.ARAP.Interface
{
    public interface IArapStrikeBalance
    {
        object AutomaticWriteOff(string advanceWhere, string detailWhere, string pageCode);
    }
}
