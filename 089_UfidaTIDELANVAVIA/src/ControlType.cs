/*
 * Assigns fixed integer ids 0 to 11 to labels, inputs and buttons for server login, database
 * selection and export.
 */
namespace Ufida.T.IDE.LANVAVIA
{
    public enum ControlType : int
    {
        lblserver = 0,
        txtserver = 1,
        lblusername = 2,
        txtusername = 3,
        lblpwd = 4,
        txtpwd = 5,
        btnconn = 6,
        lbldb = 7,
        ddldb = 8,
        btnok = 9,
        btnexportdiffsql = 10,
        lblstatus = 11,
    }
}
