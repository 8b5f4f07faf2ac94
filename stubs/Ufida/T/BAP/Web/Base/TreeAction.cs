// Part of the stand-in for the platform's tree pages (Ufida.T.BAP.Web.Base): what a controller that is an ITree does for its page, the
// card, list and voucher controllers alike: the tree's ajax actions, and the tree the page draws beside the card.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Ufida.T.BAP.Web.Base.AjaxAction;

namespace Ufida.T.BAP.Web.Base
{
    internal static class TreeAction
    {
        /// <summary>"GetTreeData" (the nodes under "value" at "level"), "DeleteTreeNode" and "TreeNodeClick" (the controller's
        /// AjaxClickEvent with the request data).</summary>
        internal static void Run(ITree tree, string action, AjaxActionContext ctx)
        {
            Dictionary<string, object> data = ctx.RequestData;
            if (action == "GetTreeData")
                ctx.ResponseData.Data = tree.GetData(data.ContainsKey("value") ? data["value"] : "root", data.ContainsKey("level") ? Convert.ToInt32(data["level"]) : 0);
            else if (action == "DeleteTreeNode")
                tree.Delete(data["value"], data.ContainsKey("level") ? Convert.ToInt32(data["level"]) : 0);
            else if (action == "TreeNodeClick")
            {
                try
                {
                    ctx.ResponseData = (ResponseData)tree.GetType().GetMethod("AjaxClickEvent", new[] { typeof(Dictionary<string, object>) }).Invoke(tree, new object[] { data });
                }
                catch (System.Reflection.TargetInvocationException e)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

        /// <summary>The tree's side of the page ("tree-side"): its root, named RootName, over the root's nodes; a node has its value
        /// and whether it is a leaf, which the page's script sends back when it is clicked.</summary>
        internal static string Draw(ITree tree)
        {
            return "<div id=\"tree-side\"><ul>" + Node(new TreeNodeInfo { Text = tree.RootName, Value = "root", Items = tree.GetData("root", 0).ToList() }) + "</ul></div>";
        }

        private static string Node(TreeNodeInfo node)
        {
            return "<li data-value=\"" + HttpUtility.HtmlAttributeEncode(node.Value) + "\" data-leaf=\"" + node.IsLeaf.ToString().ToLowerInvariant() + "\">"
                + HttpUtility.HtmlEncode(node.Text) + (node.Items.Count == 0 ? "" : "<ul>" + string.Concat(node.Items.Select(Node)) + "</ul>") + "</li>";
        }
    }
}
