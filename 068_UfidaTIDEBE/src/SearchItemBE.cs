/*
 * Maintains search items together with the control record and plan items stored beside each one.
 * On create, defaults and the control template matching ControlType fill the DTO; after the base
 * create, a control record is written and the item is appended to the search's plans. On update,
 * the stored status flags are reloaded and the existing control record is overwritten from the
 * DTO. Bits 16 and 2048 of Status1 follow CanSQL and FilterReadOnly. Public helpers answer lookups
 * by name with raw SQL on sessions from DBSessionFactory.
 */
using System;
using System.Linq;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Dal;

namespace Ufida.T.IDE.BE
{
    public class SearchItemBE : BusinessEntityTemplate<Ufida.T.EAP.MetaInfo.SearchItemAA>
    {
        protected override void OnCreating()
        {
            base.OnCreating();

            // The template is the control record stored for this ControlType under the fixed
            // ItemId in the query. It supplies DropDownStyle and PropTitleCanChange below, and its
            // status column seeds Status1.
            SearchItemCtrlInfoAA ctrlitem = GetItemCtrlTemplateByControlType(this.DTO.ControlType);
            int status1 = GetItemCtrlTemplateStatus1ByControlType(this.DTO.ControlType);
            // Starting from the template status, a new item keeps the template's other bits and
            // gets bits 16 and 2048 set from CanSQL and FilterReadOnly.
            DealStatus1(status1, this.DTO);

            // A LinkSign that is already set is kept; only null becomes "And".
            this.DTO.LinkSign = this.DTO.LinkSign == null ? "And" : this.DTO.LinkSign;
            this.DTO.CanFilterSearch = true;
            this.DTO.RefPage = "~/CommonPage/RefPage.aspx";

            // Name copies FieldName and IdSearchInfo copies SearchId, so on a new item each pair
            // holds the same value.
            this.DTO.Name = this.DTO.FieldName;
            this.DTO.IdSearchInfo = this.DTO.SearchId;
            this.DTO.AllowEdit = true;
            this.DTO.DropDownStyle = ctrlitem.DropDownStyle;
            this.DTO.PropTitleCanChange = ctrlitem.PropTitleCanChange;
            this.DTO.IsSystem = false;

        }
        protected override void Create()
        {
            Utility.ProcessCustomerDevelopFlag(this.DTO);
            base.Create();
          
        }

        /// <summary>
        /// The control record is passed as null here, so SaveSearchitemCtrl always builds a new
        /// one. The item is added to the searchstyle 2 plan every time, and to the searchstyle 1
        /// plan only when the dynamic field issimple holds any non-null value.
        /// </summary>
        protected override void OnCreated()
        {
            base.OnCreated();
            SaveSearchitemCtrl(this.DTO, null);
            object obj= this.DTO.GetDynamicFieldValue("issimple");
            if(obj!=null)
            {
                string simpleplandid = GetPlandIdBySearchId(this.DTO.SearchId.ToString(),"1");
                SaveSearchPlandItem(this.DTO, simpleplandid);
            }
            string _plandid = GetPlandIdBySearchId(this.DTO.SearchId.ToString(),"2");
            SaveSearchPlandItem(this.DTO, _plandid);


        }
        /// <summary>
        /// Builds a new plan item linking plandId to the item, copies the begin and end defaults,
        /// and puts it last: OrderNum is the plan's highest OrderNum plus one, so a plan holding
        /// orders 1 to 3 gives 4.
        /// </summary>
        private void SaveSearchPlandItem(SearchItemAA item,string plandId)
        {
            SearchPlanItemAA _searchplanitem = new SearchPlanItemAA();
            _searchplanitem.ID = Guid.NewGuid();
            _searchplanitem.PlanId = plandId;
            _searchplanitem.SearchItemId = item.ID;
            _searchplanitem.BeginText = item.BeginDefaultText;
            _searchplanitem.BeginValue = item.BeginDefault;
            _searchplanitem.EndText = item.EndDefaultText;
            _searchplanitem.EndValue = item.EndDefault;
            _searchplanitem.OrderNum = GetplandItemMaxOrder(plandId) + 1;
            _searchplanitem.Status = Ufida.T.EAP.Domains.DTOStatus.New;
            NewDTOPersister persister = new NewDTOPersister();
            persister.SaveDto(_searchplanitem);
        }

        protected override void OnUpdating()
        {
            base.OnUpdating();
            // Status1 is read from the stored row rather than from the DTO, so bits other than 16
            // and 2048 keep their saved values and only CanSQL and FilterReadOnly change them.
            int _oldstatus1 = GetSearchItemAAStatus1(this.DTO.ID.ToString());
            DealStatus1(_oldstatus1, this.DTO);
        }

        protected override void Update()
        {
            base.Update();
        }

