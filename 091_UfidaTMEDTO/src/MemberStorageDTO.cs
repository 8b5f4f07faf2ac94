/*
 * Represents a stored-value document for a member card. Its header holds the card code, the
 * amounts, the gifted points, the document number and class, the accounting year and period, the
 * voucher and posting states, the maker and auditor details, the store, two member links and two
 * customer links. It also owns two child lists, one of detail lines and one of multi-settlement
 * lines. Every setter passes the field name, the old value and the new value to ToChanged before
 * storing; the two list setters first ignore null. Clone deep-copies each nested DTO and every
 * line of both lists into a new document.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.AA;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.MDA;

namespace Ufida.T.ME.DTO
{
    /// <summary>
    /// 储值DTO
    /// </summary>
    [Serializable]
	  public class MemberStorageDTO : Ufida.T.EAP.Domains.DTO
	  {
        #region Constructor
        public MemberStorageDTO()
        { }
        #endregion

        #region property
        /// <summary>
        /// 卡号
        /// </summary>
        public string CardCode
        {
            get { return cardCode; }
            set
            {
              // ToChanged runs before cardCode is overwritten so it receives the old code; nothing
              // here checks the code against the linked member.
              this.ToChanged("cardCode", cardCode, value);
              cardCode = value;
            }
        }

        /// <summary>
        /// 赠送积分
        /// </summary>
        public decimal? Integral
        {
            get
            {
                return integral;
            }
            set
            {
                // This setter calls ToChanged through base rather than this but passes the same
                // three arguments, so the old value of integral still goes first.
                base.ToChanged("integral", integral, value);
                integral = value;
            }
        }
        /// <summary>
        /// 会员数量
        /// </summary>
        public decimal? MemberQuantity
        {
            // MemberQuantity and the two storage amounts are nullable decimals that start as null,
            // so an amount that was never set is distinct from an amount of 0.
            get { return memberQuantity; }
            set
            {
              this.ToChanged("memberQuantity", memberQuantity, value);
              memberQuantity = value;
            }
        }

        /// <summary>
        /// 储值金额
        /// </summary>
        public decimal? StorageAmount
        {
            get { return storageAmount; }
            set
            {
              this.ToChanged("storageAmount", storageAmount, value);
              storageAmount = value;
            }
        }

        /// <summary>
        /// 单笔储值金额
        /// </summary>
        public decimal? SingleStorageAmount
        {
            // No relation between SingleStorageAmount, StorageAmount and MemberQuantity is
            // computed or checked in this class.
            get { return singleStorageAmount; }
            set 
            {
                this.ToChanged("singleStorageAmount", singleStorageAmount, value);
                singleStorageAmount = value;
            }
        }

        /// <summary>
        /// 过账
        /// 是否过账
        /// </summary>
        public EnumItem PostState
        {
            // EnumItem values are stored as they are and are also assigned as they are in Clone,
            // so a copy holds the same item reference as the source.
            get { return postState; }
            set
            {
              this.ToChanged("postState", postState, value);
              postState = value;
            }
        }

        /// <summary>
        /// 单号
        /// </summary>
        public String DocNo
        {
            get { return docNo; }
            set
            {
              // The document number, the class and DocId are independent strings; no setter checks
              // them for format or for consistency with one another.
              this.ToChanged("docNo", docNo, value);
              docNo = value;
            }
        }

        /// <summary>
        /// 单据类别
        /// </summary>
        public String DocClass
        {
            get { return docClass; }
            set
            {
              this.ToChanged("docClass", docClass, value);
              docClass = value;
            }
        }

        /// <summary>
        /// 会计月
        /// </summary>
        public int AccountingPeriod
        {
            // AccountingPeriod and AccountingYear are plain ints that start at 0, so an unset
            // period reads as 0 rather than null.
            get { return accountingPeriod; }
            set
            {
              this.ToChanged("accountingPeriod", accountingPeriod, value);
              accountingPeriod = value;
            }
        }

        /// <summary>
        /// 单据档案号
        /// </summary>
        public String DocId
        {
            get { return docId; }
            set
            {
              this.ToChanged("docId", docId, value);
              docId = value;
            }
        }

        /// <summary>
        /// 会计年度
        /// </summary>
        public int AccountingYear
        {
            get { return accountingYear; }
            set
            {
              this.ToChanged("accountingYear", accountingYear, value);
              accountingYear = value;
            }
        }

        /// <summary>
        /// 凭证状态
        /// </summary>
        public EnumItem VoucherState
        {
            // VoucherState is a separate EnumItem from PostState, and the two are updated
            // independently of each other.
            get { return voucherState; }
            set
            {
              this.ToChanged("voucherState", voucherState, value);
              voucherState = value;
            }
        }

        /// <summary>
        /// 说明
        /// </summary>
        public String Memo
        {
            get { return memo; }
            set
            {
              this.ToChanged("memo", memo, value);
              memo = value;
            }
        }

        /// <summary>
        /// 凭证日期
        /// </summary>
        public DateTime VoucherDate
        {
            // VoucherDate, MadeDate, AuditedDate and CreatedTime are non-nullable, so an unset
            // date reads as DateTime.MinValue.
            get { return voucherDate; }
            set
            {
              this.ToChanged("voucherDate", voucherDate, value);
              voucherDate = value;
            }
        }

        /// <summary>
        /// 制单日期
        /// </summary>
        public DateTime MadeDate
        {
            get { return madeDate; }
            set
            {
              this.ToChanged("madeDate", madeDate, value);
              madeDate = value;
            }
        }

      
        /// <summary>
        /// 外部单号
        /// </summary>
        public String ExternalCode
        {
            get
            {
                // ExternalCode is included in Clone along with PrintCount, just after the scalar
                // block.
                return externalCode;
            }
            set
            {
                this.ToChanged("externalCode", externalCode, value);
                externalCode = value;
            }
        }

        /// <summary>
        /// 制单人
        /// </summary>
        public String Maker
        {
            // Maker, Auditor and Reviser are name strings, while MakerId and AuditorId are
            // separate ID objects; setting a name does not set its ID, and Reviser has no ID
            // field.
            get { return maker; }
            set
            {
              this.ToChanged("maker", maker, value);
              maker = value;
            }
        }

        /// <summary>
        /// 审核人
        /// </summary>
        public String Auditor
        {
            get { return auditor; }
            set
            {
              this.ToChanged("auditor", auditor, value);
              auditor = value;
            }
        }

        /// <summary>
        /// 审核日期
        /// </summary>
        public DateTime AuditedDate
        {
            get { return auditedDate; }
            set
            {
              this.ToChanged("auditedDate", auditedDate, value);
              auditedDate = value;
            }
        }

        /// <summary>
        /// 制单人ID
        /// </summary>
        public object MakerId
        {
            // The ID properties are typed as object, so any key type is accepted, and Clone
            // assigns them as they are.
            get { return makerId; }
            set
            {
              this.ToChanged("makerId", makerId, value);
              makerId = value;
            }
        }

        /// <summary>
        /// 审核人ID
        /// </summary>
        public object AuditorId
        {
            get { return auditorId; }
            set
            {
              this.ToChanged("auditorId", auditorId, value);
              auditorId = value;
            }
        }

        /// <summary>
        /// 修改人
        /// </summary>
        public String Reviser
        {
            get { return reviser; }
            set
            {
              this.ToChanged("reviser", reviser, value);
              reviser = value;
            }
        }

        /// <summary>
        /// 转出月
        /// </summary>
        public bool IsCarriedForwardOut
        {
            // The three flags start as false, and nothing here prevents the carried-forward-out
            // and carried-forward-in flags from both being true at once.
            get { return isCarriedForwardOut; }
            set
            {
              this.ToChanged("isCarriedForwardOut", isCarriedForwardOut, value);
              isCarriedForwardOut = value;
            }
        }

        /// <summary>
        /// 转入月
        /// </summary>
        public bool IsCarriedForwardIn
        {
            get { return isCarriedForwardIn; }
            set
            {
              this.ToChanged("isCarriedForwardIn", isCarriedForwardIn, value);
              isCarriedForwardIn = value;
            }
        }

        /// <summary>
        /// 编码变更
        /// </summary>
        public bool IsModifiedCode
        {
            get { return isModifiedCode; }
            set
            {
              this.ToChanged("isModifiedCode", isModifiedCode, value);
              isModifiedCode = value;
            }
        }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreatedTime
        {
            get { return createdTime; }
            set
            {
              this.ToChanged("createdTime", createdTime, value);
              createdTime = value;
            }
        }

        /// <summary>
        /// 序号
        /// </summary>
        public int SequenceNumber
        {
            // SequenceNumber starts at 0, and this class does not assign or renumber it.
            get { return sequenceNumber; }
            set
            {
              this.ToChanged("sequenceNumber", sequenceNumber, value);
              sequenceNumber = value;
            }
        }

        /// <summary>
        /// 门店档案ID
        /// </summary>
        public object Idstore
        {
            // Idstore and Store are independent fields; setting the DTO leaves the ID unchanged,
            // and the reverse also holds.
            get { return idstore; }
            set
            {
              this.ToChanged("idstore", idstore, value);
              idstore = value;
            }
        }

        /// <summary>
        /// 门店
        /// </summary>
        public StoreDTO Store
        {
            get { return store; }
            set
            {
              this.ToChanged("store", store, value);
              store = value;
            }
        }

        /// <summary>
        /// 储值会员
        /// </summary>
        public object Idmember
        {
            get { return idmember; }
            set
            {
              // Idmember and Member form a pair that callers keep in step, because no setter
              // updates or checks the other.
              this.ToChanged("idmember", idmember, value);
              idmember = value;
            }
        }

        /// <summary>
        /// 储值会员
        /// </summary>
        public MemberDTO Member
        {
            get { return member; }
            set
            {
              this.ToChanged("member", member, value);
              member = value;
            }
        }

        /// <summary>
        /// 赠送积分会员
        /// </summary>
        public object IdIntegralMember
        {
            // The member who receives gifted points is held apart from Idmember and Member, and it
            // may be the same member or a different one.
            get { return idIntegralMember; }
            set
            {
              this.ToChanged("idIntegralMember", idIntegralMember, value);
              idIntegralMember = value;
            }
        }

        /// <summary>
        /// 赠送积分会员
        /// </summary>
        public MemberDTO IntegralMember
        {
            get { return integralMember; }
            set
            {
              this.ToChanged("integralMember", integralMember, value);
              integralMember = value;
            }
        }

        /// <summary>
        /// 往来客户
        /// </summary>
        public object Idcustomer
        {
            get { return idcustomer; }
            set
            {
              // The customer and the settlement customer are two separate ID and PartnerDTO pairs;
              // neither is copied from the other.
              this.ToChanged("idcustomer", idcustomer, value);
              idcustomer = value;
            }
        }

        /// <summary>
        /// 往来客户
        /// </summary>
        public PartnerDTO Customer
        {
            get { return customer; }
            set
            {
              this.ToChanged("customer", customer, value);
              customer = value;
            }
        }

        /// <summary>
        /// 结算客户
        /// </summary>
        public object IdsettleCustomer
        {
            get { return idsettleCustomer; }
            set
            {
              this.ToChanged("idsettleCustomer", idsettleCustomer, value);
              idsettleCustomer = value;
            }
        }

        /// <summary>
        /// 结算客户
        /// </summary>
        public PartnerDTO SettleCustomer
        {
            get { return settleCustomer; }
            set
            {
              this.ToChanged("settleCustomer", settleCustomer, value);
              settleCustomer = value;
            }
        }

        /// <summary>
        /// 储值单明细
        /// </summary>
        public IList<MemberStorageDetailDTO> StorageDetails
        {
            get { return storageDetails; }
            set
            {
                // A null assignment returns before ToChanged, so it neither clears the list nor
                // records a change; assign an empty list to clear it, and note that through this
                // setter the list never becomes null.
                if (value == null)
                {
                    return;
                }
                this.ToChanged("storageDetails", storageDetails, value);
                // The caller's list object itself is stored, so later edits to that list show up
                // here without passing through ToChanged.
                storageDetails = value;
            }
        }

        /// <summary>
        /// 储值单多笔结算表体
        /// </summary>
        public IList<MemberStorageMutiSettleDetailDTO> StorageMutiSettleDetails
        {
            get { return storageMutiSettleDetails; }
            set
            {
                // As with StorageDetails, null is ignored and nothing is recorded for it, so the
                // field keeps its current list.
                if (value == null)
                {
                    return;
                }
                this.ToChanged("storageMutiSettleDetails", storageMutiSettleDetails, value);
                storageMutiSettleDetails = value;
            }
        }

        /// <summary>
        /// 打印次数
        /// </summary>
        public int PrintCount
        {
            get { return printCount; }
            set
            {
                // PrintCount is an ordinary tracked int; nothing here increments it, so callers
                // must set the new count themselves.
                this.ToChanged("printCount", printCount, value);
                printCount = value;
            }
        }

	    #endregion

        #region private
        private string cardCode;
        private decimal? memberQuantity = null;
        private decimal? storageAmount = null;
        private decimal? singleStorageAmount = null;
        private decimal? integral = null;
        private EnumItem postState;
        private String docNo;
        private String docClass;
        private int accountingPeriod;
        private String docId;
        private int accountingYear;
        private EnumItem voucherState;
        private String memo;
        private DateTime voucherDate;
        private DateTime madeDate;
        private String maker;
        private String auditor;
        private DateTime auditedDate;
        private object makerId;
        private object auditorId;
        private String reviser;
        private bool isCarriedForwardOut;
        private bool isCarriedForwardIn;
        private bool isModifiedCode;
        private DateTime createdTime;
        private int sequenceNumber;
        private object idstore;
        private StoreDTO store;
        private object idmember;
        private MemberDTO member;
        private object idIntegralMember;
        private MemberDTO integralMember;
        private object idcustomer;
        private PartnerDTO customer;
        private object idsettleCustomer;
        private PartnerDTO settleCustomer;
        /// <summary>
        /// Both lists start as empty List instances, and Clone relies on the new object already
        /// having these lists so that it can Add cloned lines into them.
        /// </summary>
        private IList<MemberStorageDetailDTO> storageDetails = new List<MemberStorageDetailDTO>();

        private IList<MemberStorageMutiSettleDetailDTO> storageMutiSettleDetails = new List<MemberStorageMutiSettleDetailDTO>();
        private int printCount;
        private string externalCode;
        #endregion
        /// <summary>
        /// 克隆方法
        /// </summary>
        public override object Clone()
        {
            MemberStorageDTO newobj = new MemberStorageDTO();
            // Recording is off while values are copied and is set back from the source at the end,
            // after ChangedProperty has been copied.
            newobj.RecordChange = false;
            newobj.ID = this.ID;
            newobj.Name = this.Name;
            newobj.Code = this.Code;
            newobj.Ts = this.Ts;
            newobj.Updated = this.Updated;
            newobj.UpdatedBy = this.UpdatedBy;
            // These assignments write fields directly, bypassing the setters and ToChanged;
            // strings, nullable amounts, IDs and EnumItems are assigned as they are.
            newobj.cardCode = this.cardCode;
            newobj.memberQuantity = this.memberQuantity;
            newobj.storageAmount = this.storageAmount;
            newobj.singleStorageAmount = this.singleStorageAmount;
            newobj.integral = this.integral;
            newobj.postState = this.postState;
            newobj.docNo = this.docNo;
            newobj.docClass = this.docClass;
            newobj.accountingPeriod = this.accountingPeriod;
            newobj.docId = this.docId;
            newobj.accountingYear = this.accountingYear;
            newobj.voucherState = this.voucherState;
            newobj.memo = this.memo;
            newobj.voucherDate = this.voucherDate;
            newobj.madeDate = this.madeDate;
            newobj.maker = this.maker;
            newobj.auditor = this.auditor;
            newobj.auditedDate = this.auditedDate;
            newobj.makerId = this.makerId;
            newobj.auditorId = this.auditorId;
            newobj.reviser = this.reviser;
            newobj.isCarriedForwardOut = this.isCarriedForwardOut;
            newobj.isCarriedForwardIn = this.isCarriedForwardIn;
            newobj.isModifiedCode = this.isModifiedCode;
            newobj.createdTime = this.createdTime;
            newobj.sequenceNumber = this.sequenceNumber;
            newobj.idstore = this.idstore;
            newobj.printCount = printCount;
            newobj.externalCode = externalCode;

            // Each nested DTO is cloned only when it is not null, and its ID field is assigned as
            // it is, so the copy keeps the same pairing of ID and DTO as the source.
            if (this.store != null) newobj.store = (StoreDTO)this.store.Clone();

            newobj.idmember = this.idmember;
            if (this.member != null) newobj.member = (MemberDTO)this.member.Clone();

            // The integral member is cloned separately from Member, so even when both refer to one
            // object the copy ends up with two distinct MemberDTO instances.
            newobj.idIntegralMember = this.idIntegralMember;
            if (this.integralMember != null) newobj.integralMember = (MemberDTO)this.integralMember.Clone();
            newobj.idcustomer = this.idcustomer;
            if (this.customer != null) newobj.customer = (PartnerDTO)this.customer.Clone();
            newobj.idsettleCustomer = this.idsettleCustomer;
            if (this.settleCustomer != null) newobj.settleCustomer = (PartnerDTO)this.settleCustomer.Clone();
            // Each detail line is cloned into the copy's own list, so the copy shares no line
            // objects with the source; a null source list leaves the copy's list empty.
            if (storageDetails != null)
            {
                foreach (MemberStorageDetailDTO item_storageDetails in storageDetails)
                {
                    newobj.storageDetails.Add((MemberStorageDetailDTO)item_storageDetails.Clone());
                }
            }
            // Each settlement line's Clone also deep-copies that line's MemberStorage when it is
            // set, so a line that points to a storage document brings a full copy of that document
            // with it.
            if (storageMutiSettleDetails != null)
            {
                foreach (MemberStorageMutiSettleDetailDTO item_storageMutiSettleDetails in storageMutiSettleDetails)
                {
                    newobj.storageMutiSettleDetails.Add((MemberStorageMutiSettleDetailDTO)item_storageMutiSettleDetails.Clone());
                }
            }
            // The change list and the dynamic keys are appended to the empty collections of the
            // new object.
            newobj.ChangedProperty.AddRange(this.ChangedProperty);
            newobj.DynamicPropertyKeys.AddRange(this.DynamicPropertyKeys);
            // Dynamic values keep the order of the keys copied above; ICloneable values are cloned
            // and other values are shared with the source.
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

            // The flag is restored last so that the copy records changes exactly when the source
            // does.
            newobj.RecordChange = this.RecordChange;
            return newobj;
        }

	}
}
