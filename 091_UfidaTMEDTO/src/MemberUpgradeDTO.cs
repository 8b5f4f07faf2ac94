using System;
namespace Ufida.T.ME.DTO{
	[Serializable]
	public class MemberUpgradeDTO : Ufida.T.EAP.Domains.DTO {
		private Ufida.T.EAP.Domains.EnumItem upgradeType;
		private string newCardCode;
		private string newCode;
		private string handPerson;
		private object idHandPerson;
		private string handPersonCode;
		private string memberTs;
		private object idnewMemberType;
		private Ufida.T.AA.DR.DTO.MemberTypeDTO newMemberType;
		private object idmember;
		private Ufida.T.AA.DR.DTO.MemberDTO member;

		public Ufida.T.EAP.Domains.EnumItem UpgradeType{
			get{
				return this.upgradeType;
			}
			set{
				this.upgradeType = value;
				this.ToChanged("upgradeType");
			}
			}
			
		public string NewCardCode{
			get{
				return this.newCardCode;
			}
			set{
				this.newCardCode = value;
				this.ToChanged("newCardCode");
			}
			}
			
		public string NewCode{
			get{
				return this.newCode;
			}
			set{
				this.newCode = value;
				this.ToChanged("newCode");
			}
			}
			
		public string HandPerson{
			get{
				return this.handPerson;
			}
			set{
				this.handPerson = value;
				this.ToChanged("handPerson");
			}
			}
			
		public object IdHandPerson{
			get{
				return this.idHandPerson;
			}
			set{
				this.idHandPerson = value;
				this.ToChanged("idHandPerson");
			}
			}
			
		public string HandPersonCode{
			get{
				return this.handPersonCode;
			}
			set{
				this.handPersonCode = value;
				this.ToChanged("handPersonCode");
			}
			}
			
		public string MemberTs{
			get{
				return this.memberTs;
			}
			set{
				this.memberTs = value;
				this.ToChanged("memberTs");
			}
			}
			
		public object IdnewMemberType{
			get{
				return this.idnewMemberType;
			}
			set{
				this.idnewMemberType = value;
				this.ToChanged("idnewMemberType");
			}
			}
			
		public Ufida.T.AA.DR.DTO.MemberTypeDTO NewMemberType{
			get{
				return this.newMemberType;
			}
			set{
				this.newMemberType = value;
				this.ToChanged("newMemberType");
			}
			}
			
		public object Idmember{
			get{
				return this.idmember;
			}
			set{
				this.idmember = value;
				this.ToChanged("idmember");
			}
			}
			
		public Ufida.T.AA.DR.DTO.MemberDTO Member{
			get{
				return this.member;
			}
			set{
				this.member = value;
				this.ToChanged("member");
			}
			}
			

		/// <summary>
		/// Builds a copy whose nested member and member-type objects are cloned one level down, not
		/// shared; strings, the EnumItem and the object-typed ids are copied by reference.
		/// </summary>
		public override object Clone() {
					
			MemberUpgradeDTO result = new MemberUpgradeDTO();
			// Change recording stays off while the copy is filled and is set back to the source's
			// setting at the end; the fields below are assigned directly, so the ToChanged calls
			// in the property setters never run for them.
			result.RecordChange = false;
			result.ID = this.ID;
			
			result.Name = this.Name;
			
			result.Code = this.Code;
			
			result.Ts = this.Ts;
			
			result.Updated = this.Updated;
			
			result.UpdatedBy = this.UpdatedBy;
				
			result.upgradeType = this.upgradeType;
			result.newCardCode = this.newCardCode;
			result.newCode = this.newCode;
			result.handPerson = this.handPerson;
			result.idHandPerson = this.idHandPerson;
			result.handPersonCode = this.handPersonCode;
			result.memberTs = this.memberTs;
			result.idnewMemberType = this.idnewMemberType;
			// Clone is called only on a non-null source, so a null nested member type stays null
			// in the copy.
			if (this.newMemberType != null)
				result.newMemberType = (Ufida.T.AA.DR.DTO.MemberTypeDTO)this.newMemberType.Clone();
			result.idmember = this.idmember;
			if (this.member != null)
				result.member = (Ufida.T.AA.DR.DTO.MemberDTO)this.member.Clone();
						
			// The copy gets the source's list of changed names as it stands, not a list built up
			// by the assignments above.
			result.ChangedProperty.AddRange(this.ChangedProperty);
			result.DynamicPropertyKeys.AddRange(this.DynamicPropertyKeys);
			// Values are appended in the source's order, as the keys are, so each value keeps its
			// position next to its key; a value that implements ICloneable is cloned, and any
			// other value is shared with the source.
			foreach(object obj in base.DynamicPropertyValues)
			{
				if(obj is ICloneable)
				{
					result.DynamicPropertyValues.Add(((ICloneable)obj).Clone());
				}
				else
				{
					result.DynamicPropertyValues.Add(obj);
				}
			}
			// Restores recording only after every copy step, so later setter calls on the copy
			// follow the source's setting.
			result.RecordChange = base.RecordChange;
			return result;
		}
	}
}
