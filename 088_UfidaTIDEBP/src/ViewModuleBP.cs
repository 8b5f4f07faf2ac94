/*
 * Reads view-module rows and creates new view modules. FindTableByParent builds a query on the
 * eap_viewmodule table, optionally filtered by a parent package code. CreateByDtoInfo assembles a
 * new ViewModuleDTO holding two child view parameters, each tied to an enum item looked up by key,
 * and passes it to the inherited Create.
 */
using System.Linq;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.IDE.BE;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DTO;

using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Utils;
using Ufida.T.EAP.DTOPersister;
using Ufida.T.BAP.Base;
using Ufida.T.SM.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.EAP.DBLayer;
using Ufida.T.SM;


namespace Ufida.T.IDE.BP
{
    public class ViewModuleBP : BusinessEntityBpBase<ViewModuleBE, ViewModuleDTO>, IViewModuleService
    {
        public UFTable FindTableByParent(string selectedFields, string parentCode)
        {
            string SQL = "";

            DBSession dbSession = DBSessionFactory.getDBSession();
            // A null or empty parentCode gives the always-true filter " 1=1 ", so every row is
            // returned; otherwise rows are matched on idpackage through a bound parameter.
            if (string.IsNullOrEmpty(parentCode))
                SQL = " 1=1 ";
            else
            {
                SQL = "idpackage=@parentcode";
                dbSession.addParamenter("parentcode", parentCode);
            }

            // A null or empty selectedFields becomes "*". Example: fields "id,name" with
            // parentCode "P1" give "select id,name from eap_viewmodule where idpackage=@parentcode
            // order by [name]".
            return dbSession.findTable(string.Format("select {0} from {1} where {2} order by [name]", string.IsNullOrEmpty(selectedFields) ? "*" : selectedFields, "eap_viewmodule", SQL));
        }


        public void CreateByDtoInfo(DTOObjDTO dtoinfo)
        {

            IEnumService service = ServiceFactory.getService(typeof(IEnumService)) as IEnumService;
            
            ViewModuleDTO vmDTO=new ViewModuleDTO();
            vmDTO.ID = ObjectID.NewObjectID();
            vmDTO.Code = dtoinfo.Code;
            // Name is filled from the DTO's Code as well, so the new module's code and name start
            // equal.
            vmDTO.Name = dtoinfo.Code;
            vmDTO.Status = DTOStatus.New;

            ViewParameterDTO viewparameterID1 = new ViewParameterDTO();
            viewparameterID1.ID = ObjectID.NewObjectID();
            // ParentID takes the module's freshly generated ID, which is why vmDTO.ID must be
            // assigned before the parameters are built.
            viewparameterID1.ParentID = vmDTO.ID;
            viewparameterID1.Status = DTOStatus.New;
            viewparameterID1.Name = "ColumnSetName";
            EnumItem ei1 = service.getEnumItem("9CB1E186-281E-4122-A215-C879A9A98D7C");
            viewparameterID1.ParameterCode = ei1;

            vmDTO.ViewParameterDTOs.Add(viewparameterID1);

            ViewParameterDTO viewparameterID = new ViewParameterDTO();
            viewparameterID.ID = ObjectID.NewObjectID();
            viewparameterID.ParentID = vmDTO.ID;
            viewparameterID.Status = DTOStatus.New;
            viewparameterID.Name = "searchName";
            EnumItem ei2 = service.getEnumItem("5A1D58AD-3462-49B8-897D-E335F9BBB1AD");
            viewparameterID.ParameterCode = ei2;

            vmDTO.ViewParameterDTOs.Add(viewparameterID);

            // The module is handed to the inherited Create with both parameters already in its
            // ViewParameterDTOs collection, all marked New.
            this.Create(vmDTO);
        }

    }
}
