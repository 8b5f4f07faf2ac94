/*
 * Business entity for CreateNewDTO records that keeps every default behavior of
 * BusinessEntityTemplate.
 */
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.Domains;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.BAP.BusinessApplication.Services;
using Ufida.T.EAP.MetaInfo.Enums;
namespace Ufida.T.IDE.BE
{
    public class ExportMetaDataBE : BusinessEntityTemplate<CreateNewDTO>
    {
        public ExportMetaDataBE()
        {
        }
    }
}
