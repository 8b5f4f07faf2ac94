/// <summary>
/// Holds four settable strings, Id, Name, Code and Cardcode, each null until assigned and never
/// validated.
/// </summary>
public class MemberAccuracyQueryRes
{
    public string Id
    {
        get;
        set;

    }
    public string Name
    {
        get;
        set;
    }
    public string Code
    {
        get;
        set;
    }
    public string Cardcode
    {
        get;
        set;
    }
}
