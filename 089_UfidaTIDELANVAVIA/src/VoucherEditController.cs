/*
 * Card controller for editing voucher layouts. It sets fixed heights on the card's first five
 * grids, hides the footer and makes the card read-only for TFlag 1 records when customer
 * development is allowed. GetTableColumns turns each property of a DTO into a default grid column
 * definition and resolves every enum field through getEnumItemByName, which the client can also
 * call directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.SystemObject;
using Ufida.T.IDE.Interface;
using IVoucherService = Ufida.T.IDE.Interface.IVoucherService; // both namespaces imported have an IVoucherService: this file means the IDE one
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.BAP.Web.Base.Action;
using Ufida.T.BAP.Web.Base.AjaxAction;
using AjaxPro;

namespace Ufida.T.IDE.LANVAVIA
{
    [Ufida.T.BAP.Web.Base.Attribute.ClientObjectAttribute("Ufida.T.IDE.Client.VoucherEdit")]
    public class VoucherEditController : Ufida.T.BAP.Web.BaseInfo.Card.BaseInfoCardController<IVoucherService, VoucherInfo>
    {
        protected override void ExecuteAjaxAction(AjaxActionContext ctx)
        {
            base.ExecuteAjaxAction(ctx);
        }

        protected override void ExecuteAction(ActionContext ctx)
        {
            base.ExecuteAction(ctx);
        }

        public override ResponseData ExecuteAjaxActionInternal(string action, Dictionary<string, object> data)
        {
            return base.ExecuteAjaxActionInternal(action, data);
        }

        
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            base.AddJsFile(ControllerConfigFolder + "../Js/VoucherEditController.js");
        }

        /// <summary>
        /// Tables 0 and 1 get height 160 and tables 2 to 4 get 260, so the card needs at least five
        /// tables.
        /// </summary>
        protected override void SetVoucherLayout()
        {
            //设置表格的高度
            this.VoucherInfo.Tables[0].SetFieldValue("TableFixedHeight", 160);
            this.VoucherInfo.Tables[1].SetFieldValue("TableFixedHeight", 160);
            this.VoucherInfo.Tables[2].SetFieldValue("TableFixedHeight", 260);
            this.VoucherInfo.Tables[3].SetFieldValue("TableFixedHeight", 260);
            this.VoucherInfo.Tables[4].SetFieldValue("TableFixedHeight", 260);
        }

        protected override void SetToolbarState()
        {
        }

        protected override void SetVoucherControlState()
        {
        }

        protected override void SetVoucherState()
        {
            IAccountOptionService accOpServ = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService; ;
            // The account option is unboxed straight to bool, so the service must return a bool.
            // ReadOnly is set only for TFlag 1 records when customer development is allowed.
            if ((bool)accOpServ.GetAccValue(typeof(bool), "AllowCustomerDevelop") && (this.GetDTO().TFlag == 1))
            {
                this.VoucherInfo.SetFieldValue("ReadOnly", true);
            }
        }


        protected override void RegisterClientEvent()
        {
            base.RegisterClientEvent();

            // Wires the body tab click event to the client handler named onBodyTabClickHandler.
            VoucherInfo.SetFieldValue("onBodyTabClick", "onBodyTabClickHandler");
        }

        /// <summary>
        /// Builds one column per DTO property, in property order and numbered from 0. Each column
        /// gets a fresh object ID and is flagged unchanged.
        /// </summary>
        [AjaxPro.AjaxMethod()]
        public IList GetTableColumns(string dtoId)
        {
            IDTOObjService dtoSer = ServiceFactory.getService(typeof(IDTOObjService)) as IDTOObjService;

            IList columnList = new List<TableColumnInfo>();

            DTOObjDTO dto = dtoSer.FindById(dtoId);
            int idx = 0;
            foreach (DTOPropertyDTO dtoProperty in dto.DTOPropertyDTOs)
            {
                TableColumnInfo info = new TableColumnInfo();

                info.ColIndex = idx;
                info.Name = dtoProperty.Name;
                info.Title = dtoProperty.Title;
                // Every column starts as a text box, paired with the matching item of the
                // VchColCtlType enum.
                info.ColumnType = "TextBox"; //默认值
                info.ColumnTypeEnu = getEnumItemByName("VchColCtlType", "文本框");
                info.FieldName = dtoProperty.Name;
                info.FieldType = dtoProperty.Type;
                // Field type is matched by the property's type name, and format and drop-down
                // style by its property name. Any field with no matching item gets an empty
                // EnumItem, not null.
                info.FieldTypeEnu = getEnumItemByName("VoucherColFieldType", dtoProperty.Type);
                info.FormatEnu = getEnumItemByName("VchColFormatEnum", dtoProperty.Name);
                info.DropDownStyleEnu = getEnumItemByName("VchColDropDownStyleEnum", dtoProperty.Name);
                info.MaxLength = dtoProperty.FieldLength;
                // Fixed defaults for each new column: width 100 and precision 3, visible and
                // sizeable, nulls and zeros allowed, totals on, sorting off.
                info.Width = 100;
                info.Precision = 3;
                info.AddCopyData = false;
                info.AllowColumnPaste = true;
                info.AllowNull = true;
                info.AllowSorting = false;
                info.AllowTotal = true;
                info.AllowUserDef = true;
                info.AllowUserDelete = true;
                info.AllowZero = true;
                info.DropDownStyle = null;
                info.ShowSysField = true;
                info.Sizeable = true;
                info.Visible = true;
                info.SortDirection = 1;
                info.MustRender = false;
                info.IsUserDef = false;

                info.Status = DTOStatus.UnChanged;
                info.ID = ObjectID.NewObjectID();
                columnList.Add(info);
                idx++;
            }
            return columnList;
        }

        /// <summary>
        /// Scans every item of the named enum with an exact, case-sensitive match; the last match
        /// wins, and no match returns a new empty EnumItem. GetTableColumns calls it four times per
        /// property, and each call fetches the service and the enum again.
        /// </summary>
        [AjaxPro.AjaxMethod()]
        public EnumItem getEnumItemByName(string enuName, string enuItemName)
        {
            EnumItem result = new EnumItem();
            IEnumService enuServ = ServiceFactory.getService(typeof(IEnumService)) as IEnumService;

            EnumObj enu = enuServ.getEnumByName(enuName);
            foreach (EnumItem item in enu.Items)
            {
                if (item.Name.ToString() == enuItemName)
                {
                    result = item;
                }
            }
            return result;
        }

        protected override void InitVoucher()
        {
            base.InitVoucher();
            // Set after the base call, so the hidden footer is the value that stands.
            this.VoucherInfo.ShowFoot = false;
        }
    }
}
