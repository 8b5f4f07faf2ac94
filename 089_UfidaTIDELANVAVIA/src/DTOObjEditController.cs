/*
 * Drives the card page for editing a DTO object. It loads the client script, lays out the voucher
 * grid and wires it to client handlers by name. GetInstance asks the service for a new object,
 * links it to the package whose ID arrives as the argument, and then seeds seven standard property
 * rows. Ajax data under "NodeValue" is stored in InitArgument before the base processing runs.
 * When the account option AllowCustomerDevelop is on, a record with TFlag 1 makes the voucher
 * read-only. Two Ajax methods fetch a package by ID and hand code generation to DTOCreateCode.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Ufida.T.BAP.Web.BaseInfo.Card;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.AppBase;
using Ufida.T.EAP.DataStruct;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Interface;

namespace Ufida.T.IDE.LANVAVIA
{
    using AjaxPro;

    /// <summary>
    /// 档案卡片
    /// </summary>
    [ClientObject("Ufida.T.IDE.Client.DTOObjEdit")]
    public class DTOObjEditController : BaseInfoCardController<IDTOObjService, DTOObjDTO>
    {

        #region 插入必填的7条属性
        /// <summary>
        /// 默认加入必填属性（7条）
        /// </summary>
        /// <param name="dto"></param>
        private void InitDTOProperty(DTOObjDTO dto)
        {
            // Rows are appended, not replaced, so calling this twice on one DTO adds a second set,
            // and DTOPropertyDTOs must already be a list. Each row is a new property with a fresh
            // ObjectID, New status, and SortNo 0 to 6 in order. The key passed to getEnumItem for
            // Typeemu is the same wherever the Type string is the same. All seven rows share one
            // DefineLevelEmu key.
            IEnumService service = ServiceFactory.getService(typeof(IEnumService)) as IEnumService;
            // The ID row is the only one with NotNull true and the only one that leaves
            // DefineLevel unset. Its FieldLength of -1 is shared with Ts and CreatedTime, while
            // the String rows use 30, 200 or 32.
            DTOPropertyDTO dtoProperty = new DTOPropertyDTO() {
                ID = ObjectID.NewObjectID(),
                Status = DTOStatus.New,
                Name = "ID" ,
                Title = "主键" ,
                FieldName = "id" ,
                FieldLength = -1,
                NotNull = true,
                Uniquely = false,
                SupportMutiLanguage = false ,
                SortNo = 0,
                Type = "ID" ,
                Typeemu = service.getEnumItem("518E3C9E-BCD2-4CB3-9C0C-AC6326DF7EFB"),
                DefineLevelEmu = service.getEnumItem("25443C6C-2517-4F5D-A47F-C8DB0F2265CB")
            };
            dto.DTOPropertyDTOs.Add(dtoProperty);


            // From this row on, DefineLevel is set explicitly to 0.
            dtoProperty = new DTOPropertyDTO() {
                ID = ObjectID.NewObjectID(),
                Status = DTOStatus.New,
                Name = "Code" ,
                Title = "编码" ,
                FieldName = "Code" ,
                FieldLength = 30,
                NotNull = false,
                Uniquely = false,
                SupportMutiLanguage = false ,
                DefineLevel = 0,
                SortNo = 1,
                Type = "String" ,
                Typeemu = service.getEnumItem("C2BDD751-65C8-4003-B0DA-B15CCCA33AA2"),
                DefineLevelEmu = service.getEnumItem("25443C6C-2517-4F5D-A47F-C8DB0F2265CB")
            };
            dto.DTOPropertyDTOs.Add(dtoProperty);


            dtoProperty = new DTOPropertyDTO() {
                ID = ObjectID.NewObjectID(),
                Status = DTOStatus.New,
                Name = "Name" ,
                Title = "名称" ,
                FieldName = "Name" ,
                FieldLength = 200,
                NotNull = false,
                Uniquely = false,
                SupportMutiLanguage = false ,
                DefineLevel = 0,
                SortNo = 2,
                Type = "String" ,
                Typeemu = service.getEnumItem("C2BDD751-65C8-4003-B0DA-B15CCCA33AA2"),
                DefineLevelEmu = service.getEnumItem("25443C6C-2517-4F5D-A47F-C8DB0F2265CB")
            };
            dto.DTOPropertyDTOs.Add(dtoProperty);


            dtoProperty = new DTOPropertyDTO() {
                ID = ObjectID.NewObjectID(),
                Status = DTOStatus.New,
                Name = "Ts" ,
                Title = "分布时间戳" ,
                FieldName = "Ts" ,
                FieldLength = -1,
                NotNull = false,
                Uniquely = false,
                SupportMutiLanguage = false ,
                DefineLevel = 0,
                SortNo = 3,
                Type = "TimeStamp" ,
                Typeemu = service.getEnumItem("FF5D40C8-AC6E-480A-811A-BB8223131296"),
                DefineLevelEmu = service.getEnumItem("25443C6C-2517-4F5D-A47F-C8DB0F2265CB")
            };
            dto.DTOPropertyDTOs.Add(dtoProperty);


            // Updated is a DateTime row but has FieldLength 32, unlike CreatedTime, which has -1.
            dtoProperty = new DTOPropertyDTO() {
                ID = ObjectID.NewObjectID(),
                Status = DTOStatus.New,
                Name = "Updated" ,
                Title = "更新时间" ,
                FieldName = "Updated" ,
                FieldLength = 32,
                NotNull = false,
                Uniquely = false,
                SupportMutiLanguage = false ,
                DefineLevel = 0,
                SortNo = 4,
                Type = "DateTime" ,
                Typeemu = service.getEnumItem("BC8FB428-FEB6-4A7D-B909-F394D94271C5"),
                DefineLevelEmu = service.getEnumItem("25443C6C-2517-4F5D-A47F-C8DB0F2265CB")
            };
            dto.DTOPropertyDTOs.Add(dtoProperty);


            dtoProperty = new DTOPropertyDTO() {
                ID = ObjectID.NewObjectID(),
                Status = DTOStatus.New,
                Name = "UpdatedBy" ,
                Title = "更新者" ,
                FieldName = "UpdatedBy" ,
                FieldLength = 32,
                NotNull = false,
                Uniquely = false,
                SupportMutiLanguage = false ,
                DefineLevel = 0,
                SortNo = 5,
                Type = "String" ,
                Typeemu = service.getEnumItem("C2BDD751-65C8-4003-B0DA-B15CCCA33AA2"),
                DefineLevelEmu = service.getEnumItem("25443C6C-2517-4F5D-A47F-C8DB0F2265CB")
            };
            dto.DTOPropertyDTOs.Add(dtoProperty);


            // Unlike the other rows, its Title repeats the field name rather than carrying a
            // separate caption.
            dtoProperty = new DTOPropertyDTO() {
                ID = ObjectID.NewObjectID(),
                Status = DTOStatus.New,
                Name = "CreatedTime" ,
                Title = "CreatedTime" ,
                FieldName = "CreatedTime" ,
                FieldLength = -1,
                NotNull = false,
                Uniquely = false,
                SupportMutiLanguage = false ,
                DefineLevel = 0,
                SortNo = 6,
                Type = "DateTime" ,
                Typeemu = service.getEnumItem("BC8FB428-FEB6-4A7D-B909-F394D94271C5"),
                DefineLevelEmu = service.getEnumItem("25443C6C-2517-4F5D-A47F-C8DB0F2265CB")
            };
            dto.DTOPropertyDTOs.Add(dtoProperty);

        }
        #endregion

        protected override void ImportJsFile()
        {
            // The base scripts load first; the page script path is relative to
            // ControllerConfigFolder.
            base.ImportJsFile();
            AddJsFile(ControllerConfigFolder + "../Js/DTOObjEdit.js");
        }

        protected override void InitAjaxProcess(Dictionary<string, object> data)
        {
            // This must precede the base call so that the base processing sees NodeValue as
            // InitArgument; without the key, InitArgument is left as it was.
            if (data.ContainsKey("NodeValue")) InitArgument = data["NodeValue"];
            base.InitAjaxProcess(data);
        }

        /// <summary>
        /// 获取档案DTO
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public override DTOObjDTO GetInstance(object args)
        {
            // The service builds the DTO first; package linking and property seeding are then
            // applied on top of it.
            DTOObjDTO objdto = CurrentService.GetInstance(args);

            // A null argument or the literal "root" means no package. The object is then left
            // unlinked but still receives the seven properties.
            if (args != null && args.ToString() != "root")
            {
                IDTOPackageService svce = ServiceFactory.getService(typeof(IDTOPackageService)) as IDTOPackageService;
                DTOPackageDTO packageDTO = svce.FindById(args.ToString());
                objdto.Package = packageDTO;
                // IDPackage is taken from the argument itself, whatever FindById returned for
                // Package.
                objdto.IDPackage = args.ToString();
            }

            //必填属性
            InitDTOProperty(objdto);
            return objdto;
        }

        protected override void SetToolbarState()
        {
            //按钮控制交给下拉框了
        }

        //控制控件状态，必须覆盖此方法
        protected override void SetVoucherControlState()
        {
        }

        protected override void SetVoucherState()
        {
            IAccountOptionService service = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            // GetAccValue's result is cast directly to bool, so this option must yield a boolean.
            // When the option is off, nothing is made read-only, whatever TFlag holds.
            if ((bool)service.GetAccValue(typeof(bool), "AllowCustomerDevelop"))
            {
                DTOObjDTO dtodto = GetDTO();
                // Only TFlag 1 locks the voucher; any other value leaves it editable.
                if (dtodto.TFlag == 1)
                {
                    VoucherInfo.SetFieldValue("ReadOnly", true);
                }
            }
        }

        protected override void InitVoucher()
        {
            base.InitVoucher();
            // These settings apply to the first table only: four empty rows and a fixed card
            // height of 300. The voucher footer is hidden separately on the next line.
            VoucherInfo.Tables[0].SetFieldValue("EmptyRowCount", 4);
            VoucherInfo.Tables[0].SetFieldValue("TableFixedHeight", "300");
            VoucherInfo.ShowFoot = false;
            VoucherInfo.Tables[0].SetFieldValue("TableCardFixedHeight", "true");

        }


        protected override void RegisterClientEvent()
        {
            base.RegisterClientEvent();
            // Handlers are given as name strings, so renaming a client function is not caught at
            // compile time.
            VoucherInfo.OnValueChange = "OnValueChangeHandler";
            VoucherInfo.OnRefChanged = "OnRefChangedHander";

            // Body-level events are set through SetFieldValue with their own handler names, and
            // the first table gets a row-enter handler.
            VoucherInfo.SetFieldValue("OnBodyRefChanged", "myOnBodyRefChanged");
            VoucherInfo.SetFieldValue("OnBodyValueChange", "myOnBodyValueChange");
            VoucherInfo.Tables[0].SetFieldValue("onEnterRow", "OnRowEnterHandler");
        }

        //获取实体包
        [AjaxPro.AjaxMethod]
        public DTOPackageDTO GetDTOPackageById(string id)
        {
            // This is a direct lookup through the package service; AjaxPro returns the DTO to the
            // client.
            IDTOPackageService svce = ServiceFactory.getService(typeof(IDTOPackageService)) as IDTOPackageService;
            DTOPackageDTO pagedto = svce.FindById(id);
            return pagedto;
        }

        //通过dtoobj生成vouinfo/refset/columnset
        //type="devCreateVouInfo""devCreateRefSetInfo"devCreateColumnInfo
        [AjaxPro.AjaxMethod]
        public string createCodebyDTOObj(string inID)
        {
            // All the work happens in DTOCreateCode.createCodebyDTOObj. This controller instance
            // is passed along, and the string result is returned unchanged.
            return DTOCreateCode.createCodebyDTOObj(inID, this);
        }
    }
}
