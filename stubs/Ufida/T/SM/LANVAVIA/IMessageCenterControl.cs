// Stand-in for the platform's contract of the message-rule pages (Ufida.T.SM.LANVAVIA.IMessageCenterControl): the controls a message
// rule is read from and shown in.
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Ufida.T.EAP.WebControls;

namespace Ufida.T.SM.LANVAVIA
{
    public interface IMessageCenterControl
    {
        RefComboBox MessageObjectControl { get; }
        RefComboBox MessageTypeControl { get; }
        string MessageTypeEnum { get; }
        HtmlInputButton SearchOptionControl { get; }
        Button BtnOK { get; }
        HtmlInputButton SetSMSTemplateControl { get; }
        HtmlInputButton SendTimeControl { get; }
        HtmlInputCheckBox ChkControlSendNum { get; }
        CheckBox ChkInterMessage { get; }
        CheckBox ChkMail { get; }
        CheckBox ChkSMS { get; }
        RefComboBox RcbPriority { get; }
        TextBox TxtMessageCode { get; }
        TextBox TxtMessageName { get; }
        TextBox TxtSendNum { get; }
        CheckBoxList AccReceiversControl { get; }
        HtmlGenericControl AccReceiversContainer { get; }
        HtmlGenericControl GridContainer { get; }
        RefComboBox PriorityControl { get; }
    }
}
