/*
 * Holds one detail record: nullable decimal amounts, a storage type, a details string, a creation
 * time, a sequence number and four linked objects, each kept both as an object id and as a DTO.
 * Each setter hands the field name, the old value and the new value to the inherited ToChanged
 * before storing. Clone builds a deep copy in which every non-null linked DTO is cloned, while
 * ids, amounts, strings and the storage type are copied as is. No amount is checked, so negative
 * or null values are stored as given.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.AA.DR.DTO;
namespace Ufida.T.ME.DTO {
    [Serializable]
    public class MemberStorageDetailDTO : Ufida.T.EAP.Domains.DTO {
        //decimal? 可为空类型
        private decimal? totalStorageAmount = null;

        public decimal? TotalStorageAmount {
            get { return totalStorageAmount; }
            set {
                // ToChanged receives decimal? values, so the first change from unset to 0 passes
                // null as the old value.
                ToChanged("totalStorageAmount", totalStorageAmount, value);
                totalStorageAmount = value;
            }
        }

        private decimal? balanceTotalStorage = null;

        public decimal? BalanceTotalStorage {
            get { return balanceTotalStorage; }
            set {
                ToChanged("balanceTotalStorage", balanceTotalStorage, value);
                balanceTotalStorage = value;
            }
        }

        private decimal? thisStorageAmount = null;

        public decimal? ThisStorageAmount {
            get { return thisStorageAmount; }
            set {
                ToChanged("thisStorageAmount", thisStorageAmount, value);
                thisStorageAmount = value;
            }
        }

        private decimal? thisPresentAmount = null;

        public decimal? ThisPresentAmount {
            get { return thisPresentAmount; }
            set {
                ToChanged("thisPresentAmount", thisPresentAmount, value);
                thisPresentAmount = value;
            }
        }

        private decimal? thisValidStorageAmount = null;

        public decimal? ThisValidStorageAmount {
            get { return thisValidStorageAmount; }
            set {
                ToChanged("thisValidStorageAmount", thisValidStorageAmount, value);
                thisValidStorageAmount = value;
            }
        }

        /// <summary>
        /// Clone copies this value as is, without calling Clone on it.
        /// </summary>
        private EnumItem storageType;

        public EnumItem StorageType {
            get { return storageType; }
            set {
                ToChanged("storageType", storageType, value);
                storageType = value;
            }
        }

        private decimal? fullAmount = null;

        public decimal? FullAmount {
            get { return fullAmount; }
            set {
                ToChanged("fullAmount", fullAmount, value);
                fullAmount = value;
            }
        }

        private decimal? afterBalanceStorage = null;

        public decimal? AfterBalanceStorage {
            get { return afterBalanceStorage; }
            set {
                ToChanged("afterBalanceStorage", afterBalanceStorage, value);
                afterBalanceStorage = value;
            }
        }

        /// <summary>
        /// Free-form string; nothing ties its content to the amount fields.
        /// </summary>
        private string storageDetails;

        public string StorageDetails {
            get { return storageDetails; }
            set {
                ToChanged("storageDetails", storageDetails, value);
                storageDetails = value;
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
        /// Object-typed id kept apart from Member; setting one leaves the other unchanged, so the
        /// caller has to keep the pair consistent.
        /// </summary>
        private object idmember;

        public object Idmember {
            get { return idmember; }
            set {
                ToChanged("idmember", idmember, value);
                idmember = value;
            }
        }

        private MemberDTO member;

        public MemberDTO Member {
            get { return member; }
            set {
                ToChanged("member", member, value);
                member = value;
            }
        }

        private object idmemberStorageDTO;

        public object IdmemberStorageDTO {
            get { return idmemberStorageDTO; }
            set {
                ToChanged("idmemberStorageDTO", idmemberStorageDTO, value);
                idmemberStorageDTO = value;
            }
        }

        /// <summary>
        /// Clone clones this parent DTO, so the copy does not share it with the source.
        /// </summary>
        private MemberStorageDTO memberStorage;

        public MemberStorageDTO MemberStorage {
            get { return memberStorage; }
            set {
                ToChanged("memberStorage", memberStorage, value);
                memberStorage = value;
            }
        }
        private object idmemberType;

        public object IdmemberType
        {
            get { return idmemberType; }
            set
            {
                ToChanged("idmemberType", idmemberType, value);
                idmemberType = value;
            }
        }

        private MemberTypeDTO memberType;

        public MemberTypeDTO MemberType
        {
            get { return memberType; }
            set
            {
                ToChanged("memberType", memberType, value);
                memberType = value;
            }
        }

        /// <summary>
        /// A second member type pair, separate from IdmemberType and MemberType; Clone handles both
        /// pairs the same way.
        /// </summary>
        private object idmemberTypeBefore;

        public object IdmemberTypeBefore
        {
            get { return idmemberTypeBefore; }
            set
            {
                ToChanged("idmemberTypeBefore", idmemberTypeBefore, value);
                idmemberTypeBefore = value;
            }
        }

        private MemberTypeDTO memberTypeBefore;

        public MemberTypeDTO MemberTypeBefore
        {
            get { return memberTypeBefore; }
            set
            {
                ToChanged("memberTypeBefore", memberTypeBefore, value);
                memberTypeBefore = value;
            }
        }

        /// <summary>
        /// Member, parent storage and both member types are cloned only when non-null, and a null
        /// link stays null on the copy.
        /// </summary>
        public override object Clone() {
            var v = new MemberStorageDetailDTO();
            // Tracking is off on the new object while the base values are assigned and is set to
            // the source's flag only at the end.
            v.RecordChange = false;
            v.ID = this.ID;
            v.Name = this.Name;
            v.Code = this.Code;
            v.Ts = this.Ts;
            v.Updated = this.Updated;
            v.UpdatedBy = this.UpdatedBy;
            // Nullable amounts are copied by value, so null stays null and later changes on either
            // object do not reach the other.
            v.totalStorageAmount = this.totalStorageAmount;
            v.balanceTotalStorage = this.balanceTotalStorage;
            v.thisStorageAmount = this.thisStorageAmount;
            v.thisPresentAmount = this.thisPresentAmount;
            v.thisValidStorageAmount = this.thisValidStorageAmount;
            v.fullAmount = this.fullAmount;
            v.afterBalanceStorage = this.afterBalanceStorage;
            v.storageDetails = this.storageDetails;
            v.createdTime = this.createdTime;
            v.sequenceNumber = this.sequenceNumber;
            v.idmember = this.idmember;
            if (null != this.member) {
                v.member = (MemberDTO)this.member.Clone();
            }
            v.idmemberStorageDTO = this.idmemberStorageDTO;
            if (null != this.memberStorage) {
                v.memberStorage = (MemberStorageDTO)this.memberStorage.Clone();
            }
            v.idmemberType = this.idmemberType;
            if (null != this.memberType)
            {
                v.memberType = (MemberTypeDTO)this.memberType.Clone();
            }
            // Copied after the linked DTOs; the order does not matter here, because each field is
            // written directly and on its own.
            v.storageType = this.storageType;
            v.idmemberTypeBefore = this.idmemberTypeBefore;
            if (null != this.memberTypeBefore) v.memberTypeBefore = (MemberTypeDTO)this.memberTypeBefore.Clone();

            // The source's change names come across unchanged, so the copy reports the same edited
            // properties.
            v.ChangedProperty.AddRange(this.ChangedProperty);
            v.DynamicPropertyKeys.AddRange(this.DynamicPropertyKeys);
            // ICloneable values are cloned, and all others are shared between the copy and the
            // source.
            foreach (object temp in this.DynamicPropertyValues) {
                if (temp is ICloneable) {
                    v.DynamicPropertyValues.Add(((ICloneable)temp).Clone());
                } else {
                    v.DynamicPropertyValues.Add(temp);
                }
            }
            // Restores the source's tracking flag as the last step.
            v.RecordChange = this.RecordChange;
            return v;
        }
    }
}
