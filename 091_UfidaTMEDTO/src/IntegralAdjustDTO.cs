/*
 * Carries one points adjustment for a member: an integer amount, a reason held both as text and as
 * an enum item, the date, and the member held both as a raw ID and as a nested MemberDTO. Each
 * setter passes the field name, the old value and the new value to the base ToChanged before
 * storing. Clone builds a copy in which the nested member and any cloneable dynamic values are new
 * objects, while every other field is assigned as it is.
 */
using System;
using Ufida.T.AA;
using Ufida.T.AA.DR.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.MDA;

namespace Ufida.T.ME.DTO
{
    /// <summary>
	/// IntegralAdjustDTO
    /// 积分调整
	/// </summary>
	[Serializable]
	public class IntegralAdjustDTO : Ufida.T.EAP.Domains.DTO
	{
		#region Constructor
		public IntegralAdjustDTO()
		{}
		#endregion

		#region property
		/// <summary>
		/// 调整积分
		/// </summary>
		public int AdjustIntegral
	    {
            get { return adjustIntegral; }
            // ToChanged runs before the assignment so it still sees the old value in
            // adjustIntegral; with the two statements swapped it would receive the new value
            // twice, for example 50 and 50 instead of 20 and 50.
            set { this.ToChanged("adjustIntegral", adjustIntegral, value); adjustIntegral = value;}
	    }

		/// <summary>
		/// 调整原因
		/// </summary>
		public string AdjustReason
	    {
            get { return adjustReason; }
            set { this.ToChanged("adjustReason", adjustReason, value); adjustReason = value;}
	    }

		/// <summary>
		/// 调整原因ID
		/// </summary>
		public EnumItem AdjustReasonID
	    {
            get { return adjustReasonID; }
            set { this.ToChanged("adjustReasonID", adjustReasonID, value); adjustReasonID = value;}
	    }

		/// <summary>
		/// 调整日期
		/// </summary>
		public DateTime AdjustDate
	    {
            get { return adjustDate; }
            set { this.ToChanged("adjustDate", adjustDate, value); adjustDate = value;}
	    }

		/// <summary>
		/// 关联会员
		/// </summary>
		public object Idmember
	    {
            // Idmember and Member are separate fields, and setting one neither updates nor checks
            // the other, so callers must keep them in step.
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
		private int adjustIntegral = default(int);
		private string adjustReason = default(string);
		private EnumItem adjustReasonID = default(EnumItem);
		private DateTime adjustDate = default(DateTime);
		private object idmember = default(object);
		private MemberDTO member = default(MemberDTO);
		#endregion
		/// <summary>
		/// 克隆方法
		/// </summary>
		public override object Clone()
		{
		    IntegralAdjustDTO newobj = new IntegralAdjustDTO();
		    // Change recording is switched off first and is set back to the source's flag only at
		    // the very end, after the source's ChangedProperty entries have been copied.
		    newobj.RecordChange = false;
		    newobj.ID = this.ID;
		    newobj.Name = this.Name;
		    newobj.Code = this.Code;
		    newobj.Ts = this.Ts;
		    newobj.Updated = this.Updated;
		    newobj.UpdatedBy = this.UpdatedBy;
		    // These assignments write the private fields directly rather than going through the
		    // properties, so copying never reaches ToChanged.
		    newobj.adjustIntegral = this.adjustIntegral;
		    newobj.adjustReason = this.adjustReason;
		    newobj.adjustReasonID = this.adjustReasonID;
		    newobj.adjustDate = this.adjustDate;
			newobj.idmember = this.idmember;
			// Only the nested member is deep-copied, and a null member stays null; the reason item
			// and the member ID are assigned as they are.
			if(this.member != null) newobj.member = (MemberDTO)this.member.Clone();
            
            newobj.ChangedProperty.AddRange(this.ChangedProperty);
            newobj.DynamicPropertyKeys.AddRange(this.DynamicPropertyKeys);
            // Values are added in the same order as the keys copied just above, which keeps keys
            // and values aligned by position; ICloneable values are cloned and all others are
            // shared with the source.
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
            newobj.RecordChange = this.RecordChange;
		    return newobj;
		}		
	}
}
