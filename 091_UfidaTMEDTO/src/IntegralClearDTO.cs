/*
 * Records a member points clear-out: the operation date and clear date, the reason, the balance at
 * clearing, the amount cleared and the points used afterwards, the handling person as name, ID and
 * code, and the member as an ID plus a nested MemberDTO. Every setter hands the field name, the
 * old value and the new value to the base ToChanged before it stores the value. Clone returns a
 * copy in which the nested member and any cloneable dynamic values are new objects; every other
 * field is assigned as it is.
 */
using System;
using Ufida.T.AA;
using Ufida.T.AA.DR.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.MDA;

namespace Ufida.T.ME.DTO
{
    /// <summary>
	/// IntegralClearDTO
    /// 积分消费/积分清零与后续积分使用
	/// </summary>
	[Serializable]
	public class IntegralClearDTO : Ufida.T.EAP.Domains.DTO
	{
		#region Constructor
		public IntegralClearDTO()
		{}
		#endregion

		#region property
		/// <summary>
		/// 积分清空操作日期
		/// </summary>
		public DateTime OprateDate
	    {
            get { return oprateDate; }
            // As in every setter here, ToChanged is called while the field still holds its old
            // value, so the two statements must stay in this order.
            set { this.ToChanged("oprateDate", oprateDate, value); oprateDate = value;}
	    }

		/// <summary>
		/// 积分清空时间
		/// </summary>
		public DateTime ClearDate
	    {
            get { return clearDate; }
            set { this.ToChanged("clearDate", clearDate, value); clearDate = value;}
	    }

		/// <summary>
		/// 积分清空原因
		/// </summary>
		public string ClearReason
	    {
            get { return clearReason; }
            set { this.ToChanged("clearReason", clearReason, value); clearReason = value;}
	    }

		/// <summary>
		/// 积分清空时积分余额
		/// </summary>
		public decimal? IntegralBalanceClearDate
	    {
            // The three amount properties are nullable decimals, so an unset value reads as null
            // rather than 0; nothing in this class computes one amount from another or checks that
            // they agree.
            get { return integralBalanceClearDate; }
            set { this.ToChanged("integralBalanceClearDate", integralBalanceClearDate, value); integralBalanceClearDate = value;}
	    }

		/// <summary>
		/// 积分清零
		/// </summary>
		public decimal? ClearIntegral
	    {
            get { return clearIntegral; }
            set { this.ToChanged("clearIntegral", clearIntegral, value); clearIntegral = value;}
	    }

		/// <summary>
		/// 后续积分使用
		/// </summary>
		public decimal? UseIntegralCurDate
	    {
            get { return useIntegralCurDate; }
            set { this.ToChanged("useIntegralCurDate", useIntegralCurDate, value); useIntegralCurDate = value;}
	    }
 
		/// <summary>
		/// 经办人
		/// </summary>
		public string HandPerson
	    {
            // HandPerson, IdHandPerson and HandPersonCode are three independent fields; no setter
            // derives or clears one from another.
            get { return handPerson; }
            set { this.ToChanged("handPerson", handPerson, value); handPerson = value;}
	    }
 
		/// <summary>
		/// 经办人
		/// </summary>
		public object IdHandPerson
	    {
            get { return idHandPerson; }
            set { this.ToChanged("idHandPerson", idHandPerson, value); idHandPerson = value;}
	    }
 
		/// <summary>
		/// 经办人
		/// </summary>
		public string HandPersonCode
	    {
            get { return handPersonCode; }
            set { this.ToChanged("handPersonCode", handPersonCode, value); handPersonCode = value;}
	    }

		/// <summary>
		/// 关联会员
		/// </summary>
		public object Idmember
	    {
            // Idmember and Member are set separately, and neither setter checks or updates the
            // other.
            get { return idmember; }
            set { this.ToChanged("idmember", idmember, value); idmember = value;}
	    }

		/// <summary>
		/// 关联会员
		/// </summary>
		public MemberDTO Member
	    {
            get { return member; }
            set { this.ToChanged("member", member, value); member = value;}
	    }
	
		#endregion

		#region private
        /// <summary>
        /// An unset DateTime here reads as DateTime.MinValue, while the nullable amounts and the
        /// reference fields start as null.
        /// </summary>
        private DateTime oprateDate = default(DateTime);
        private DateTime clearDate = default(DateTime);
        private string clearReason = default(string);
        private decimal? integralBalanceClearDate = default(decimal?);
        private decimal? clearIntegral = default(decimal?);
        private decimal? useIntegralCurDate = default(decimal?);
        private string handPerson = default(string);
        private object idHandPerson = default(object);
        private string handPersonCode = default(string);

		private object idmember = default(object);
		private MemberDTO member = default(MemberDTO);
		#endregion
		/// <summary>
		/// 克隆方法
		/// </summary>
		public override object Clone()
		{
		    IntegralClearDTO newobj = new IntegralClearDTO();
		    // Recording is turned off before any value is copied and is restored from the source
		    // only after the source's change list has been copied.
		    newobj.RecordChange = false;
		    newobj.ID = this.ID;
		    newobj.Name = this.Name;
		    newobj.Code = this.Code;
		    newobj.Ts = this.Ts;
		    newobj.Updated = this.Updated;
		    newobj.UpdatedBy = this.UpdatedBy;
		    // Writing the fields directly bypasses the property setters, so none of these copies
		    // passes through ToChanged.
		    newobj.oprateDate = this.oprateDate;
		    newobj.clearDate = this.clearDate;
		    newobj.clearReason = this.clearReason;
		    newobj.integralBalanceClearDate = this.integralBalanceClearDate;
		    newobj.clearIntegral = this.clearIntegral;
		    newobj.useIntegralCurDate = this.useIntegralCurDate;
		    newobj.handPerson = this.handPerson;
		    newobj.idHandPerson = this.idHandPerson;
		    newobj.handPersonCode = this.handPersonCode;

			newobj.idmember = this.idmember;
			// The member is cloned only when it is present; the member ID, the handling person ID
			// and the strings are assigned as they are.
			if(this.member != null) newobj.member = (MemberDTO)this.member.Clone();
            
            newobj.ChangedProperty.AddRange(this.ChangedProperty);
            newobj.DynamicPropertyKeys.AddRange(this.DynamicPropertyKeys);
            // Dynamic values follow the keys copied above in the same order; ICloneable values are
            // duplicated and other values are shared with the source.
            foreach (object obj in this.DynamicPropertyValues)
            {
                if (obj is ICloneable)
                {
                    newobj.DynamicPropertyValues.Add(((ICloneable)obj).Clone());
                }
                else
                {
                    newobj.DynamicPropertyValues.Add(obj);
                }
            }
            // Because the flag is restored last, a copy of a source that does not record changes
            // also does not record them, and the reverse also holds.
            newobj.RecordChange = this.RecordChange;
		    return newobj;
		}		
	}
}
