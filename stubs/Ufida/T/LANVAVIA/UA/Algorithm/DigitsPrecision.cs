// Stand-in for the platform's number precision helper (Ufida.T.LANVAVIA.UA.Algorithm.DigitsPrecision): the decimal places of
// quantities and unit prices are the account options SM/QuantityDecimalDigits and SM/PriceDecimalDigits (2 when unset); amounts
// have 2; values are rounded to them (null stays null).
using System;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.AccountOption.Interface;

namespace Ufida.T.LANVAVIA.UA.Algorithm
{
    public class DigitsPrecision
    {
        public int GetQuantityDecimalDigits()
        {
            return Option("QuantityDecimalDigits");
        }

        public int GetUnitPriceDecimalDigits()
        {
            return Option("PriceDecimalDigits");
        }

        public decimal? FormatQuantity(decimal? value)
        {
            return value == null ? null : (decimal?)Math.Round(value.Value, GetQuantityDecimalDigits(), MidpointRounding.AwayFromZero);
        }

        public decimal? FormatPrice(decimal? value)
        {
            return value == null ? null : (decimal?)Math.Round(value.Value, GetUnitPriceDecimalDigits(), MidpointRounding.AwayFromZero);
        }

        public decimal? FormatAmount(decimal? value)
        {
            return value == null ? null : (decimal?)Math.Round(value.Value, 2, MidpointRounding.AwayFromZero);
        }

        private static int Option(string name)
        {
            AccInformationDTO option = ((IAccountOptionService)ServiceFactory.getService(typeof(IAccountOptionService))).GetAccountInfo("SM", name);
            int digits;
            return option != null && int.TryParse(Convert.ToString(option.Value), out digits) ? digits : 2;
        }
    }
}
