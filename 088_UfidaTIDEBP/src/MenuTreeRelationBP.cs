/*
 * Prepares a menu-tree relation and its function-auth and field-auth children before the base
 * entity class persists them. Create and Update stamp the children in the same way. Each child
 * gets the parent's MenuCode and the parent's ID as its foreign key. When an auth type is set, the
 * child's Name and Title are copied from that type's Code and Name. The tree ID is filled from
 * IdEap_MenuTree before the base call, so every value is in place when the base method saves;
 * Delete adds nothing and only delegates.
 */
namespace Ufida.T.IDE.BP {
    using Ufida.T.Util;
    using Ufida.T.Util.Common;
    using Ufida.T.Util.ExceptionEx;
    using Ufida.T.Util.FileServer;
    using Ufida.T.Util.Log;
    using Ufida.T.Util.Pagination;
    using Ufida.T.Util.Persist;
    using Ufida.T.Util.ZipUtility;
    using Ufida.T.AopBase;
    using Ufida.T.BAP.Base;
    using Ufida.T.BAP.BusinessApplication.Entity;
    using Ufida.T.EAP.Dal;
    using Ufida.T.EAP.Domains;
    using Ufida.T.EAP.Data;
    using Ufida.T.EAP.DTOPersistence;
    using Ufida.T.EAP.DTOPersister;
    using Ufida.T.EAP.QueryExt.DTO;
    using Ufida.T.EAP.QueryExt.Interface;
    using Ufida.T.EAP.Report.DTO;
    using Ufida.T.EAP.Report.Interface;
    using Ufida.T.EAP.Voucher.DTO;
    using Ufida.T.EAP.Voucher.Interface;
    using Ufida.T.EAP.Privilege.DTO;
    using Ufida.T.EAP.Privilege.Interface;
    using Ufida.T.EAP.Privilege.FormulaEngineering;
    using Ufida.T.EAP.Portal.DTO;
    using Ufida.T.EAP.Portal.Interface;
    using Ufida.T.SM.DTO;
    using Ufida.T.SM.Interface;
    using Ufida.T.EAP.DTO.Interface;
    using Ufida.T.EAP.MetaInfo;
    using Ufida.T.SM.DBServerOperator.Util;
    using Ufida.T.IDE.BE;
    using Ufida.T.IDE.Interface;

    public class MenuTreeRelationBP : BusinessEntityBpBase<MenuTreeRelationBE, MenuTreeRelationDTO>, IMenuTreeRelationService {
        public override void Create(MenuTreeRelationDTO dto) {
            // TreeID is taken from IdEap_MenuTree only when that ID is set and the Eap_MenuTree
            // object is absent; otherwise TreeID keeps whatever value the caller supplied.
            if (dto.IdEap_MenuTree !=null&&dto.Eap_MenuTree==null)
                dto.TreeID = dto.IdEap_MenuTree;
            if (dto.FunctionAuthDTOs != null && dto.FunctionAuthDTOs.Count > 0) {
                foreach (FunctionAuthDTO functionAuthDTO in dto.FunctionAuthDTOs) {
                    functionAuthDTO.MenuCode = dto.MenuCode;
                    if (functionAuthDTO.FunctionAuthType != null) {
                        // A child without an auth type keeps its own Name and Title.
                        functionAuthDTO.Name = functionAuthDTO.FunctionAuthType.Code;
                        functionAuthDTO.Title= functionAuthDTO.FunctionAuthType.Name;
                    }
                    // Links the child to its parent through dto.ID, so the parent's ID has to be
                    // assigned before this call for the link to point at the saved parent.
                    functionAuthDTO.IdEap_MenuTreeRelation = dto.ID;
                }
            }
            if (dto.FieldAuthDTOs != null && dto.FieldAuthDTOs.Count > 0) {
                foreach (FieldAuthDTO fieldAuthDTO in dto.FieldAuthDTOs) {
                    fieldAuthDTO.MenuCode = dto.MenuCode;
                    if (fieldAuthDTO.FieldAuthType != null)
                    {
                        fieldAuthDTO.Name = fieldAuthDTO.FieldAuthType.Code;
                        fieldAuthDTO.Title=fieldAuthDTO.FieldAuthType.Name;
                    }   
                    fieldAuthDTO.IdEap_MenuTreeRelation=dto.ID;
                }
            }
            base.Create(dto);
        }
        public override void Delete(MenuTreeRelationDTO dto) {
            base.Delete(dto);
        }
        public override void Update(MenuTreeRelationDTO dto) {
            // This is the same stamping as in Create; the children are changed in place on the DTO
            // that was passed in.
            if (dto.FunctionAuthDTOs != null && dto.FunctionAuthDTOs.Count > 0) {
                foreach (FunctionAuthDTO functionAuthDTO in dto.FunctionAuthDTOs) {
                    functionAuthDTO.MenuCode = dto.MenuCode;
                    if (functionAuthDTO.FunctionAuthType != null) {
                        functionAuthDTO.Name = functionAuthDTO.FunctionAuthType.Code;
                        functionAuthDTO.Title = functionAuthDTO.FunctionAuthType.Name;
                    }
                    functionAuthDTO.IdEap_MenuTreeRelation = dto.ID;
                  
                }
            }
            if (dto.FieldAuthDTOs != null && dto.FieldAuthDTOs.Count > 0) {
                foreach (FieldAuthDTO fieldAuthDTO in dto.FieldAuthDTOs) {
                    fieldAuthDTO.MenuCode = dto.MenuCode;
                    if (fieldAuthDTO.FieldAuthType != null) {
                        fieldAuthDTO.Name = fieldAuthDTO.FieldAuthType.Code;
                        fieldAuthDTO.Title = fieldAuthDTO.FieldAuthType.Name;
                    }
                    fieldAuthDTO.IdEap_MenuTreeRelation = dto.ID;
                }
            }
            // Unlike Create, Update copies IdEap_MenuTree into TreeID unconditionally, so a null
            // IdEap_MenuTree clears TreeID.
            dto.TreeID = dto.IdEap_MenuTree;
            base.Update(dto);
        }

    }
}
