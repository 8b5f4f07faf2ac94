/*
 * Runs two print-service user controls in process, without HTTP. Each is subclassed to create the
 * protected child controls that markup would normally supply and to expose its handlers.
 * DoubleSelectList is driven directly. DetailSetContent is loaded inside a Page that processes a
 * fake request, because its Page_Load reads the request's _templatetype.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using Xunit;

namespace Pages1.Tests
{
    /// <summary>The print-services user controls 019 DetailSetContent and 020 DoubleSelectList, in process (nothing embeds them over HTTP).</summary>
    public class PrintControlsTests
    {
        /// <summary>
        /// Supplies both list boxes. The left one allows multiple selection so that two items can
        /// be moved at once; it starts with A, B and C.
        /// </summary>
        private class Picker : printservices_DoubleSelectList
        {
            public Picker()
            {
                leftList = new ListBox { SelectionMode = ListSelectionMode.Multiple };
                rightList = new ListBox();
                leftList.Items.AddRange(new[] { new ListItem("A"), new ListItem("B"), new ListItem("C") });
            }

            public ListBox Left { get { return leftList; } }
            /// <summary>
            /// The click handlers are called with a null sender because they are given no sender
            /// here.
            /// </summary>
            public void Right() { toRight_Click(null, EventArgs.Empty); }
            public void AllLeft() { toLeftAll_Click(null, EventArgs.Empty); }
        }

        [Fact]
        public void PickerMovesTheSelectedItemsAndBackAll()
        {
            var picker = new Picker();
            picker.Left.Items[0].Selected = picker.Left.Items[2].Selected = true;
            picker.Right();

            // GetSelectItems returns the right list and Items returns the left one: moving A and C
            // right leaves only B on the left.
            Assert.Equal(new[] { "A", "C" }, picker.GetSelectItems().Cast<ListItem>().Select(i => i.Text));
            Assert.Equal(new[] { "B" }, picker.Items.Cast<ListItem>().Select(i => i.Text));
            picker.AllLeft();
            // Moving all back appends the right list's items after B, giving B, A, C, and empties
            // the right list.
            Assert.Equal(new[] { "B", "A", "C" }, picker.Items.Cast<ListItem>().Select(i => i.Text));
            Assert.Empty(picker.GetSelectItems());
        }

        /// <summary>
        /// FillBlankRow starts checked and PrintPaging starts hidden, so the assertions can only
        /// pass if Page_Load changes both.
        /// </summary>
        private class Detail : DetailSetContent
        {
            public Detail()
            {
                RowsAdaptive = new RadioButton { ID = "RowsAdaptive" };
                RowsFixed = new RadioButton { ID = "RowsFixed" };
                FixRows = new TextBox { ID = "FixRows" };
                FillBlankRow = new CheckBox { ID = "FillBlankRow", Checked = true };
                PrintPaging = new CheckBox { ID = "PrintPaging", Visible = false };
            }

            public CheckBox FillBlank { get { return FillBlankRow; } }
            public CheckBox Paging { get { return PrintPaging; } }
            public string AdaptiveClick { get { return RowsAdaptive.Attributes["onclick"]; } }
            public void Load() { Page_Load(null, EventArgs.Empty); }
        }

        /// <summary>
        /// Processing a request through this Page gives Page_Load a live Request. The control is
        /// added and loaded during OnLoad, so by then the request is set up.
        /// </summary>
        private class Host : System.Web.UI.Page
        {
            public readonly Detail Detail = new Detail();

            protected override void OnLoad(EventArgs e)
            {
                Controls.Add(Detail);
                Detail.Load();
            }
        }

        [Fact]
        public void DetailSettingsOfTemplateType2OfferPagingAndNoBlankRows()
        {
            var host = new Host();
            // The query string sets _templatetype=2, and TextWriter.Null discards the rendered
            // response.
            host.ProcessRequest(new HttpContext(new HttpRequest("", "http://127.0.0.1/CommonPage/printservices/x.aspx", "_templatetype=2"), new HttpResponse(TextWriter.Null)));
            Detail detail = host.Detail;

            Assert.True(detail.Paging.Visible);
            // For template type 2 the blank-row box must end both unchecked and disabled.
            Assert.False(detail.FillBlank.Checked || detail.FillBlank.Enabled);
            // The adaptive-rows radio button gets an onclick script that reaches the FixRows box
            // by its ID, which is why the ID is set in Detail.
            Assert.Contains("document.getElementById('FixRows')", detail.AdaptiveClick);
        }
    }
}
