using System;
using Site.Tests;
using Xunit;

namespace Pages2.Tests
{
    /// <summary>The list pages whose grids take their columns from the column sets the program ships (eap_columnset): 036 price query,
    /// 034 order tracking, 039 quantity control.</summary>
    [Collection("site")]
    public class ColumnSetPagesTests
    {
        /// <summary>036: a customer's deliveries of the item and unit, newest first, in the history price columns (the customer's and the
        /// currency's names looked up), and the item's price list; a customer with no deliveries gets the price list only.</summary>
        [Fact]
        public void PriceQueryShowsTheCustomersDeliveriesAndThePriceList()
        {
            string k = Guid.NewGuid().ToString("N").Substring(0, 8);
            SiteFixture.Sql("insert into aa_partner (id, code, name) values (@p0 || 'c', @p0, 'Acme Ltd'), (@p0 || 'n', @p0 || 'N', 'New Ltd');"
                + " insert into sa_saledelivery (id, code, voucherdate, idcustomer) values (@p0 || 'd1', 'SD1-' || @p0, '2026-03-01', @p0 || 'c'), (@p0 || 'd2', 'SD2-' || @p0, '2026-03-09', @p0 || 'c');"
                + " insert into sa_saledelivery_b (id, idsaledeliverydto, idinventory, idunit, quantity, origprice, origtaxprice) values (@p0 || 'l1', @p0 || 'd1', @p0 || 'i', 'u', 2, 10, 11.5),"
                + " (@p0 || 'l2', @p0 || 'd2', @p0 || 'i', 'u', 3, 11, 12.25), (@p0 || 'l3', @p0 || 'd2', @p0 || 'other', 'u', 1, 90, 99);"
                + " insert into aa_inventoryprice values (@p0 || 'p', @p0 || 'i', 'u', 15)", k);
            Browser browser = Pages.SignedIn();

            string page = browser.Text("SA/Common/PriceQuery.aspx?customer=" + k + "c&inventory=" + k + "i&unit=u");
            Assert.Contains("<th field=\"SaleDelivery_Code\" width=\"90px\">单据编号</th><th field=\"SaleDelivery_Customer_Name\" width=\"90px\">客户</th>", page);
            int newer = page.IndexOf("<td>SD2-" + k + "</td><td>Acme Ltd</td><td></td><td>3.00000000</td><td>11.00000000</td><td>12.25000000</td></tr>");
            Assert.True(newer > 0 && page.IndexOf("<td>SD1-" + k + "</td><td>Acme Ltd</td><td></td><td>2.00000000</td><td>10.00000000</td><td>11.50000000</td></tr>") > newer);
            Assert.DoesNotContain("99.00000000", page);
            Assert.Contains("<th field=\"InventoryPriceDTO_RetailPriceNew\" width=\"90px\">零售价</th></tr><tr><td>15.00000000</td></tr>", page);

            page = browser.Text("SA/Common/PriceQuery.aspx?customer=" + k + "n&inventory=" + k + "i&unit=u");
            Assert.DoesNotContain("<td>SD", page);
            Assert.Contains("<tr><td>15.00000000</td></tr>", page);
        }

