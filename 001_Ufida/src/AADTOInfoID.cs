using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

/// <summary>
/// 资料基本信息的常量定义
/// </summary>
public static class AADTOInfoID
{
    //Department documentID
    public const string Department = "E33ED318-C068-43F1-BA06-A337B8426224";

    //Employee documentID
    public const string Empolyee = "A432622C-BB3E-4B25-BB7B-AFF537656801";

    //Warehouse documentID
    public const string Warehouse = "8482AFB1-5844-4A8F-93D6-78ED5F023A29";

    //User documentID
    public const string User = "BA89437E-0DD8-4994-B37E-141BBE1DFE20";

    //InCome documentID
    public const string InCome = "8AF4C088-D60D-4223-B57B-63D7CC935C19";

    //Inventory documentID
    public const string Inventory = "A0908E13-3226-455D-A449-B673CFFFF454";

    //AdminGroup documentID
    public const string AdminGroup = "F4CD8148-6B07-4E49-97DA-BC3C97049CA2";

    //DocType documentID 单据类型
    public const string DocTypeID = "AC334CA0-AB58-40C1-B8A2-702DEAB84FE6";

    //Account documentID 科目
    public const string AccountID = "9BF5FEC5-165A-4973-A147-BCC57D627765";

    //BankAccount documentID 银行账户
    public const string BankAccountID = "D37E127F-3BE5-4E6E-ADC6-D7A508A8A258";

    //Project documentID 项目
    public const string ProjectID = "627E1FF4-5A94-4F48-864D-8F2C67658E2A";

    //Store documentID
    public const string Store = "7DD82B93-5B29-4F6E-A567-66E9EA2B3B91";
}
