/*
 * Plain holder for one MemberDTO and its point figures, with no change tracking, no Serializable
 * attribute and no Clone. The decimal? figures read null until they are assigned, so callers can
 * tell an unset figure from a real 0. ClearDate and OprateDate are DateTime values and read
 * DateTime.MinValue when unset.
 */
using System;
using Ufida.T.AA.DR.DTO;

namespace Ufida.T.ME.DTO
{
    public class MemberIntegralInfo
    {
        private MemberDTO memberDTO;
        public MemberDTO MemberDTO
        {
            get { return memberDTO; }
            set { memberDTO = value; }
        }
        private decimal? integralRetail;
        public decimal? IntegralRetail
        {
            get { return integralRetail; }
            set { integralRetail = value; }
        }
        private decimal? integralAdjust;
        public decimal? IntegralAdjust
        {
            get { return integralAdjust; }
            set { integralAdjust = value; }
        }
        private decimal? integralClear;
        public decimal? IntegralClear
        {
            get { return integralClear; }
            set { integralClear = value; }
        }
        private decimal? integralForGift;
        public decimal? IntegralForGift
        {
            get { return integralForGift; }
            set { integralForGift = value; }
        }
        private decimal? integralSteadCash;
        public decimal? IntegralSteadCash
        {
            get { return integralSteadCash; }
            set { integralSteadCash = value; }
        }
        private DateTime clearDate;
        public DateTime ClearDate
        {
            get { return clearDate; }
            set { clearDate = value; }
        }
        private decimal? openIntegral;
        public decimal? OpenIntegral
        {
            get { return openIntegral; }
            set { openIntegral = value; }
        }
        private DateTime oprateDate;

        public DateTime OprateDate
        {
            get { return oprateDate; }
            set { oprateDate = value; }
        }
        private decimal? useIntegralCurDate;

        public decimal? UseIntegralCurDate
        {
            get { return useIntegralCurDate; }
            set { useIntegralCurDate = value; }
        }

        /// <summary>
        /// These last three figures use auto-properties and behave like the field-backed ones
        /// above, with no added logic.
        /// </summary>
        public decimal? IntegralStorage { get; set; }

        public decimal? IntegralSale { get; set; }

        public decimal? IntegralForStorage { get; set; }

    }
}
