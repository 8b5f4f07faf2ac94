/*
 * Links one setting record to one member type. Each row holds the parent setting and the member
 * type both as an object id and as a DTO, plus a creation time and a sequence number. Setters
 * report writes to the inherited ToChanged, and Clone copies the row with the member type cloned
 * and the parent kept by reference. The id and the DTO of each pair are separate fields, so
 * changing one leaves the other as it was.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.AA.DR.DTO;
namespace Ufida.T.ME.DTO {
    [Serializable]
    public class IntegralSteadCashSettingMemberTypeDTO : Ufida.T.EAP.Domains.DTO {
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
        /// Object-typed id of the parent setting; Clone copies it as the same object.
        /// </summary>
        private object idintegralSteadCashSettingDTO;

        public object IdintegralSteadCashSettingDTO {
            get { return idintegralSteadCashSettingDTO; }
            set {
                ToChanged("idintegralSteadCashSettingDTO", idintegralSteadCashSettingDTO, value);
                idintegralSteadCashSettingDTO = value;
            }
        }

        private object idmemberType;

        public object IdmemberType {
            get { return idmemberType; }
            set {
                ToChanged("idmemberType", idmemberType, value);
                idmemberType = value;
            }
        }

        /// <summary>
        /// The parent's MemberTypes setter does not touch its rows, so a row added to that list
        /// keeps whatever value was assigned here.
        /// </summary>
        private IntegralSteadCashSettingDTO integralSteadCashSetting;

        public IntegralSteadCashSettingDTO IntegralSteadCashSetting {
            get { return integralSteadCashSetting; }
            set {
                ToChanged("integralSteadCashSetting", integralSteadCashSetting, value);
                integralSteadCashSetting = value;
            }
        }

        private MemberTypeDTO memberType;

        public MemberTypeDTO MemberType {
            get { return memberType; }
            set {
                ToChanged("memberType", memberType, value);
                memberType = value;
            }
        }

        /// <summary>
        /// Deep copy. The ids are copied as values, the member type is cloned only when it is
        /// non-null, and the parent setting is shared.
        /// </summary>
        public override object Clone() {
            var v = new IntegralSteadCashSettingMemberTypeDTO();
            v.RecordChange = false;
            v.ID = this.ID;
            v.Name = this.Name;
            v.Code = this.Code;
            v.Ts = this.Ts;
            v.Updated = this.Updated;
            v.UpdatedBy = this.UpdatedBy;
            v.createdTime = this.createdTime;
            v.sequenceNumber = this.sequenceNumber;
            v.idintegralSteadCashSettingDTO = this.idintegralSteadCashSettingDTO;
            v.idmemberType = this.idmemberType;
            // The parent setting object is shared rather than cloned.
            if (null != this.integralSteadCashSetting) {
                v.integralSteadCashSetting = this.integralSteadCashSetting;
            }
            // A null member type stays null on the copy; a non-null one is cloned, so the copy and
            // the source never share one MemberTypeDTO.
            if (null != this.memberType) {
                v.memberType = (MemberTypeDTO)this.memberType.Clone();
            }
            v.ChangedProperty.AddRange(this.ChangedProperty);
            v.DynamicPropertyKeys.AddRange(this.DynamicPropertyKeys);
            // Dynamic values that do not implement ICloneable end up shared between the source and
            // the copy.
            foreach (object temp in this.DynamicPropertyValues) {
                if (temp is ICloneable) {
                    v.DynamicPropertyValues.Add(((ICloneable)temp).Clone());
                } else {
                    v.DynamicPropertyValues.Add(temp);
                }
            }
            // Restores the source's tracking flag after all copying is done.
            v.RecordChange = this.RecordChange;
            return v;
        }
    }
}
