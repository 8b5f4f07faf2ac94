/*
 * Declares one query contract: callers pass named parameter values and receive the resulting rows
 * as a DataTable.
 */
using Ufida.T.EAP.Report.Interface;
using System.Collections.Generic;
using System.Data;

namespace Ufida.T.SA.Report.Service
{
    public interface ISaleOrderTraceQuery
    {
        DataTable Query(Dictionary<string, object> queryParameters);
    }
}
