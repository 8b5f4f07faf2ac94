using Site.Tests;
using Xunit;

namespace Pages2.Tests
{
    /// <summary>The list pages whose grids take their columns from a column set (eap_columnset): 036 price query, 034 order
    /// tracking, 039 quantity control.</summary>
    [Collection("site")]
    public class ColumnSetPagesTests
    {
        /// <summary>A column set of that name with the columns "field|caption|display|system|width|sort".</summary>
        private static void ColumnSet(string name, params string[] columns)
        {
            SiteFixture.Sql("delete from eap_columnset where solutionid in (select id from eap_columnsetsolution where name = @p0); delete from eap_columnsetsolution where name = @p0;"
                + " insert into eap_columnsetsolution (id, name) values (@p0, @p0)", name);
            for (int i = 0; i < columns.Length; i++)
            {
                string[] c = columns[i].Split('|');
                SiteFixture.Sql("insert into eap_columnset (id, solutionid, colpos, field, caption, display, issystem, width, ordermode) values (md5(@p0 || @p1), @p0, @p2, @p1, @p3, @p4, @p5, nullif(@p6, '')::int, nullif(@p7, ''))",
                    name, c[0], i + 1, c[1], int.Parse(c[2]), int.Parse(c[3]), c[4], c[5]);
            }
        }

        /// <summary>036: the customer's deliveries of the item and unit, newest first, in the columns of the column set (the hidden id
        /// column kept, the customer's name looked up), and the item's price list.</summary>
        [Fact]
        public void PriceQueryShowsTheCustomersDeliveriesAndThePriceListInTheColumnSetsColumns()
        {
            SiteFixture.Sql("delete from sm_accinformation where sysid = 'SA' and name = 'IsAmountBySaleDelivery'; delete from sa_saledelivery_b where id like 'tst14%'; delete from sa_saledelivery where id like 'tst14%';"
                + " delete from aa_inventoryprice where id = 'tst14-p'; delete from aa_partner where id = 'tst14-c';"
                + " insert into aa_partner (id, code, name) values ('tst14-c', 'C14', 'Acme Ltd');"
                + " insert into sa_saledelivery (id, code, voucherdate, idcustomer) values ('tst14-d1', 'SD-1', '2026-03-01', 'tst14-c'), ('tst14-d2', 'SD-2', '2026-03-09', 'tst14-c');"
                + " insert into sa_saledelivery_b (id, idsaledeliverydto, idinventory, idunit, origtaxprice) values ('tst14-l1', 'tst14-d1', 'tst14-i', 'tst14-u', 11.5),"
                + " ('tst14-l2', 'tst14-d2', 'tst14-i', 'tst14-u', 12.25), ('tst14-l3', 'tst14-d2', 'tst14-other', 'tst14-u', 99);"
                + " insert into aa_inventoryprice values ('tst14-p', 'tst14-i', 'tst14-u', 15)");
            ColumnSet("SaleDeliveryHistoryPrice", "SaleDelivery.Code|Delivery|1|0|100|", "SaleDelivery.Customer.Name|Customer|1|0||",
                "SaleDeliveryDetailDTO.OrigTaxPrice|Price|1|0|80|", "SaleDelivery.ID|Id|0|1||", "SaleDelivery.Memo|Memo|0|0||");
            ColumnSet("SaleDeliveryHistoryPrice_1", "InventoryPriceDTO.RetailPriceNew|Retail price|1|0||");

            string page = Pages.SignedIn().Text("SA/Common/PriceQuery.aspx?customer=tst14-c&inventory=tst14-i&unit=tst14-u");

            Assert.Contains("<th field=\"SaleDelivery_Code\" width=\"100px\">Delivery</th><th field=\"SaleDelivery_Customer_Name\" width=\"90px\">Customer</th>"
                + "<th field=\"SaleDeliveryDetailDTO_OrigTaxPrice\" width=\"80px\">Price</th><th field=\"SaleDelivery_ID\" width=\"90px\" hidden>Id</th></tr>"
                + "<tr><td>SD-2</td><td>Acme Ltd</td><td>12.25000000</td><td>tst14-d2</td></tr><tr><td>SD-1</td><td>Acme Ltd</td><td>11.50000000</td><td>tst14-d1</td></tr></table>", page);
            Assert.Contains("<th field=\"InventoryPriceDTO_RetailPriceNew\" width=\"90px\">Retail price</th></tr><tr><td>15.00000000</td></tr>", page);
        }

