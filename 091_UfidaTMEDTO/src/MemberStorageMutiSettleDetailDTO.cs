/*
 * Holds one settlement line of a stored-value document: the amount paid by this method, a
 * settlement balance, the creation time, a sequence number, and three links held both as raw IDs
 * and as nested DTOs, namely the parent storage document, the settlement style and the bank
 * account. Every setter hands the field name, the old value and the new value to ToChanged before
 * it assigns the new value. Clone copies the scalars and IDs directly and deep-copies each nested
 * DTO that is not null, including the parent storage document.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.AA;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.MDA;

namespace Ufida.T.ME.DTO
{
    /// <summary>
    /// 储值单多笔结算表体DTO
    /// </summary>
	[Serializable]
	public class MemberStorageMutiSettleDetailDTO : Ufida.T.EAP.Domains.DTO
	{
		#region Constructor
		public MemberStorageMutiSettleDetailDTO()
		{}
		#endregion

		#region property		
		/// <summary>
		/// 储值金额
		/// </summary>
        public decimal? StorageAmount
	    {
	        get { return storageAmount; }
            // StorageAmount and BalanceBankAccount are nullable decimals that start as null;
            // nothing here compares them or derives one from the other.
            set { this.ToChanged("storageAmount", storageAmount, value); storageAmount = value;}
	    }
		/// <summary>
		/// 结算方式余额
		/// </summary>
        public decimal? BalanceBankAccount
	    {
	        get { return balanceBankAccount; }
            set { this.ToChanged("balanceBankAccount", balanceBankAccount, value); balanceBankAccount = value; }
	    }

		/// <summary>
		/// 创建时间
		/// </summary>
			public DateTime CreatedTime
	    {
	        get { return createdTime; }
            // CreatedTime reads as DateTime.MinValue and SequenceNumber reads as 0 until they are
            // set.
            set { this.ToChanged("createdTime", createdTime, value); createdTime = value;}
	    }
 
		/// <summary>
		/// 序号
		/// </summary>
			public int SequenceNumber
	    {
	        get { return sequenceNumber; }
            set { this.ToChanged("sequenceNumber", sequenceNumber, value); sequenceNumber = value;}
	    }
 
		/// <summary>
		/// 储值单
		/// </summary>
			public object IdmemberStorageDTO
	    {
	        // These two parent links are independent, and adding a line to a MemberStorageDTO list
	        // sets neither of them, so callers fill them in themselves.
	        get { return idmemberStorageDTO; }
            set { this.ToChanged("idmemberStorageDTO", idmemberStorageDTO, value); idmemberStorageDTO = value;}
	    }
 
		/// <summary>
		/// 储值单
		/// </summary>
			public MemberStorageDTO MemberStorage
	    {
	        get { return memberStorage; }
            set { this.ToChanged("memberStorage", memberStorage, value); memberStorage = value;}
	    }
 
		/// <summary>
		/// 结算方式
		/// </summary>
			public object IdsettleStyle
	    {
	        // The settlement style ID and the SettleStyleDTO are stored separately and are not
	        // checked against each other.
	        get { return idsettleStyle; }
            set { this.ToChanged("idsettleStyle", idsettleStyle, value); idsettleStyle = value;}
	    }
 
		/// <summary>
		/// 结算方式
		/// </summary>
			public SettleStyleDTO SettleStyle
	    {
	        get { return settleStyle; }
            set { this.ToChanged("settleStyle", settleStyle, value); settleStyle = value;}
	    }
 
		/// <summary>
		/// 银行账号
		/// </summary>
			public object IdbankAccount
	    {
	        // The bank account ID and the BankAccountDTO are stored separately, with no
	        // consistency check between them.
	        get { return idbankAccount; }
            set { this.ToChanged("idbankAccount", idbankAccount, value); idbankAccount = value;}
	    }
 
		/// <summary>
		/// 银行账号
		/// </summary>
			public BankAccountDTO BankAccount
	    {
	        get { return bankAccount; }
            set { this.ToChanged("bankAccount", bankAccount, value); bankAccount = value;}
	    }
	
		#endregion

		#region private
        private decimal? storageAmount = null;
        private decimal? balanceBankAccount = null;
		private DateTime createdTime;
		private int sequenceNumber;
		private object idmemberStorageDTO;
		private MemberStorageDTO memberStorage;
		private object idsettleStyle;
		private SettleStyleDTO settleStyle;
		private object idbankAccount;
		private BankAccountDTO bankAccount;
		#endregion
		/// <summary>
		/// 克隆方法
		/// </summary>
		public override object Clone()
		{
		    MemberStorageMutiSettleDetailDTO newobj = new MemberStorageMutiSettleDetailDTO();
		    // Recording is switched off while values are copied and is restored from the source
		    // after the change list has been copied.
		    newobj.RecordChange = false;
		    newobj.ID = this.ID;
		    newobj.Name = this.Name;
		    newobj.Code = this.Code;
		    newobj.Ts = this.Ts;
		    newobj.Updated = this.Updated;
		    newobj.UpdatedBy = this.UpdatedBy;
		    // The fields are written directly, so these copies bypass the setters and ToChanged.
		    newobj.storageAmount = this.storageAmount;
            newobj.balanceBankAccount = this.balanceBankAccount;
		    newobj.createdTime = this.createdTime;
		    newobj.sequenceNumber = this.sequenceNumber;
			newobj.idmemberStorageDTO = this.idmemberStorageDTO;
			// Cloning memberStorage copies the whole parent document, including its settlement
			// lines, and each of those lines clones its own memberStorage when that is set.
			if(this.memberStorage != null) newobj.memberStorage = (MemberStorageDTO)this.memberStorage.Clone();
			newobj.idsettleStyle = this.idsettleStyle;
			// The settlement style and the bank account are deep-copied only when they are
			// present, while their IDs are assigned as they are.
			if(this.settleStyle != null) newobj.settleStyle = (SettleStyleDTO)this.settleStyle.Clone();
			newobj.idbankAccount = this.idbankAccount;
			if(this.bankAccount != null) newobj.bankAccount = (BankAccountDTO)this.bankAccount.Clone();
            
            newobj.ChangedProperty.AddRange(this.ChangedProperty);
            newobj.DynamicPropertyKeys.AddRange(this.DynamicPropertyKeys);
            // Dynamic values follow the copied keys in the same order; ICloneable values are
            // duplicated and all others are shared with the source.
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
