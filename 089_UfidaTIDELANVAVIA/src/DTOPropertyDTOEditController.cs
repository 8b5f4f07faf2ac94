/*
 * Backs the card that edits one property of a DTO object, and the list is limited to the parent
 * IdDTO sent with the request. For display, SetDTO fills in the parent id and enum details and
 * turns a stored related-property Name into its Title. Before Create, Update or Delete,
 * BeforeOperate validates the property against its siblings, turns that Title back into a Name,
 * copies the enum codes into DefineLevel and Type, and clears relation fields that do not apply.
 * Each write then goes to a service call that receives both the parent DTO object and the
 * property, and whose name covers the table column as well.
 */
using System;
using System.Collections.Generic;
using Ufida.T.BAP.Web.BaseInfo.Card;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.MetaPackage.DTO;

namespace Ufida.T.IDE.LANVAVIA
{
    /* 功能：DTO对象的DTO类型编辑类
     * 
     * */

    [ClientObject("Ufida.T.IDE.Client.DTOPropertyDTOEdit")]
    public class DTOPropertyDTOEditController : BaseInfoCardController<IDTOPropertyService, DTOPropertyDTO>
    {
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            // Adds DTOPropertyDTOEdit.js after the scripts the base class registers.
            this.AddJsFile(this.ControllerConfigFolder + "../Js/DTOPropertyDTOEdit.js");
        }

        protected override void SetToolbarState()
        {
        }

        protected override void SetVoucherState()
        {
        }

        protected override void SetVoucherControlState()
        {
            // DefineLevelEmu becomes read-only when the request carries an ID or the action is
            // navigation, Save or Update, so an existing property's define level is locked.
            LabelControlInfo defineLevelControlInfo = VoucherInfo.FindLabelControl("DefineLevelEmu");
            if (this.AjaxActionContext.RequestData.ContainsKey("ID")||this.Action=="NextPage"||
                this.Action=="PrevPage"||this.Action=="Save"||this.Action=="Update"||this.Action=="LastPage")
            {
                defineLevelControlInfo.SetFieldValue("ReadOnly", true);
            }
            if (this.AjaxActionContext.RequestData.ContainsKey("PostSaveAction"))
            {
                // This check runs after the read-only one, so a post-save Add unlocks the field
                // again for the next new record even when the action is Save.
                if(this.AjaxActionContext.RequestData["PostSaveAction"].ToString()=="Add")
                {
                    defineLevelControlInfo.SetFieldValue("ReadOnly", false);
                }
            }
        }

        protected override void RegisterClientEvent()
        {
            base.RegisterClientEvent();
            LabelControlInfo typeControlInfo = VoucherInfo.FindLabelControl("Typeemu");

            // Removes ID, Double, Byte, Bytes, TimeStamp and DTOCollection from the type dropdown,
            // so none of them can be chosen on this card.
            typeControlInfo.DropDownWhere = "code not in ('ID','Double','Byte','Bytes','TimeStamp','DTOCollection')";

            VoucherInfo.OnRefChanged = "OnRefChangedHander";
        }

        protected override void InitAjaxProcess(System.Collections.Generic.Dictionary<string, object> data)
        {
            base.InitAjaxProcess(data);
            if (data.ContainsKey("IdDTO"))
            {
                // When the request names a parent DTO, SearchSql limits records to that IdDto,
                // with single quotes doubled for the SQL literal.
                this.SearchSql = "IdDto='" + data["IdDTO"].ToString().Replace("'", "''") + "'";
            }
        }

        public override DTOPropertyDTO GetInstance(object args)
        {
            DTOPropertyDTO dtoPropertyDto=base.GetInstance(args);
            // Only a fresh instance, built with null args, gets the defaults. A loaded instance is
            // returned as the base built it.
            if (args == null)
            {
                InitDTO(dtoPropertyDto);
            }
            return dtoPropertyDto;
        }

        private void InitDTO(DTOPropertyDTO dto)
        {
            // A new property starts with empty code and default value, zero custom flags, status
            // New and a field length of 50.
            dto.Code = string.Empty;
            dto.CreatedTime = DateTime.Now;
            dto.Custom_public = 0;
            dto.Custom_use = 0;
            dto.DefaultValue = string.Empty;
            dto.Status = DTOStatus.New;
            dto.FieldLength = 50;
        }

        public override void Create(DTOPropertyDTO dto)
        {
            // The parent is loaded first because BeforeOperate checks the property against its
            // siblings and the service call receives both objects.
            DTOObjDTO dto1 = FindDtoObj(dto.IdDTO);
            BeforeOperate(dto1,dto);
            CurrentService.CreateDTOAndTableColumn(dto1,dto);
        }

