/*
 * Business entity for DTO properties that adds nothing to the template, so creation, update,
 * deletion and validation follow BusinessEntityTemplate's default behavior for DTOPropertyDTO.
 */
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.Dal;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.BAP.BusinessApplication.Services;
using Ufida.T.EAP.MetaInfo.Enums;
using Ufida.T.EAP.MetaInfo.Services.Impl;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.IDE.BE
{
    /// <summary>
    /// DTO属性业务实体类
    /// </summary>
    public class DTOPropertyBE : BusinessEntityTemplate<DTOPropertyDTO>
    {
        public DTOPropertyBE()
            : base()
        {
        }
    }
}
