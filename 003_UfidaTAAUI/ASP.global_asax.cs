namespace ASP
{
    /// <summary>The class ASP.NET makes of site/Global.asax (over 002's global_asax), as the page's ApplicationInstance names it.</summary>
    public class global_asax : global::global_asax
    {
    }
}
