// Stand-in for the platform's tree contract of a voucher page (Ufida.T.BAP.Web.Base.ITree): the tree the page shows beside the card.
using System.Collections.Generic;

namespace Ufida.T.BAP.Web.Base
{
    public interface ITree
    {
        string AddUrl { get; }
        string FunctionCode { get; }
        string RootName { get; }
        bool Visible { get; }
        /// <summary>The child nodes of the node (value "root" for the tree's root) at that depth.</summary>
        IList<TreeNodeInfo> GetData(object value, int level);
        void Delete(object value, int level);
    }
}
