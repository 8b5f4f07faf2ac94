/*
 * Holds one setting record: an int and decimal amounts, a member type string, a begin and end
 * date, carry-forward flags, a sequence number and a list of IntegralSteadCashSettingMemberTypeDTO
 * rows. Each setter reports its write to the inherited ToChanged before storing. Clone makes a
 * deep copy in which every member type row is cloned through its own Clone. No value is checked,
 * so a negative amount or an end date earlier than the begin date is stored as given.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.AA.DR.DTO;
namespace Ufida.T.ME.DTO {
    [Serializable]
    public class IntegralSteadCashSettingDTO : Ufida.T.EAP.Domains.DTO {
        private int perMIntegral;

        public int PerMIntegral {
            get { return perMIntegral; }
            set {
                ToChanged("perMIntegral", perMIntegral, value);
                perMIntegral = value;
            }
        }

        /// <summary>
        /// Held as a decimal while PerMIntegral is an int; this class stores both and computes
        /// nothing from them.
        /// </summary>
        private decimal steadNYuan;

        public decimal SteadNYuan {
            get { return steadNYuan; }
            set {
                ToChanged("steadNYuan", steadNYuan, value);
                steadNYuan = value;
            }
        }

        /// <summary>
        /// A plain string, separate from the MemberTypes list below; nothing keeps the two in step.
        /// </summary>
        private string memberType;

        public string MemberType {
            get { return memberType; }
            set {
                ToChanged("memberType", memberType, value);
                memberType = value;
            }
        }

        private int minSteadCashIntegral;

        public int MinSteadCashIntegral {
            get { return minSteadCashIntegral; }
            set {
                ToChanged("minSteadCashIntegral", minSteadCashIntegral, value);
                minSteadCashIntegral = value;
            }
        }

        private decimal topSteadCashScale;

        public decimal TopSteadCashScale {
            get { return topSteadCashScale; }
            set {
                ToChanged("topSteadCashScale", topSteadCashScale, value);
                topSteadCashScale = value;
            }
        }

        /// <summary>
        /// Reads DateTime.MinValue when never set, and no check orders it against SteadCashEndDate.
        /// </summary>
        private DateTime steadCashBeginDate;

        public DateTime SteadCashBeginDate {
            get { return steadCashBeginDate; }
            set {
                ToChanged("steadCashBeginDate", steadCashBeginDate, value);
                steadCashBeginDate = value;
            }
        }

        private DateTime steadCashEndDate;

        public DateTime SteadCashEndDate {
            get { return steadCashEndDate; }
            set {
                ToChanged("steadCashEndDate", steadCashEndDate, value);
                steadCashEndDate = value;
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

        private int sequenceNumber;

        public int SequenceNumber {
            get { return sequenceNumber; }
            set {
                ToChanged("sequenceNumber", sequenceNumber, value);
                sequenceNumber = value;
            }
        }

        /// <summary>
        /// Initialised empty, so the list is never null; the setter below ignores null.
        /// </summary>
        private IList<IntegralSteadCashSettingMemberTypeDTO> memberTypes = new List<IntegralSteadCashSettingMemberTypeDTO> { };

        public IList<IntegralSteadCashSettingMemberTypeDTO> MemberTypes {
            get { return memberTypes; }
            set {
                // Ignoring null also skips ToChanged, so assigning null leaves the list as it was
                // and makes no ToChanged call.
                if (null == value) { return; }
                ToChanged("memberTypes", memberTypes, value);
                memberTypes = value;
            }
        }

        public override object Clone() {
            var v = new IntegralSteadCashSettingDTO();
            v.RecordChange = false;
            v.ID = this.ID;
            v.Name = this.Name;
            v.Code = this.Code;
            v.Ts = this.Ts;
            v.Updated = this.Updated;
            v.UpdatedBy = this.UpdatedBy;
            v.perMIntegral = this.perMIntegral;
            v.steadNYuan = this.steadNYuan;
            v.memberType = this.memberType;
            v.minSteadCashIntegral = this.minSteadCashIntegral;
            v.topSteadCashScale = this.topSteadCashScale;
            v.steadCashBeginDate = this.steadCashBeginDate;
            v.steadCashEndDate = this.steadCashEndDate;
            v.isCarriedForwardOut = this.isCarriedForwardOut;
            v.isCarriedForwardIn = this.isCarriedForwardIn;
            v.sequenceNumber = this.sequenceNumber;
			// Each row's Clone keeps the parent reference it already had, so the cloned rows in v
			// still point at this original setting, not at v.
			foreach (IntegralSteadCashSettingMemberTypeDTO lv in this.memberTypes) {
				v.memberTypes.Add((IntegralSteadCashSettingMemberTypeDTO)lv.Clone());
            }
            v.ChangedProperty.AddRange(this.ChangedProperty);
            v.DynamicPropertyKeys.AddRange(this.DynamicPropertyKeys);
            // ICloneable values are cloned and the rest are shared, so a mutable dynamic value
            // that is not ICloneable changes on both objects at once.
            foreach (object temp in this.DynamicPropertyValues) {
                if (temp is ICloneable) {
                    v.DynamicPropertyValues.Add(((ICloneable)temp).Clone());
                } else {
                    v.DynamicPropertyValues.Add(temp);
                }
            }
            // Set last; until here v had RecordChange false.
            v.RecordChange = this.RecordChange;
            return v;
        }
    }
}
