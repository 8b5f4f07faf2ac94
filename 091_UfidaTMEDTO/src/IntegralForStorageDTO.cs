/*
 * Carries one document record: header values such as document number, accounting year and period,
 * voucher state, maker and auditor, a list of IntegralForStorageDetailDTO lines, and store and
 * customer links, each held both as an object id and as a DTO. Every property setter hands the
 * field name, the old value and the new value to the inherited ToChanged before storing. Clone
 * writes the private fields directly and builds a deep copy: child DTOs are cloned, plain values
 * and ids are copied, and the base change list and dynamic properties are carried over. No setter
 * checks its value, so empty strings, zero or negative numbers and default dates are stored as
 * given.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
namespace Ufida.T.ME.DTO {
    [Serializable]
    public class IntegralForStorageDTO : Ufida.T.EAP.Domains.DTO {
        /// <summary>
        /// Clone copies this value as is, without calling Clone on it; the same holds for
        /// VoucherState.
        /// </summary>
        private EnumItem postState;

        public EnumItem PostState {
            get { return postState; }
            set {
                // The old value is read before the field is overwritten; swapping these two lines
                // would pass the new value to ToChanged as both old and new.
                ToChanged("postState", postState, value);
                postState = value;
            }
        }

        private string docNo;

        public string DocNo {
            get { return docNo; }
            set {
                ToChanged("docNo", docNo, value);
                docNo = value;
            }
        }

        private string docClass;

        public string DocClass {
            get { return docClass; }
            set {
                ToChanged("docClass", docClass, value);
                docClass = value;
            }
        }

        /// <summary>
        /// Plain int with no range check, so 0 or negative values are accepted; AccountingYear
        /// behaves the same way.
        /// </summary>
        private int accountingPeriod;

        public int AccountingPeriod {
            get { return accountingPeriod; }
            set {
                ToChanged("accountingPeriod", accountingPeriod, value);
                accountingPeriod = value;
            }
        }

        private string docId;

        public string DocId {
            get { return docId; }
            set {
                ToChanged("docId", docId, value);
                docId = value;
            }
        }

        private int accountingYear;

        public int AccountingYear {
            get { return accountingYear; }
            set {
                ToChanged("accountingYear", accountingYear, value);
                accountingYear = value;
            }
        }

        private EnumItem voucherState;

        public EnumItem VoucherState {
            get { return voucherState; }
            set {
                ToChanged("voucherState", voucherState, value);
                voucherState = value;
            }
        }

        private string memo;

        public string Memo {
            get { return memo; }
            set {
                ToChanged("memo", memo, value);
                memo = value;
            }
        }

        /// <summary>
        /// DateTime is a value type, so an unset date reads as DateTime.MinValue rather than null;
        /// MadeDate, AuditedDate and CreatedTime behave the same way.
        /// </summary>
        private DateTime voucherDate;

        public DateTime VoucherDate {
            get { return voucherDate; }
            set {
                ToChanged("voucherDate", voucherDate, value);
                voucherDate = value;
            }
        }

        private DateTime madeDate;

        public DateTime MadeDate {
            get { return madeDate; }
            set {
                ToChanged("madeDate", madeDate, value);
                madeDate = value;
            }
        }

        private string maker;

        public string Maker {
            get { return maker; }
            set {
                ToChanged("maker", maker, value);
                maker = value;
            }
        }

        private string auditor;

        public string Auditor {
            get { return auditor; }
            set {
                ToChanged("auditor", auditor, value);
                auditor = value;
            }
        }

        private DateTime auditedDate;

        public DateTime AuditedDate {
            get { return auditedDate; }
            set {
                ToChanged("auditedDate", auditedDate, value);
                auditedDate = value;
            }
        }

        /// <summary>
        /// Typed as object, so it holds whatever key type the caller assigns; Clone copies the
        /// reference, so the clone and the source hold the same id object.
        /// </summary>
        private object makerId;

        public object MakerId {
            get { return makerId; }
            set {
                ToChanged("makerId", makerId, value);
                makerId = value;
            }
        }

        private object auditorId;

        public object AuditorId {
            get { return auditorId; }
            set {
                ToChanged("auditorId", auditorId, value);
                auditorId = value;
            }
        }

        private string reviser;

        public string Reviser {
            get { return reviser; }
            set {
                ToChanged("reviser", reviser, value);
                reviser = value;
            }
        }

        private bool isCarriedForwardOut;

        public bool IsCarriedForwardOut {
            get { return isCarriedForwardOut; }
            set {
                ToChanged("isCarriedForwardOut", isCarriedForwardOut, value);
                isCarriedForwardOut = value;
            }
        }

        private bool isCarriedForwardIn;

        public bool IsCarriedForwardIn {
            get { return isCarriedForwardIn; }
            set {
                ToChanged("isCarriedForwardIn", isCarriedForwardIn, value);
                isCarriedForwardIn = value;
            }
        }

        private bool isModifiedCode;

        public bool IsModifiedCode {
            get { return isModifiedCode; }
            set {
                ToChanged("isModifiedCode", isModifiedCode, value);
                isModifiedCode = value;
            }
        }

        private DateTime createdTime;

        public DateTime CreatedTime {
            get { return createdTime; }
            set {
                ToChanged("createdTime", createdTime, value);
                createdTime = value;
            }
        }

        private int sequenceNumber;

        public int SequenceNumber {
            get { return sequenceNumber; }
            set {
                ToChanged("sequenceNumber", sequenceNumber, value);
                sequenceNumber = value;
            }
        }

        /// <summary>
        /// Starts as an empty list, so the getter never returns null, and Clone relies on this when
        /// it adds cloned lines to the new object's list.
        /// </summary>
        private IList<IntegralForStorageDetailDTO> forStorageDetails = new List<IntegralForStorageDetailDTO> { };

        public IList<IntegralForStorageDetailDTO> ForStorageDetails {
            get { return forStorageDetails; }
            set {
                // A null assignment is ignored with no ToChanged call, which keeps the never-null
                // rule; to clear the lines, assign an empty list instead.
                if (null == value) { return; }
                ToChanged("forStorageDetails", forStorageDetails, value);
                // The caller's list is stored by reference, so later edits to that list show up
                // here without passing through ToChanged.
                forStorageDetails = value;
            }
        }

        /// <summary>
        /// Id of the store, kept apart from the Store DTO below; nothing links the two, so setting
        /// one leaves the other unchanged. Idcustomer and Customer follow the same rule.
        /// </summary>
        private object idstore;

        public object Idstore {
            get { return idstore; }
            set {
                ToChanged("idstore", idstore, value);
                idstore = value;
            }
        }

        private StoreDTO store;

        public StoreDTO Store {
            get { return store; }
            set {
                ToChanged("store", store, value);
                store = value;
            }
        }

        private object idcustomer;

        public object Idcustomer {
            get { return idcustomer; }
            set {
                ToChanged("idcustomer", idcustomer, value);
                idcustomer = value;
            }
        }

        private PartnerDTO customer;

        public PartnerDTO Customer {
            get { return customer; }
            set {
                ToChanged("customer", customer, value);
                customer = value;
            }
        }

        private int printCount;

        public int PrintCount {
            get { return printCount; }
            set {
                ToChanged("printCount", printCount, value);
                printCount = value;
            }
        }

        /// <summary>
        /// Editing a detail line, the store or the customer on the copy leaves the source
        /// untouched, because each is a separate clone; strings, EnumItem values and object ids are
        /// copied as they are.
        /// </summary>
        public override object Clone() {
            var v = new IntegralForStorageDTO();
            // Tracking is switched off on the new object before any base property is assigned, and
            // the source's flag is only restored at the end, so the ID through UpdatedBy
            // assignments run with RecordChange false.
            v.RecordChange = false;
            v.ID = this.ID;
            v.Name = this.Name;
            v.Code = this.Code;
            v.Ts = this.Ts;
            v.Updated = this.Updated;
            v.UpdatedBy = this.UpdatedBy;
            // From here on the private fields are written directly, bypassing the setters and
            // ToChanged.
            v.postState = this.postState;
            v.docNo = this.docNo;
            v.docClass = this.docClass;
            v.accountingPeriod = this.accountingPeriod;
            v.docId = this.docId;
            v.accountingYear = this.accountingYear;
            v.voucherState = this.voucherState;
            v.memo = this.memo;
            v.voucherDate = this.voucherDate;
            v.madeDate = this.madeDate;
            v.maker = this.maker;
            v.auditor = this.auditor;
            v.auditedDate = this.auditedDate;
            v.makerId = this.makerId;
            v.auditorId = this.auditorId;
            v.reviser = this.reviser;
            v.isCarriedForwardOut = this.isCarriedForwardOut;
            v.isCarriedForwardIn = this.isCarriedForwardIn;
            v.isModifiedCode = this.isModifiedCode;
            v.createdTime = this.createdTime;
            v.sequenceNumber = this.sequenceNumber;
			// Each detail is cloned into v's own list, which the field initializer created empty;
			// a source with no details gives the copy an empty list of its own, not a shared one.
			foreach (IntegralForStorageDetailDTO lv in this.forStorageDetails) {
				v.forStorageDetails.Add((IntegralForStorageDetailDTO)lv.Clone());
            }
            v.idstore = this.idstore;
            // A null store stays null on the copy; otherwise the copy gets a separate StoreDTO,
            // while idstore above is copied unchanged.
            if (null != this.store) {
                v.store = (StoreDTO)this.store.Clone();
            }
            v.idcustomer = this.idcustomer;
            if (null != this.customer) {
                v.customer = (PartnerDTO)this.customer.Clone();
            }
            v.printCount = this.printCount;
            // The source's recorded change names are copied, so a clone of an edited object still
            // lists those properties as changed.
            v.ChangedProperty.AddRange(this.ChangedProperty);
            v.DynamicPropertyKeys.AddRange(this.DynamicPropertyKeys);
            // Values that implement ICloneable are cloned and the rest are added as the same
            // reference; keys and values are appended in source order, so each value keeps the
            // same position as its key.
            foreach (object temp in this.DynamicPropertyValues) {
                if (temp is ICloneable) {
                    v.DynamicPropertyValues.Add(((ICloneable)temp).Clone());
                } else {
                    v.DynamicPropertyValues.Add(temp);
                }
            }
            // Restored last, so the copy tracks changes exactly when the source does.
            v.RecordChange = this.RecordChange;
            return v;
        }
    }
}
