// Stand-in for the platform's batch update of an archive (Ufida.T.EAP.Interface.IUpdateValidate).
using Ufida.T.EAP.Data;

namespace Ufida.T.EAP.Interface
{
    public interface IUpdateValidate
    {
        /// <summary>The rows the where clause selects, split into [0] those the field may be set to the value on and [1] the others (with the reason).</summary>
        UFTable[] Validate(Ufida.T.EAP.Domains.DTO dto, string fieldName, string value, string where, string tableName);
        /// <summary>Sets the field to the value on the rows.</summary>
        void Update(string fieldName, string value, UFTable rows, string tableName);
    }
}
