// Stand-in for the platform's kinds of search item editor (Ufida.T.EAP.QueryExt.DTO.ControlType).
namespace Ufida.T.EAP.QueryExt.DTO
{
    public enum ControlType
    {
        TextControl, ViewControl, Select, FixedCondition, Bool, Combo, DatePicker, DateTime, DateTimeWithTime, EnumComboBox,
        MaskEdit, NumberEdit, Reference, ReferenceGrid, SearchBox, TextBox, CheckBox, ComboBox, ComboBoxList,
        DateRangeDropDown, MultiRefTextBox, PersonNameTextBox
    }
}
