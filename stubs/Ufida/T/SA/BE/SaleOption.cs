// Stand-in for the sales module's option shortcuts (Ufida.T.SA.BE.SaleOption): the SA option service and the account's multi-organisation switch.
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.SA.Interface;

namespace Ufida.T.SA.BE
{
    public static class SaleOption
    {
        public static bool IsAmountBySaleDelivery()
        {
            return new SaleOptionService().IsAmountBySaleDelivery();
        }

        /// <summary>The account runs several marketing organisations (APP/IsMultiMarketing = "1").</summary>
        public static bool IsMultiMarketing
        {
            get { return MetaDataProcessor.GetProperty("APP", "IsMultiMarketing") == "1"; }
        }
    }
}
