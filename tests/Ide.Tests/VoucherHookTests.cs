/*
 * Builds a voucher definition and a rendered voucher by hand, runs the load hook once, and checks
 * the delid that each rendered piece receives. The rendered pieces are set up to correspond to the
 * definitions: the label's ID equals the definition's Name, the tab's ID is tab_ plus the tab
 * name, the grid holds the table definition as its TableInfo, and the column's ColumnName equals
 * the column definition's Name.
 */
using Smart.Web.UI.WebControls;
using Ufida.T.EAP.AppBase;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Voucher.WebComponent;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.WebControls.Grid;
using Ufida.T.IDE.Voucher;
using Xunit;

// 090's render hook: each visible part of a rendered voucher is tagged with the id of the definition behind it.
public class VoucherHookTests
{
    [Fact]
    public void RenderedVoucherPartsAreTaggedWithTheirDefinitions()
    {
        var info = new VoucherInfo();
        info.LabelControls.Add(new LabelControlInfo { ID = "L1", Name = "Code" });
        info.Tabs.Add(new TabInfo { ID = "T1", Name = "Head" });
        var table = new Ufida.T.EAP.SystemObject.TongGrid.TableInfo { ID = "G1" };
        table.Columns.Add(new Ufida.T.EAP.SystemObject.TongGrid.TableColumnInfo { ID = "C1", Name = "Qty" });

        var voucher = new WebVoucher();
        // The attribute is read from the label's inner control, not from the label itself.
        var label = new LabelControl { ID = "Code", ctlControl = new System.Web.UI.WebControls.TextBox() };
        voucher.LabelControls.Add(label);
        var tab = new Tab { ID = "tab_Head" };
        voucher.HeadTabs.Tabs.Add(tab);
        var grid = new TongGrid { TableInfo = table };
        var column = new SmartGridColumn("Qty", "数量") { ColumnName = "Qty" };
        grid.Columns.Add(column);
        voucher.Grids.Add(grid);

        new LoadIDELoadVoucherInfo().AppEventHandler(voucher, new AppEventArgs(info));

        Assert.Equal("L1", label.ctlControl.Attributes["delid"]);
        Assert.Equal("T1", tab.Attributes["delid"]);
        Assert.Equal("G1", grid.Attributes["delid"]);
        Assert.Equal("C1", column.DelID);
    }
}
