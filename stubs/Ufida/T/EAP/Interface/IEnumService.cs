// Stand-in for the platform's user-enumeration service (Ufida.T.EAP.Interface.IEnumService).
using System.Collections;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Interface
{
    public interface IEnumService
    {
        /// <summary>The items of the enumeration (eap_EnumItem.idEnum) that meet the condition (SQL over the item's columns), by code.</summary>
        EnumItem[] getEnumValues(string enumId, string where);
        public System.Collections.Generic.IList<EnumItem> getEnumValuesByName(string enumName, string where, int count);
        EnumItem[] GetEnumItems(string enumId, int kind);
        IList ConcreteExportData(string voucherName, string condition);
        void ConcreteImportData(string voucherName, Domains.DTO dto);
        SystemObject.TongGrid.TableInfo GetEnumMetaData(string name);
        EnumItem getEnumItem(string id);
        EnumItem GetEnumItembyCode(string enumName, string code);
        EnumItem getEnumValue(string enumName, string code);
        Ufida.T.EAP.Domains.EnumItem getEnumItembyEnumNameItemName(string enumName, string itemName);
        EnumObj getEnumByName(string enumName);
        EnumObj getEnumByEnumName(string enumName);
        EnumObj getEnum(string enumId);
        EnumObj getEnum(string enumId, bool fromCache);
        bool IsFreeValuebyEnumId(string enumId);
        int GetMaxPosition(string enumId);
        string GetNewEnumCode(string enumId);
        void addEnumValue(string enumId, EnumItem item);
    }
}