        private void BeforeOperate(DTOObjDTO mainDto,DTOPropertyDTO dto)
        {
            // Validation runs before any field is changed, so a failing check leaves dto
            // untouched.
            CheckDTO(mainDto,dto);
            // DefineLevelEmu's Code must be a number from 0 to 255, for example "1" gives byte 1,
            // or byte.Parse throws.
            dto.DefineLevel = byte.Parse(dto.DefineLevelEmu.Code);
            dto.Type = dto.Typeemu.Code;
            dto.FieldName = dto.Name;
            if (dto.Type == "Enum")
            {
                if (dto.IdEnum == null || string.IsNullOrEmpty(dto.IdEnum.ToString()))
                {
                    // When IdEnum is empty it takes the selected EnumDTO's ID. CheckDTO has
                    // already required that one of the two is set.
                    dto.IdEnum = dto.EnumDTO.ID;
                }
            }
            else if (dto.Type == "DTO")
            {
                dto.RelationType = "关联关系";
                // An empty ToProperty means the related property was picked by reference, so its
                // Name is fetched through the idtoproperty id. Otherwise ToProperty holds the
                // Title that SetDTO showed and is mapped back to the Name on the target DTO. If no
                // property matches, the typed text stays.
                if (string.IsNullOrEmpty(dto.ToProperty))
                    dto.ToProperty = CurrentService.FindById(dto.GetDynamicFieldValue("idtoproperty")).Name;
                else
                {
                    int count = 0;
                    DTOPropertyDTO propertyDto = CurrentService.FindFirst(ref count, new DTOPropertyDTO(), "IDDto='" + dto.IdToDTO + "' and Title='" + dto.ToProperty.Replace("'", "''") + "'", 0);
                    if (propertyDto != null)
                        dto.ToProperty = propertyDto.Name;
                }
            }
            else
            {
                // Any other type clears all enum and relation fields, so changing a property away
                // from Enum or DTO drops those links.
                dto.ToProperty = string.Empty;
                dto.ToDTO = null;
                dto.IdToDTO = null;
                dto.IdEnum = null;
                dto.EnumDTO = null;
                dto.RelationType = string.Empty;
            }
        }

        private void CheckDTO(DTOObjDTO mainDto,DTOPropertyDTO dto)
        {
            // Enum requires IdEnum or an EnumDTO. DTO requires a target IdToDTO and either a
            // ToProperty or an idtoproperty value.
            if (dto.Typeemu.Code == "Enum")
            {
                if ((dto.IdEnum == null || string.IsNullOrEmpty(dto.IdEnum.ToString())) && dto.EnumDTO == null)
                    throw new Exception("请设置“可枚举项”得值");
            }
            else if (dto.Typeemu.Code == "DTO")
            {
                if (dto.IdToDTO == null)
                    throw new Exception("请设置“选择实体”的值");
             
                if (string.IsNullOrEmpty(dto.ToProperty))
                {
                    if (dto.GetDynamicFieldValue("idtoproperty") == null)
                    throw new Exception("请设置“关联字段”的值");
                }
            }


            // The property's own row is skipped by ID so an update does not clash with itself.
            // Name clashes ignore case, and Title clashes count only against siblings with a
            // non-empty title.
            foreach(DTOPropertyDTO subDto in mainDto.DTOPropertyDTOs)
            {
                if (subDto.ID.Equals(dto.ID))
                    continue;
                if (subDto.Name.Equals(dto.Name,StringComparison.CurrentCultureIgnoreCase))
                    throw new Exception("已有重名的字段名称，请重新设置字段名称");
                if (!string.IsNullOrEmpty(subDto.Title) && subDto.Title.Equals(dto.Title,StringComparison.CurrentCultureIgnoreCase))
                    throw new Exception("已有重名的字段标题，请重新设置字段标题");
            }
        }


        public override void SetDTO(DTOPropertyDTO dto)
        {
            if (this.AjaxActionContext.RequestData.ContainsKey("IdDTO"))
            {
                // The parent id from the request replaces the one on the loaded record.
                dto.IdDTO = (this.AjaxActionContext.RequestData)["IdDTO"];
            }
            if(dto.Type=="Enum")
            {
                IEnumService enumService = ServiceFactory.getService(typeof(IEnumService)) as IEnumService;
                // Rebuilds EnumDTO from the enum referenced by IdEnum, copying its id, name and
                // title.
                EnumObj enumObj = enumService.getEnum(dto.IdEnum.ToString());
                dto.EnumDTO = new Eap_EnumDTO();
                dto.EnumDTO.ID =enumObj.Id;
                dto.EnumDTO.Name =  enumObj.Name;
                dto.EnumDTO.Title = enumObj.Title;
            }
            if (dto.Type == "DTO" && !string.IsNullOrEmpty(dto.ToProperty))//关联字段
            {
                int count=0;
               // Looks up the related property by Name on the target DTO and shows its Title in
               // its place, which BeforeOperate reverses on save. If none is found, the Name
               // stays.
               DTOPropertyDTO propertyDto= CurrentService.FindFirst(ref count,new DTOPropertyDTO(), "IDDto='" + dto.ToDTO.ID + "' and Name='"+dto.ToProperty.Replace("'", "''")+"'", 0);
               if (propertyDto != null)
               {
                   dto.ToProperty = propertyDto.Title;
               }
            }
            base.SetDTO(dto);
        }

        public override void Update(DTOPropertyDTO dto)
        {
            DTOObjDTO dto1 = FindDtoObj(dto.IdDTO);
            BeforeOperate(dto1, dto);
            CurrentService.UpdateDTOAndTableColumn(dto1, dto);
        }

        public override void Delete(DTOPropertyDTO dto)
        {
            DTOObjDTO dto1 = FindDtoObj(dto.IdDTO);
            // Delete goes through the same validation and normalising as Create and Update, so an
            // Enum or DTO property still needs its links set before it can be deleted.
            BeforeOperate(dto1, dto);
            CurrentService.DeleteDtoAndTableColumn(dto1,dto);
        }

        private DTOObjDTO FindDtoObj(object id)
        {
            IDTOObjService dtoObjService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IDTOObjService)) as IDTOObjService;
            // Create, Update and Delete all use this to load the parent before calling
            // BeforeOperate.
            return dtoObjService.FindByIdNoAuth(id);
        }
        
    }
}
