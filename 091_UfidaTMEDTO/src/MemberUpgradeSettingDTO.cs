/*
 * Describes one member-type upgrade rule: a nullable condition number, two nullable minimum
 * amounts for total consumption and for stored value, and the member types before and after the
 * upgrade, each held as a raw ID and as a nested MemberTypeDTO. Unlike the other DTOs in this
 * document, its setters assign the field first and then call ToChanged with only the field name,
 * passing no old or new value. Clone copies the scalars and IDs and deep-copies the two nested
 * member types when they are present.
 */
using System;
using Ufida.T.AA;
using Ufida.T.AA.DR.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.MDA;

namespace Ufida.T.ME.DTO
{
    /// <summary>
	/// MemberUpgradeSettingDTO
	/// </summary>
	[Serializable]
	public class MemberUpgradeSettingDTO : Ufida.T.EAP.Domains.DTO
	{
		#region Constructor
		public MemberUpgradeSettingDTO()
		{}
		#endregion

		#region property
		/// <summary>
		/// 升级条件
		/// </summary>
		public int? UpgradeCondition
	    {
            // A null value means no condition has been set; this class gives no meaning to
            // particular numbers.
            get { return upgradeCondition; }
            // The new value is already in the field when ToChanged runs, and only the name is
            // reported, so no old value is available from this call.
            set { upgradeCondition = value; this.ToChanged("upgradeCondition");}
	    }
 
		/// <summary>
		/// 消费总金额不低于
		/// </summary>
		public decimal? LowestTotalConsumAmount
	    {
            // Both minimum amounts are nullable, so null is distinct from a threshold of 0;
            // nothing here compares them with each other or with the condition.
            get { return lowestTotalConsumAmount; }
            set { lowestTotalConsumAmount = value; this.ToChanged("lowestTotalConsumAmount");}
	    }
 
		/// <summary>
		/// 储值金额不低于
		/// </summary>
		public decimal? LowestStorageAmount
	    {
            get { return lowestStorageAmount; }
            set { lowestStorageAmount = value; this.ToChanged("lowestStorageAmount");}
	    }
 
		/// <summary>
		/// 升级后会员类型
		/// </summary>
		public object IdafterMemType
	    {
            // The after-type ID and DTO are set independently of each other, and so are the
            // before-type pair; no setter checks that the before type and the after type differ.
            get { return idafterMemType; }
            set { idafterMemType = value; this.ToChanged("idafterMemType");}
	    }

		/// <summary>
		/// 升级后会员类型
		/// </summary>
		public MemberTypeDTO AfterMemType
	    {
            get { return afterMemType; }
            set { afterMemType = value; this.ToChanged("afterMemType");}
	    }

		/// <summary>
		/// 升级前会员类型
		/// </summary>
		public object IdbeforeMemType
	    {
            get { return idbeforeMemType; }
            set { idbeforeMemType = value; this.ToChanged("idbeforeMemType");}
	    }

		/// <summary>
		/// 升级前会员类型
		/// </summary>
		public MemberTypeDTO BeforeMemType
	    {
            get { return beforeMemType; }
            set { beforeMemType = value; this.ToChanged("beforeMemType");}
	    }
	
		#endregion

		#region private
        private int? upgradeCondition = default(int?);
        private decimal? lowestTotalConsumAmount = default(decimal?);
        private decimal? lowestStorageAmount = default(decimal?);
		private object idafterMemType = default(object);
		private MemberTypeDTO afterMemType = default(MemberTypeDTO);
		private object idbeforeMemType = default(object);
		private MemberTypeDTO beforeMemType = default(MemberTypeDTO);
		#endregion
		/// <summary>
		/// 克隆方法
		/// </summary>
		public override object Clone()
		{
		    MemberUpgradeSettingDTO newobj = new MemberUpgradeSettingDTO();
		    // Recording is off while values are copied and is set back from the source at the end.
		    newobj.RecordChange = false;
		    newobj.ID = this.ID;
		    newobj.Name = this.Name;
		    newobj.Code = this.Code;
		    newobj.Ts = this.Ts;
		    // The two amounts are copied between Ts and Updated; these are plain field
		    // assignments, so their order has no effect on the result.
		    newobj.lowestStorageAmount = this.lowestStorageAmount;
		    newobj.lowestTotalConsumAmount = this.lowestTotalConsumAmount;
		    newobj.Updated = this.Updated;
		    newobj.UpdatedBy = this.UpdatedBy;
		    newobj.upgradeCondition = this.upgradeCondition;
			newobj.idafterMemType = this.idafterMemType;
			// Each member type is cloned only when it is not null, and its ID is assigned as it
			// is.
			if(this.afterMemType != null) newobj.afterMemType = (MemberTypeDTO)this.afterMemType.Clone();
			newobj.idbeforeMemType = this.idbeforeMemType;
			if(this.beforeMemType != null) newobj.beforeMemType = (MemberTypeDTO)this.beforeMemType.Clone();
            
            // The change list is copied as it is, so the copy reports the same changed properties
            // as the source.
            newobj.ChangedProperty.AddRange(this.ChangedProperty);
            newobj.DynamicPropertyKeys.AddRange(this.DynamicPropertyKeys);
            // Dynamic values stay aligned by position with the keys copied above; ICloneable
            // values are cloned and others are shared with the source.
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
            // Restoring the flag last gives the copy the same recording state as the source.
            newobj.RecordChange = this.RecordChange;
		    return newobj;
		}		
	}
}
