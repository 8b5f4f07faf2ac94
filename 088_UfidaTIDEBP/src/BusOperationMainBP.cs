/*
 * Business service for operation groups tied to a menu. Before saving, it fills the group name and
 * child operations from the menu. Copying gives children fresh ids. Groups can also be generated
 * from DTO metadata or cloned from one menu to another.
 */
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.IDE.BE;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.MetaInfo;
using System.Collections;
using System.Collections.Generic;

namespace Ufida.T.IDE.BP
{
    /// <summary>
    /// 业务操作BP
    /// </summary>
    public class BusOperationMainBP : BusinessEntityBpBase<BusOperationMainBE, BusOperationMainDTO>, IBusOperationMainService
    {
        /// <summary>
        /// Only a non-empty IdMenu loads the menu and replaces Name with the menu's name; otherwise
        /// any Menu already on the DTO is left as it is.
        /// </summary>
        private void InitData(BusOperationMainDTO dto)
        {
            MenuBP menubp = new MenuBP();
            if (dto.IdMenu != null && !string.IsNullOrWhiteSpace(dto.IdMenu.ToString()))
            {
                dto.Menu = menubp.FindById(dto.IdMenu);
                dto.Name = dto.Menu.Name;
            }
            foreach (BusOperationDTO bodto in dto.BusOperationDTOs)
            {
                // Each child takes the parent's view type code as an int, the parent's ID, and the
                // menu code, or an empty code when no menu is set; a code that cannot convert to
                // int throws.
                bodto.ViewType = System.Convert.ToInt32(dto.ViewType.Code);
                bodto.SetFieldValue("Idbusoperationmain", dto.ID);
                bodto.Code = dto.Menu == null ? "" : dto.Menu.Code;
            }
        }

        public override void Create(BusOperationMainDTO dto)
        {
            InitData(dto);
            base.Create(dto);
        }

        public override void Update(BusOperationMainDTO dto)
        {
            InitData(dto);
            base.Update(dto);
        }
        public IList FindExportList()
        {
            return Be.FindList("", "");
        }

        public override BusOperationMainDTO Copy(BusOperationMainDTO dto)
        {
            BusOperationMainDTO newDto = base.Copy(dto);
            // Children get new ids and New status, so the copy does not reuse the source's child
            // ids.
            if (newDto.BusOperationDTOs != null)
            {
                foreach (BusOperationDTO bodto in newDto.BusOperationDTOs)
                {
                    bodto.ID = Ufida.T.EAP.Domains.ObjectID.NewObjectID();
                    bodto.Status = Ufida.T.EAP.Domains.DTOStatus.New;
                }
            }
            return newDto;
        }

        public List<BusOperationMainDTO> CreateByDtoInfo(DTOObjDTO dtoInfo)
        {
            // menucode and menutype must be present, since ToString is called on them;
            // archtypecode is optional and stays null when absent. BusOperationDTOOper does the
            // work, and its resulting list is returned.
            string code = dtoInfo.GetDynamicFieldValue("menucode").ToString();
            string menuType = dtoInfo.GetDynamicFieldValue("menutype").ToString();
            string archType = null;
            if (dtoInfo.GetDynamicFieldValue("archtypecode") != null)
                archType = dtoInfo.GetDynamicFieldValue("archtypecode").ToString();
            BusOperationDTOOper newbus = new BusOperationDTOOper(
                code, menuType, dtoInfo, archType);
            newbus.CreateByDtoInfo();
            
            return newbus.NewBusMainDtoLst;
        }//CreateByDtoInfo

        public bool Copy(ParamContext pc)
        {
            // Returns false when either menu is missing; otherwise true, even when the source menu
            // code matches no group.
            if (pc.SourceMenuDto == null || pc.Menudto == null)
                return false;

            string scode = pc.SourceMenuDto.Code;
            IList list = Be.FindList("", "code='" + (scode ?? string.Empty).Replace("'", "''") + "'");
            for (int i = 0; i < list.Count; i++)
            {
                BusOperationMainDTO newMain = list[i] as BusOperationMainDTO;
                newMain.ID = Ufida.T.EAP.Domains.ObjectID.NewObjectID();
                newMain.Status = Ufida.T.EAP.Domains.DTOStatus.New;
                newMain.Code = pc.Menudto.Code;
                newMain.Name = pc.Menudto.Name;
                newMain.IdMenu = pc.Menudto.ID.ToString();
                // The children are copied into a separate list first, because the collection is
                // cleared and refilled while they get new ids, New status and the new parent id.
                IList<BusOperationDTO> bodts = new List<BusOperationDTO>(newMain.BusOperationDTOs);
                newMain.BusOperationDTOs.Clear();
                for (int bodtIdx = 0; bodtIdx < bodts.Count; bodtIdx++)
                {
                    BusOperationDTO bodto = bodts[bodtIdx];
                    bodto.ID = Ufida.T.EAP.Domains.ObjectID.NewObjectID();
                    bodto.Status = Ufida.T.EAP.Domains.DTOStatus.New;
                    bodto.Idbusoperationmain = newMain.ID;
                    // Each cloned child records pc.Dtoobjdto's Name as its source key.
                    bodto.SourceKey = pc.Dtoobjdto.Name;
                    newMain.BusOperationDTOs.Add(bodto);
                }
                Be.Create(newMain);
            }

            return true;
        }
    }
}
