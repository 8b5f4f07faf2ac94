/*
 * Provides a two-list picker control: candidates are loaded into the left list through Items, and
 * the button handlers move selected or all entries between the left and right lists. The right
 * list holds the chosen set that GetSelectItems returns. SetSelectItems preselects entries by
 * moving matching items across, so the left list must be filled before it is called. LeftTitle and
 * RightTitle show their labels only once assigned, and Title sets the panel's group caption.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;

public class printservices_DoubleSelectList : System.Web.UI.UserControl
{
    protected global::System.Web.UI.WebControls.Label LabelItem;
    
    protected global::System.Web.UI.WebControls.Label LabelSelect;
    
    protected global::System.Web.UI.WebControls.ListBox leftList;
    
    protected global::System.Web.UI.WebControls.Button toRight;
    
    protected global::System.Web.UI.WebControls.Button toLeft;
    
    protected global::System.Web.UI.WebControls.Button toRightAll;
    
    protected global::System.Web.UI.WebControls.Button toLeftAll;
    
    protected global::System.Web.UI.WebControls.ListBox rightList;
    
    protected global::System.Web.UI.WebControls.Panel maincontainer;
    
    protected global::System.Web.Profile.DefaultProfile Profile {
        get {
            return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }
    
    protected global::System.Web.HttpApplication ApplicationInstance {
        get {
            return this.Context.ApplicationInstance;
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Exposes the left list, which is the pool of items not yet chosen, rather than both lists.
    /// </summary>
    public ListItemCollection Items
    {
        get
        {
            return this.leftList.Items;
        }
    }
    public string LeftTitle
    {
        set
        {
            this.LabelItem.Visible = true;
            this.LabelItem.Text = value;
        }
    }
    public string RightTitle
    {
        set
        {
            this.LabelSelect.Visible = true;
            this.LabelSelect.Text = value;
        }
    }

    public string Title
    {
        get
        {
            return this.maincontainer.GroupingText;
        }
        set
        {
            this.maincontainer.GroupingText = value;
        }
    }

    public void ClearAll()
    {
        leftList.Items.Clear();
        rightList.Items.Clear();
    }

    /// <summary>
    /// 获得被选择的项
    /// </summary>
    public ListItemCollection GetSelectItems()
    {
        return this.rightList.Items;
    }

    /// <summary>
    /// 设置数据
    /// </summary>
    public void SetSelectItems(ListItemCollection items)
    {
        foreach (ListItem li in items)
        {
            // ListItem equality compares Text and Value, so a separately built item with the same
            // pair still matches. The passed instance, not the left one, is what lands in the
            // right list.
            if (this.Items.Contains(li))
            {
                this.Items.Remove(li);
                this.rightList.Items.Add(li);
            }
        }
    }

    protected void toRight_Click(object sender, EventArgs e)
    {
        int[] selectIndex = leftList.GetSelectedIndices();
        if (selectIndex.Length > 0)
        {
            // Moved items keep Selected as true, so clearing first leaves only the newly moved
            // items highlighted on the right.
            rightList.ClearSelection();
            foreach (int i in selectIndex)
            {

                ListItem li = this.leftList.Items[i];
                rightList.Items.Add(li);
            }
            // The selected indices are in ascending order, so they are removed from the last one
            // backward. For a selection of [1,3], removing 1 first would shift the item at 3 down
            // to 2.
            for (int j = 0; j < selectIndex.Length; j++)
            {
                this.leftList.Items.RemoveAt(selectIndex[selectIndex.Length - 1 - j]);
            }
            this.leftList.ClearSelection();
            // Selects the last remaining left item, or none (-1) when the list is now empty.
            this.leftList.SelectedIndex = leftList.Items.Count > 0 ? leftList.Items.Count - 1 : -1;
        }
    }
    protected void toLeft_Click(object sender, EventArgs e)
    {
        int[] selectIndex = rightList.GetSelectedIndices();
        if (selectIndex.Length > 0)
        {
            leftList.ClearSelection();
            foreach (int i in selectIndex)
            {
                ListItem li = rightList.Items[i];
                leftList.Items.Add(li);
            }
            for (int i = 0; i < selectIndex.Length; i++)
            {
                this.rightList.Items.RemoveAt(selectIndex[selectIndex.Length - 1 - i]);
            }
            this.rightList.ClearSelection();
            // Unlike toRight_Click, this selects the first remaining item rather than the last.
            this.rightList.SelectedIndex = this.rightList.Items.Count > 0 ? 0 : -1;
        }
    }
    protected void toRightAll_Click(object sender, EventArgs e)
    {
        // The selection flag is reset so the moved items do not arrive highlighted. The list is
        // cleared only after the loop because removing items inside the foreach would break its
        // enumeration.
        foreach (ListItem li in this.leftList.Items)
        {
            li.Selected = false;
            this.rightList.Items.Add(li);
        }
        this.leftList.Items.Clear();

    }
    protected void toLeftAll_Click(object sender, EventArgs e)
    {
        foreach (ListItem li in this.rightList.Items)
        {
            li.Selected = false;
            this.leftList.Items.Add(li);
        }

        this.rightList.Items.Clear();
    }
}