        /// <summary>034: the lines of the orders of the login date in the column set's columns (the supplier's name through the order's
        /// partner), sorted as the column set says; Filter lists the lines of the order the user's search plan names.</summary>
        [Fact]
        public void OrderTrackingListsTheLoginDatesOrderLinesSortedAsTheColumnSetSays()
        {
            Pages.Resource("UA", "btnFilter", "btnCancel", "btnOK", "btnSetFilter", "btnColumnSet");
            SiteFixture.Sql("delete from pu_purchaseorder_b where id like 'tst14%'; delete from pu_purchaseorder where id like 'tst14%'; delete from aa_partner where id = 'tst14-v';"
                + " delete from aa_inventory where id = 'tst14-i'; insert into aa_partner (id, code, name) values ('tst14-v', 'V14', 'Parts Co');"
                + " insert into aa_inventory (id, code, name) values ('tst14-i', 'I14', 'Bolt');"
                + " insert into pu_purchaseorder (id, code, voucherdate, idpartner, idmarketingorgan) values ('tst14-o1', 'T14-1', '2026-03-15', 'tst14-v', '4AD74463-E871-4DC1-BEB0-6E6EAA0A6386'),"
                + " ('tst14-o2', 'T14-2', '2026-03-15 10:00', 'tst14-v', '4AD74463-E871-4DC1-BEB0-6E6EAA0A6386'), ('tst14-o3', 'T14-3', '2026-03-14', 'tst14-v', '4AD74463-E871-4DC1-BEB0-6E6EAA0A6386');"
                + " insert into pu_purchaseorder_b (id, idpurchaseorderdto, idinventory, quantity, executedquantity) values ('tst14-b1', 'tst14-o1', 'tst14-i', 10, 10),"
                + " ('tst14-b2', 'tst14-o2', 'tst14-i', 5, 2), ('tst14-b3', 'tst14-o3', 'tst14-i', 1, 0)");
            SiteFixture.Sql("delete from eap_searchplanitem_ext where planid = 'tst14-pp'; delete from eap_searchplaninfo_ext where id = 'tst14-pp'; delete from eap_searchitem_ext where id = 'tst14-ps1';"
                + " delete from eap_searchinfo_ext where id = 'tst14-ps'; insert into eap_searchinfo_ext (id, name) values ('tst14-ps', 'PU_PurchaseOrderTracking');"
                + " insert into eap_searchitem_ext (id, searchid, fieldname, fieldtitle, controltype, status1) values ('tst14-ps1', 'tst14-ps', 'PurchaseOrder.Code', 'Order', 'TextBox', 16);"
                + " insert into eap_searchplaninfo_ext (id, searchid, planname, userid) values ('tst14-pp', 'tst14-ps', 'Mine', @p0);"
                + " insert into eap_searchplanitem_ext (id, planid, searchitemid, ordernum, beginvalue) values ('tst14-pp1', 'tst14-pp', 'tst14-ps1', 1, '')", SiteFixture.IdA);
            ColumnSet("PurchaseOrderTrack", "PurchaseOrder.Code|Order|1|0||desc", "PurchaseOrder.Partner.Name|Supplier|1|0||", "Inventory.Name|Item|1|0||",
                "PurchaseOrderDetailDTO.ExecutedQuantity|Received|1|0||");

            Browser browser = Pages.SignedIn();
            string page = browser.Text("Purchase/Common/OrderTracking.aspx");

            Assert.Contains("<th field=\"PurchaseOrder_Partner_Name\" width=\"90px\">Supplier</th>", page);
            Assert.Contains("<tr><td>T14-2</td><td>Parts Co</td><td>Bolt</td><td>2.00000000</td></tr><tr><td>T14-1</td><td>Parts Co</td><td>Bolt</td><td>10.00000000</td></tr>", page);
            Assert.DoesNotContain("T14-3", page);
            Assert.Contains("</th></tr><tr><td>T14-3</td><td>Parts Co</td><td>Bolt</td><td>0.00000000</td></tr></table>",
                browser.PostBack("Purchase/Common/OrderTracking.aspx", page, "PurchaseOrder.Code=T14-3&btnFilter=x"));
        }

        /// <summary>039: the page builds its five grids from their column sets; with no shortage handed to it, it shows none.</summary>
        [Fact]
        public void QuantityControlOpensWithItsColumnSets()
        {
            Pages.Resource("UA", "UACurrentStock01");
            ColumnSet("AvailableCurrentStockDtoControl", "Inventory.Code|Item|1|0||");

            string page = Pages.SignedIn().Text("UA/CommonStock/QuantityControl.aspx?operation=add&Code=SA04");

            Assert.Contains("id=\"RadMultiPage1\"", page);
            Assert.DoesNotContain("TalertOnServer", page);
        }
    }
}