        /// <summary>034: the lines of the orders of the sign-in date in the order tracking columns (the supplier's name through the order's
        /// partner), newest first; Filter lists the lines that the search's items posted name, whatever their date.</summary>
        [Fact]
        public void OrderTrackingListsTheSignInDatesOrderLinesAndFilterTheSearchedOnes()
        {
            string k = Guid.NewGuid().ToString("N").Substring(0, 8);
            SiteFixture.Sql("insert into aa_partner (id, code, name) values (@p0 || 'v', @p0, 'Parts Co'); insert into aa_inventory (id, code, name) values (@p0 || 'i', @p0, 'Bolt');"
                + " insert into pu_purchaseorder (id, code, voucherdate, idpartner, idmarketingorgan) values (@p0 || 'o1', 'PO1-' || @p0, '2026-03-15', @p0 || 'v', @p1),"
                + " (@p0 || 'o2', 'PO2-' || @p0, '2026-03-15', @p0 || 'v', @p1), (@p0 || 'o3', 'PO3-' || @p0, '2026-03-14', @p0 || 'v', @p1);"
                + " insert into pu_purchaseorder_b (id, idpurchaseorderdto, idinventory, quantity, executedquantity) values (@p0 || 'b1', @p0 || 'o1', @p0 || 'i', 10, 10),"
                + " (@p0 || 'b2', @p0 || 'o2', @p0 || 'i', 5, 2), (@p0 || 'b3', @p0 || 'o3', @p0 || 'i', 1, 0)", k, "4AD74463-E871-4DC1-BEB0-6E6EAA0A6386");
            Browser browser = Pages.SignedIn();

            string page = browser.Text("Purchase/Common/OrderTracking.aspx");
            Assert.Contains("<th field=\"PurchaseOrder_Partner_Name\" width=\"90px\">供应商</th>", page);
            int newer = page.IndexOf("<td>PO2-" + k + "</td><td>Parts Co</td><td>" + k + "</td><td>Bolt</td><td>5.00000000</td><td>2.00000000</td></tr>");
            Assert.True(newer > 0 && page.IndexOf("<td>PO1-" + k + "</td>") > newer);
            Assert.DoesNotContain("PO3-" + k, page);

            string found = browser.PostBack("Purchase/Common/OrderTracking.aspx", page, "PurchaseOrder.Partner.Code=" + k + "&PurchaseOrder.VoucherDate=2026-03-01&PurchaseOrder.VoucherDate_End=2026-03-14&btnFilter=x");
            Assert.Contains("<td>PO3-" + k + "</td><td>Parts Co</td><td>" + k + "</td><td>Bolt</td><td>1.00000000</td><td>0.00000000</td></tr>", found);
            Assert.DoesNotContain("PO1-" + k, found);
        }

        /// <summary>034: a caller's WhereOql of two orders joined by "or" lists those of them on the sign-in date only.</summary>
        [Fact]
        public void OrderTrackingKeepsItsOwnConditionsOnACallersOrClause()
        {
            string k = Guid.NewGuid().ToString("N").Substring(0, 8);
            SiteFixture.Sql("insert into aa_partner (id, code, name) values (@p0 || 'v', @p0, 'Parts Co'); insert into aa_inventory (id, code, name) values (@p0 || 'i', @p0, 'Bolt');"
                + " insert into pu_purchaseorder (id, code, voucherdate, idpartner, idmarketingorgan) values (@p0 || 'o1', 'PO1-' || @p0, '2026-03-15', @p0 || 'v', @p1),"
                + " (@p0 || 'o3', 'PO3-' || @p0, '2026-03-14', @p0 || 'v', @p1); insert into pu_purchaseorder_b (id, idpurchaseorderdto, idinventory, quantity, executedquantity)"
                + " values (@p0 || 'b1', @p0 || 'o1', @p0 || 'i', 1, 0), (@p0 || 'b3', @p0 || 'o3', @p0 || 'i', 1, 0)", k, "4AD74463-E871-4DC1-BEB0-6E6EAA0A6386");

            string page = Pages.SignedIn().Text("Purchase/Common/OrderTracking.aspx?WhereOql=" + Uri.EscapeDataString("PurchaseOrder.Code='PO3-" + k + "' or PurchaseOrder.Code='PO1-" + k + "'"));
            Assert.Contains("<td>PO1-" + k + "</td>", page);
            Assert.DoesNotContain("<td>PO3-" + k + "</td>", page);
        }

        /// <summary>039: the page lays its grids out from their column sets; no page of the project hands it a shortage, so it shows none.</summary>
        [Fact]
        public void QuantityControlOpensWithNoShortageHandedToIt()
        {
            string page = Pages.SignedIn().Text("UA/CommonStock/QuantityControl.aspx?operation=add&Code=SA04");

            Assert.Contains("id=\"RadMultiPage1\"", page);
            Assert.DoesNotContain("TalertOnServer", page);
        }
    }
}
