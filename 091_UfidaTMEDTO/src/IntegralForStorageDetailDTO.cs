/*
 * Copies a detail row of a points-to-stored-value document, including its change list and dynamic
 * properties.
 */
using System;
using Ufida.T.EAP.Domains;
namespace Ufida.T.ME.DTO {
    /// <summary>
    /// One row of a points-to-stored-value document (IntegralForStorageDTO.ForStorageDetails).
    /// </summary>
    [Serializable]
    public class IntegralForStorageDetailDTO : Ufida.T.EAP.Domains.DTO {
        /// <summary>
        /// Copy of the row, made the way its siblings make theirs.
        /// </summary>
        public override object Clone() {
            var v = new IntegralForStorageDetailDTO();
            // Change recording is turned off while the fields are set and restored to the source's
            // setting at the end. The source's change list is copied as it is.
            v.RecordChange = false;
            v.ID = this.ID;
            v.Name = this.Name;
            v.Code = this.Code;
            v.Ts = this.Ts;
            v.Updated = this.Updated;
            v.UpdatedBy = this.UpdatedBy;
            v.ChangedProperty.AddRange(this.ChangedProperty);
            v.DynamicPropertyKeys.AddRange(this.DynamicPropertyKeys);
            // Values that implement ICloneable are cloned; any other value is added as is, so a
            // reference-type value is shared with the source.
            foreach (object temp in this.DynamicPropertyValues) {
                if (temp is ICloneable) {
                    v.DynamicPropertyValues.Add(((ICloneable)temp).Clone());
                } else {
                    v.DynamicPropertyValues.Add(temp);
                }
            }
            v.RecordChange = this.RecordChange;
            return v;
        }
    }
}
