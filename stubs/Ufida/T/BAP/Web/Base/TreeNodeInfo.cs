// Stand-in for the platform's tree node of the web tree controls (Ufida.T.BAP.Web.Base.TreeNodeInfo): text, value and whether it is a leaf.
using System;

namespace Ufida.T.BAP.Web.Base
{
    [Serializable]
    public class TreeNodeInfo
    {
        public string Text { get; set; }
        public string Value { get; set; }
        public bool IsLeaf { get; set; }
        public string ImageUrl { get; set; }

        /// <summary>The child nodes.</summary>
        public System.Collections.Generic.List<TreeNodeInfo> Items { get; set; } = new System.Collections.Generic.List<TreeNodeInfo>();

        private readonly System.Collections.Generic.Dictionary<string, object> attributes = new System.Collections.Generic.Dictionary<string, object>();

        /// <summary>Further values the client tree reads from the node, by name.</summary>
        public System.Collections.Generic.Dictionary<string, object> Attributes { get { return attributes; } }
    }
}
