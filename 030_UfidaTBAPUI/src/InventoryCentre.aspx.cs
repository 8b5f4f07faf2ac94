/*
 * Builds an inventory centre page whose search area holds an inventory reference combo box wired
 * to a drop-down grid. On Page_Load both controls get their IDs and settings and are added to the
 * page. The combo's drop-down column list is then looked up in a shared column cache, under a key
 * derived from its RefObject. The column names from that list are collected into the grid's
 * AllRefDropDownFields. CollectControls hands the combo and two page controls to the base page for
 * localization.
 */
namespace Ufida.T.BAP.UI
{
    #region NameSpace
    using System;
    using System.Collections.Generic;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using System.Web.SessionState;

    using Ufida.T.EAP.WebController;
    using Ufida.T.EAP.WebControls;
    using Ufida.T.EAP.DataStruct;
    using Ufida.T.BAP.Web.Base;
    using Ufida.T.AA.Interface;
    using Ufida.T.EAP.Aop;
    #endregion
    /// <summary>
    /// 存货中心界面
    /// </summary>
    public partial class InventoryCentre : TongPage, IRequiresSessionState
    {
        IInventoryService inventoryService = ServiceFactory.getService(typeof(IInventoryService)) as IInventoryService;

        private DropDownGrid DropDownGrid1 = new DropDownGrid();

        private RefComboBox refInventory = new RefComboBox();

        /// <summary>
        ///渲染过程中的Page_Load阶段
        /// </summary>
        /// <param name="sender">触发Load事件的发送者</param>
        /// <param name="e">触发Load事件的参数</param>
        public void Page_Load(object sender, EventArgs e)
        {
            this.Direction.Text = GetGlobalResourceObject("AA", "DirectionTitle").ToString();
            this.DropDownGrid1.ID = "DropDownGrid1";
            this.DropDownGrid1.AllowEdit = false;
            this.refInventory.ID = "refInventory";
            this.refInventory.RenderInitScript = false;
            // Must equal the grid ID set above; this is what links the combo to DropDownGrid1.
            this.refInventory.DropDownPanelID = "DropDownGrid1";
            this.refInventory.RefDataSource = "RefInventoryDTO";
            this.refInventory.RefObject = "InventoryDTO"; 
            this.refInventory.ShowRefButton = true;
            this.refInventory.ShowComboButton = false;
            this.refInventory.AllowAdd = false;
            this.refInventory.AutoLoadData = true;
            this.refInventory.AddExtendAttribute("fieldType", "DTO");

            this.refInventory.DropDownStyle = EnumDropDownStyle.Show;
            this.refInventory.RefAddPage = "~/BAPView/BaseInfoCard.aspx?sysId=aa&mId=aa1003&pId=baseInfoCardView";
            this.divSearch.Controls.Add(refInventory);
            this.Form.Controls.Add(this.DropDownGrid1);


            this.refInventory.AllowColumnSet = false;
            // With RefObject "InventoryDTO" this key is "dropdowngrid_inventorydto", so RefObject
            // has to be set before this line.
            var drodDownGridName = ("DropDownGrid_" + this.refInventory.RefObject).ToLower();
            // Called before the cache dictionaries below are read.
            VoucherHelper.InitDropDownGridColumns();
            // Direct cast: if the cached object is not a Dictionary<string, string>, this throws
            // InvalidCastException.
            var vlist = (Dictionary<string, string>)DataCache.DropDownColumnSetCache.RefDropDownColumns;
            var matchlist = DataCache.DropDownColumnSetCache.RefDropDownMatchModes;
            if (vlist.ContainsKey(drodDownGridName))
            {
                this.refInventory.RefDropDownFields = vlist[drodDownGridName];
            }
            // A cached match mode other than "2" is passed on as an extended attribute; "2" or a
            // missing key adds nothing.
            if (matchlist.ContainsKey(drodDownGridName) && matchlist[drodDownGridName] != "2")
                this.refInventory.AddExtendAttribute("dropDownGridMatchMode", matchlist[drodDownGridName]);
            var allcolName = refInventory.RefDropDownFields;
            var allname = "";
            // Trace: fields "code:80,name:120,name:60" give "code,", then "code,name,"; the third
            // entry is skipped because ",name," is already present.
            if (!string.IsNullOrEmpty(allcolName))
            {
                foreach (var allcolName1 in allcolName.Split(','))
                {
                    var allcolName2 = allcolName1.Split(':')[0] + ",";
                    if (allname.IndexOf("," + allcolName2) < 0)
                        allname += allcolName2;
                }
            }
            // A null or empty field list leaves this as an empty string.
            this.DropDownGrid1.AllRefDropDownFields = allname;        
        }

        protected override string ViewName
        {
            get { return "voucherTreeView"; }
        }

        /// <summary>
        /// 收集需要本地化的控件
        /// </summary>
        /// <returns>需要本地化的控件集</returns>
        protected override Dictionary<string, Control> CollectControls()
        {
            Dictionary<string, Control> c = new Dictionary<string, Control>();
            // Each key must be distinct, because Dictionary.Add throws on a duplicate.
            c.Add("voucherContainer", voucherContainer);
            c.Add("bizInfoLabel", this.BizInfoLabel);
            c.Add("refInventory", this.refInventory);

            return c;
        }
    }
}
