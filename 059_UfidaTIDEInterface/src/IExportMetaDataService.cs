/*
 * Contract for CreateNewDTO that inherits the generic entity interfaces. Both SQL exporters take a
 * menu code and return a string-to-string dictionary.
 */
namespace Ufida.T.IDE.Interface
{
    using Ufida.T.BAP.Base;
    using Ufida.T.EAP.MetaInfo;
    using System.Collections.Generic;

    public interface IExportMetaDataService : IEntityService<CreateNewDTO>, IPrintCount<CreateNewDTO>, IEntityFindService<CreateNewDTO>
    {
        Dictionary<string, string> ExportDiffSql(string menuCode, CreateNewDTO dto);
        Dictionary<string, string> ExportFullSql(string menuCode, CreateNewDTO dto);
        /// <summary>
        /// Takes such a dictionary along with a path and a MenuInfoDTO, and returns a string.
        /// </summary>
        string OutputMetaDataZip(string path, MenuInfoDTO dto, Dictionary<string, string> dic);
    }
}