        protected override void OnUpdated()
        {
            base.OnUpdated();
            NewDTOPersister persister = new NewDTOPersister();
            // Loads the item's existing control record by id, so SaveSearchitemCtrl marks it for
            // update and overwrites its fields from the DTO.
            SearchItemCtrlInfoAA _itemctrl = persister.SearchByID(new SearchItemCtrlInfoAA(), GetSearchItemCtrlAAIdByItemid(this.DTO.ID.ToString())) as SearchItemCtrlInfoAA;
            SaveSearchitemCtrl(this.DTO, _itemctrl);
        }

        /// <summary>
        /// A null _itemctrl produces a new record with a fresh Guid and New status; otherwise the
        /// given record is marked Update. Every field is copied from item, and a null RefPage,
        /// RefAddPage or RefWhere is stored as an empty string.
        /// </summary>
        private void SaveSearchitemCtrl(SearchItemAA item,SearchItemCtrlInfoAA _itemctrl)
        {
            SearchItemCtrlInfoAA ctrlinfo;
            if (_itemctrl == null)
            {
                ctrlinfo = new SearchItemCtrlInfoAA();
                ctrlinfo.Status = Ufida.T.EAP.Domains.DTOStatus.New;
                ctrlinfo.ID = Guid.NewGuid();
            }
            else
            {
                ctrlinfo = _itemctrl;
                ctrlinfo.Status = Ufida.T.EAP.Domains.DTOStatus.Update;
            }
            ctrlinfo.ItemId = item.ID;
            ctrlinfo.DtoName = item.DtoName;
            ctrlinfo.RefPage = item.RefPage == null ? string.Empty : item.RefPage;
            ctrlinfo.RefAddPage = item.RefAddPage == null ? string.Empty : item.RefAddPage;
            ctrlinfo.RefWhere = item.RefWhere == null ? string.Empty : item.RefWhere;
            ctrlinfo.Status1 = item.Status1;
            ctrlinfo.ValueType = item.ValueType;
            ctrlinfo.AllowEdit = item.AllowEdit;
            ctrlinfo.DropDownStyle = item.DropDownStyle;
            ctrlinfo.DropDownPanelID = item.DropDownPanelID;
            ctrlinfo.ControlType = item.ControlType;
            ctrlinfo.DropDownWhere = item.DropDownWhere;
            ctrlinfo.RefDataSource = item.RefDataSource;
            ctrlinfo.Precision = item.Precision;
            ctrlinfo.MaxLength = item.MaxLength;
            ctrlinfo.PropTitleCanChange = item.PropTitleCanChange;
            ctrlinfo.SelectButtonItems = item.SelectButtonItems;
            ctrlinfo.OnClientClick = item.OnClientClick;
            ctrlinfo.PrefixCheckCtrlStyle = item.PrefixCheckCtrlStyle;
            ctrlinfo.RefShowField = item.RefShowField;
            ctrlinfo.PrefixCheckCtrlStylename = item.PrefixCheckCtrlStylename;
            ctrlinfo.EnumName = item.EnumName;
            NewDTOPersister persister = new NewDTOPersister();
            persister.SaveDto(ctrlinfo);
        }

        /// <summary>
        /// Returns the first table, ordered by TabIndex, of type Table whose name lacks "_Sum", in
        /// the voucher matched by both name and DtoName. Returns string.Empty when nothing matches.
        /// </summary>
        public string GetVoucherDetailDto(string VoucherDtoName, string vouchername)
        {
            string sql = "select top 1 dtoname from eap_VoucherTable where TableType='Table' and charindex('_Sum',name)=0 and "+
                             " VoucherID=(select id from eap_Voucher where name='" + EscapeSqlText(vouchername) + "' and DtoName='"+EscapeSqlText(VoucherDtoName)+"') order by TabIndex";
             DBSession session = DBSessionFactory.getDBSession();
            object value = session.findValue(sql);
            if (value == null)
            {
                return string.Empty;
            }
            else 
            {
                string result = value.ToString();
                return result;
            }
        }
        /// <summary>
        /// searchstyle is appended without quotes as a numeric literal; callers here pass "1" or
        /// "2". Returns string.Empty when the search has no plan of that style.
        /// </summary>
        private string GetPlandIdBySearchId(string Searchid,string searchstyle)
        {
            
            string sql = "SELECT id FROM [EAP_SearchPlanInfo_Ext] WHERE searchid='" + EscapeSqlText(Searchid) + "' and searchstyle=" + searchstyle;
            DBSession session = DBSessionFactory.getDBSession();
            object value = session.findValue(sql);
            if (value == null)
            {
                return string.Empty;
            }
            else
            {
                string result = value.ToString();
                return result;
            }
        }
        /// <summary>
        /// Returns string.Empty instead of null when no search has the name.
        /// </summary>
        public string GetSearchidBySearchName(string SearchName)
        {
            string sql = "SELECT id FROM [EAP_SearchInfo_Ext] WHERE name='" + EscapeSqlText(SearchName) + "'";
            DBSession session = DBSessionFactory.getDBSession();
            object value = session.findValue(sql);
            if (value == null)
            {
                return string.Empty;
            }
            else
            {
                string result = value.ToString();
                return result;
            }
        }


