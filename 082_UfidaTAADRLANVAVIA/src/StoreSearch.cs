/*
 * Adjusts the store search panel: after the base controls are built, the reference dropdowns of
 * the store-code filter are narrowed to exclude one store type. The dropdown list additionally
 * excludes disabled stores.
 */
using Ufida.T.AA.DR.Interface;
using Ufida.T.BAP.Web.Voucher.VoucherSearch;
using Ufida.T.EAP.Aop;
using System.Web.UI.WebControls;
using Ufida.T.EAP.SearchControl;
using Ufida.T.EAP.WebControls;
using System;
using Ufida.T.EAP.QueryExt.DTO;


namespace Ufida.T.AA.DR.LANVAVIA
{
    public class StoreSearch : VoucherSearchController
    {
        private IStore iStoreService = ServiceFactory.getService(typeof(IStore)) as IStore;

        /// <summary>
        /// Only the first filter on StoreDTO.Code is changed, and the loop stops there. Both of its
        /// searcher controls, used for range input, get the extra conditions when they are
        /// RefComboBox instances.
        /// </summary>
        protected override void InitControl()
        {
            base.InitControl();
            SearchPlanControl spc = GetSearchPlanControl(base.SearchControl);
            foreach (FilterControl fc in spc.FilterControls)
            {
                SearchPlanItem item = fc.PlanItem;
                if (item != null)
                {
                    if (item.SearchItem.FieldName == "StoreDTO.Code")
                    {
                        if (fc.SearcherControl1 != null && fc.SearcherControl1 is RefComboBox)
                        {
                            (fc.SearcherControl1 as RefComboBox).RefWhere = (fc.SearcherControl1 as RefComboBox).RefWhere + " and  storetype <> '9DB7DC20-BEC6-4D83-8506-96FBA91DE37B'";
                            (fc.SearcherControl1 as RefComboBox).DropDownWhere = (fc.SearcherControl1 as RefComboBox).DropDownWhere + " and  storetype <> '9DB7DC20-BEC6-4D83-8506-96FBA91DE37B' and storedto.disabled = 0";
                        }
                        if (fc.SearcherControl2 != null && fc.SearcherControl2 is RefComboBox)
                        {
                            (fc.SearcherControl2 as RefComboBox).RefWhere = (fc.SearcherControl2 as RefComboBox).RefWhere + " and  storetype <> '9DB7DC20-BEC6-4D83-8506-96FBA91DE37B'";
                            (fc.SearcherControl2 as RefComboBox).DropDownWhere = (fc.SearcherControl2 as RefComboBox).DropDownWhere + " and  storetype <> '9DB7DC20-BEC6-4D83-8506-96FBA91DE37B' and storedto.disabled = 0";
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Chooses by exact runtime type name, so a subclass of any listed control falls to the
        /// default branch and throws. The advanced control yields its nested SearchPlanControl.
        /// </summary>
        private SearchPlanControl GetSearchPlanControl(WebControl webcontrol)
        {
            SearchPlanControl searchPlanControl = null;

            switch (webcontrol.GetType().Name)
            {
                case "SimpleSearchControl":
                    {
                        SimpleSearchControl tempSimple = webcontrol as SimpleSearchControl;
                        searchPlanControl = tempSimple as SearchPlanControl;

                        break;
                    }
                case "AdvancedSearchControl":
                    {
                        AdvancedSearchControl tempAdvanced = webcontrol as AdvancedSearchControl;
                        searchPlanControl = tempAdvanced.SearchPlanControl;
                        break;
                    }
                case "SearchPlanControl":
                    {
                        searchPlanControl = webcontrol as SearchPlanControl;
                        break;
                    }
                default:
                    {
                        throw new Exception();
                    }
            }

            return searchPlanControl;
        }
    }
}
