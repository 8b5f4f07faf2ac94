/*
 * Builds a sales price-history popup. It reads customer, inventory, unit and marketing organ from
 * the query string and turns them into two filter expressions joined by '+'. A sales option
 * decides whether the sale delivery or the sale invoice service runs the query. The first result
 * table fills GridDoc1 with past document prices, adding customer and currency names looked up row
 * by row. The second fills GridDoc2 with inventory price rows. All of this runs in Page_Load on
 * every request, which ends by setting localized OK and Cancel button text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;

using Ufida.T.EAP.Aop;
using Ufida.T.EAP.LANVAVIA;
using Ufida.T.EAP.LANVAVIA.Base;

using Ufida.T.EAP.Data;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.WebControls.Grid;
using Ufida.T.EAP.WebControls.BillDesign;
using Ufida.T.SA.Interface;
using Ufida.T.SM.LANVAVIA;
using Smart.Web.UI.ExtWebControls;
using Smart.Web.UI.WebControls;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Message.Domain;
using Ufida.T.AA.Interface;
using Ufida.T.AA.DTO;

public partial class SA_Common_PriceQuery : System.Web.UI.Page
{
    /// <summary>
    /// The three services are fetched once per page instance, when the page object is constructed.
    /// </summary>
    ISaleDeliveryService saleDeliveryService = ServiceFactory.getService<ISaleDeliveryService>() as ISaleDeliveryService;
    ISaleInvoiceService saleInvoiceService = ServiceFactory.getService<ISaleInvoiceService>() as ISaleInvoiceService;
    ISaleOptionService saleOptionService = ServiceFactory.getService<ISaleOptionService>() as ISaleOptionService;

    public string currSkin = "Ufida";

    public string helpImgUrl = "";

    protected System.Web.Profile.DefaultProfile Profile
    {
        get { return (System.Web.Profile.DefaultProfile)Context.Profile; }
    }

    protected ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax)Context.ApplicationInstance; }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        new Ufida.T.SM.LANVAVIA.Base.BasePage().RegCtlCss(this);
        helpImgUrl = Request.ApplicationPath + "/App_Themes/" + currSkin + "/Images/Top/help.png";

        // The option picks the source document type. entity then prefixes every column path in the
        // filters and names the grid column sets, e.g. SaleInvoiceHistoryPrice and
        // SaleInvoiceHistoryPrice_1.
        bool isAmountBySaleDelivery = saleOptionService.IsAmountBySaleDelivery();

        string entity = "";
        if (isAmountBySaleDelivery)
        {
            entity = "SaleDelivery";
        }
        else
        {
            entity = "SaleInvoice";
        }
        ColumnSetHelp.SetGridColumns(GridDoc1, "admin", "", entity + "HistoryPrice", "", "", "");
        ColumnSetHelp.SetGridColumns(GridDoc2, "admin", "", entity + "HistoryPrice_1", "", "", "");

        string customer = Request.QueryString["customer"];
        string inventory = Request.QueryString["inventory"];
        string marketingOrgan = Request.QueryString["marketingOrgan"];
        string unit = Request.QueryString["unit"];

        // filters holds conditions on the history documents (header and detail paths); filters1
        // holds conditions on the inventory price table. Each list is later joined with " And ".
        List<string> filters = new List<string>();
        List<string> filters1 = new List<string>();
        if (!string.IsNullOrEmpty(customer))
        {
            filters.Add(entity + ".Idcustomer = '" + FilterValue(customer) + "'");
        }
        if (!string.IsNullOrEmpty(inventory))
        {
            string inventoryValue = FilterValue(inventory);
            filters.Add(entity + "DetailDTO.Idinventory = '" + inventoryValue + "'");
            filters1.Add("InventoryPriceDTO.Idinventory = '" + inventoryValue + "'");
        }
        else
        {
            // With no inventory, a freshly generated id is used instead. Both queries then look
            // for a value no stored record is expected to carry, so the grids come back empty
            // rather than unfiltered. Each call makes its own id.
            filters.Add(entity + "DetailDTO.Idinventory = '" + ObjectID.NewObjectID().ToString() + "'");
            filters1.Add("InventoryPriceDTO.Idinventory = '" + ObjectID.NewObjectID().ToString() + "'");
        }
        if (!string.IsNullOrEmpty(unit))
        {
            string unitValue = FilterValue(unit);
            filters.Add(entity + "DetailDTO.Idunit = '" + unitValue + "'");
            filters1.Add("InventoryPriceDTO.Idunit = '" + unitValue + "'");
        }
        else
        {
            filters.Add(entity + "DetailDTO.Idunit = '" + ObjectID.NewObjectID().ToString() + "'");
            filters1.Add("InventoryPriceDTO.Idunit = '" + ObjectID.NewObjectID().ToString() + "'");
        }
        // Only a null marketingOrgan skips this block; an empty string still adds an
        // IdmarketingOrgan filter against ''.
        if (marketingOrgan != null)
        {
             // For this one organ id, compared case-insensitively through ToUpper, history is
             // further limited to documents with IsPriceTrace set.
             if(marketingOrgan.ToUpper() == "4AD74463-E871-4DC1-BEB0-6E6EAA0A6386")
             {
                 filters.Add(entity + ".IsPriceTrace = 1");
             }
             filters.Add(entity + ".IdmarketingOrgan ='" + FilterValue(marketingOrgan) + "'");
        }

        UFTable[] res = null;
        if (isAmountBySaleDelivery)
        {
            // Both filter groups go as one argument split by '+'. Example: customer C1, inventory
            // I'1 and no unit give "SaleDelivery.Idcustomer = 'C1' And
            // SaleDeliveryDetailDTO.Idinventory = 'I''1' And SaleDeliveryDetailDTO.Idunit = '<new
            // id>'+InventoryPriceDTO.Idinventory = 'I''1' And InventoryPriceDTO.Idunit = '<new
            // id>'".
            res = saleDeliveryService.FindHistoryPrice(string.Join(" And ", filters.ToArray()) + "+" + string.Join(" And ", filters1.ToArray()));
        }
        else
        {
            res = saleInvoiceService.FindHistoryPrice(string.Join(" And ", filters.ToArray()) + "+" + string.Join(" And ", filters1.ToArray()));
        }

        // Name columns are added only when history rows exist, and their names carry the same
        // entity prefix as the returned id columns.
        if (res[0].DataTable != null && res[0].DataTable.Rows.Count > 0)
        {
            if (isAmountBySaleDelivery)
            {
                res[0].DataTable.Columns.Add("SaleDelivery_Customer_Name");
                res[0].DataTable.Columns.Add("SaleDelivery_Currency_Name");
            }
            else
            {
                res[0].DataTable.Columns.Add("SaleInvoice_Customer_Name");
                res[0].DataTable.Columns.Add("SaleInvoice_Currency_Name");
            }

            if (isAmountBySaleDelivery)
            {
                // Each row resolves its customer and currency ids through separate service calls.
                // When a lookup returns null, the name cell stays empty.
                foreach (DataRow row in res[0].DataTable.Rows)
                {
                    IPartnerService partnerService = ServiceFactory.getService<IPartnerService>() as IPartnerService;
                    PartnerDTO partner = partnerService.FindById(row["SaleDelivery_Idcustomer"]);
                    if (partner != null)
                    {
                        row["SaleDelivery_Customer_Name"] = partner.Name;
                    }

                    ICurrencyService currencyService = ServiceFactory.getService<ICurrencyService>() as ICurrencyService;
                    CurrencyDTO currency = currencyService.FindById(row["SaleDelivery_Idcurrency"]);
                    if (currency != null)
                    {
                        row["SaleDelivery_Currency_Name"] = currency.Name;
                    }
                }
            }
            else
            {
                foreach (DataRow row in res[0].DataTable.Rows)
                {
                    IPartnerService partnerService = ServiceFactory.getService<IPartnerService>() as IPartnerService;
                    PartnerDTO partner = partnerService.FindById(row["SaleInvoice_Idcustomer"]);
                    if (partner != null)
                    {
                        row["SaleInvoice_Customer_Name"] = partner.Name;
                    }

                    ICurrencyService currencyService = ServiceFactory.getService<ICurrencyService>() as ICurrencyService;
                    CurrencyDTO currency = currencyService.FindById(row["SaleInvoice_Idcurrency"]);
                    if (currency != null)
                    {
                        row["SaleInvoice_Currency_Name"] = currency.Name;
                    }
                }
            }
        }

        GridDoc1.DataSource = res[0].DataTable;
        GridDoc1.DataBind();
        GridDoc1.AllowPaging = false;

        // A null price table is replaced by an empty DataTable, so GridDoc2 still binds and
        // renders without rows.
        if (res[1].DataTable != null)
        {
            GridDoc2.DataSource = res[1].DataTable;
        }
        else
        {
            GridDoc2.DataSource = new DataTable();
        }
        GridDoc2.DataBind();
        GridDoc2.AllowPaging = false;

        SetLocalResourceObject();
    }

    /// <summary>
    /// Doubles single quotes so a value stays inside its quoted literal, e.g. O'Neil becomes
    /// O''Neil. A value containing '+' is swapped for a new random id instead.
    /// </summary>
    private static string FilterValue(string value)
    {
        // '+' separates the two filter expressions, so an id containing it can match nothing
        if (value.IndexOf('+') >= 0)
        {
            return ObjectID.NewObjectID().ToString();
        }
        return value.Replace("'", "''");
    }

    /// <summary>
    /// Reads the button captions and tooltips from the page's local resources under the keys OK,
    /// OKToolTip, Cancel and CancelToolTip, and gives both buttons the btn_normal style.
    /// </summary>
    private void SetLocalResourceObject()
    {
        OK.Text = this.GetLocalResourceObject("OK").ToString();
        OK.ToolTip = this.GetLocalResourceObject("OKToolTip").ToString();
        OK.CssClass = "btn_normal";

        Cancel.Text = this.GetLocalResourceObject("Cancel").ToString();
        Cancel.ToolTip = this.GetLocalResourceObject("CancelToolTip").ToString();
        Cancel.CssClass = "btn_normal";
    }
}