        private int GetplandItemMaxOrder(string plandid)
        {
            // isnull turns the max of an empty plan into 0, so the first item added to a plan gets
            // OrderNum 1.
            string sql = "SELECT isnull(max(ordernum),0) FROM [EAP_SearchPlanItem_Ext] WHERE planId='" + EscapeSqlText(plandid) + "'";
            DBSession session = DBSessionFactory.getDBSession();

            int result = (int)session.findValue(sql);
            return result;
        }
        /// <summary>
        /// Sets or clears one bit per flag: |= sets it, and the subtraction runs only when the bit
        /// is set, so it can never go below zero. Example: old 2064 (2048 + 16) with CanSQL false
        /// and FilterReadOnly true gives 2048. The result is written to item.Status1, not returned.
        /// </summary>
        private void DealStatus1(int _oldstatus1, SearchItemAA item)
        {
            //设置是否不允许进行SQL查询
            if (item.CanSQL)
            {
                _oldstatus1 |= 16;
            }
            else if ((16 & _oldstatus1) != 0)
            {
                _oldstatus1 -= 16;
            }
            //设置独立过滤框是否只读
            if (item.FilterReadOnly)
            {
                _oldstatus1 |= 2048;
            }
            else if ((2048 & _oldstatus1) != 0)
            {
                _oldstatus1 -= 2048;
            }
            item.Status1 = _oldstatus1;
        }

        private  Ufida.T.EAP.MetaInfo.SearchItemCtrlInfoAA GetItemCtrlTemplateByControlType(string controltype)
        {
            string searchSql = "SELECT Id FROM [EAP_SearchItemCtrlInfo_Ext] WHERE ItemId='00000000-0000-0000-0000-000000000000' and ControlType='" + EscapeSqlText(controltype) +"'";
            DBSession searchSession = DBSessionFactory.getDBSession();
            string id = searchSession.findValue(searchSql).ToString();
            NewDTOPersister persister = new NewDTOPersister();
            SearchItemCtrlInfoAA _itemctrl = persister.SearchByID(new SearchItemCtrlInfoAA(), id) as SearchItemCtrlInfoAA;
            
            return _itemctrl;
            
        }

        private int GetItemCtrlTemplateStatus1ByControlType(string controltype)
        {
            // Reads the template's status column, which OnCreating uses as the starting Status1.
            string searchSql = "SELECT status FROM [EAP_SearchItemCtrlInfo_Ext] WHERE ItemId='00000000-0000-0000-0000-000000000000' and ControlType='" + EscapeSqlText(controltype) +"'";
            
            DBSession searchSession = DBSessionFactory.getDBSession();
            int _status = (int)(searchSession.findValue(searchSql));
            return _status;
        }

        private int GetSearchItemAAStatus1(string itemid)
        {
            string searchSql = "SELECT status1 FROM [EAP_SearchItem_Ext] WHERE Id='" + EscapeSqlText(itemid) + "'";
            DBSession searchSession = DBSessionFactory.getDBSession();
            int _status = (int)(searchSession.findValue(searchSql));
            return _status;
        }

        /// <summary>
        /// Returns the Id of the control record attached to the item; OnUpdated uses it to load
        /// that record.
        /// </summary>
        private string GetSearchItemCtrlAAIdByItemid(string itemid)
        {
            string searchSql = "SELECT Id FROM [EAP_SearchItemCtrlInfo_Ext] WHERE itemid='" + EscapeSqlText(itemid) + "'";
            DBSession searchSession = DBSessionFactory.getDBSession();
            string ctrlaaid = searchSession.findValue(searchSql).ToString();
            return ctrlaaid;
        }

        public bool GetIsExistSearchItem(string searchname, string fieldname)
        {
            // Counts items with this FieldName under the first search found by name (top 1), so
            // true means at least one exists.
            string sql = "select COUNT(1) from EAP_SearchItem_Ext where FieldName='"+EscapeSqlText(fieldname)+"' and SearchId=" +
                                "(Select top 1 id from EAP_SearchInfo_Ext where name='" + EscapeSqlText(searchname) + "')";
            DBSession session = DBSessionFactory.getDBSession();
            int res =(int) session.findValue(sql);
            return res > 0;
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside its quoted literal, e.g. a'b becomes
        /// a''b; null stays null.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
