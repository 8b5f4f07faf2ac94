/*
 * Calls the designer's card and list controllers in-process through Post, then checks the outcome
 * through the services or the list controllers. Cards follow New, fill, Save: New returns the
 * blank DTO for a tree node, the test fills it, and Save stores it. SignedInRequest gives the
 * list's click a current HttpContext with a session. The test clears that context in a finally
 * block so it cannot reach other tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.IDE.Interface;
using Ufida.T.IDE.LANVAVIA;
using Xunit;

// The metadata designer's card and list controllers (089), called as the ajaxpro handler calls them: the page's script posts
// an action and its data as JSON to ExecuteAjaxActionInternal (the card's "dto" is the DTO the card shows); the services
// behind them are 088's, on PostgreSQL (scripts/db.sh start).
public class ControllerTests
{
    /// <summary>
    /// Per-run suffix for names and codes, so rows saved by earlier runs never clash.
    /// </summary>
    private static readonly string run = Guid.NewGuid().ToString("N").Substring(0, 8);

    /// <summary>The action as the handler runs it: the arguments from the posted JSON.</summary>
    private static ResponseData Post(dynamic controller, string action, object data)
    {
        // Round-tripping through JObject turns anonymous objects into nested JObjects and plain
        // values; the parameter is dynamic, so the call binds to whichever controller is passed.
        return controller.ExecuteAjaxActionInternal(action, JObject.FromObject(data).ToObject<Dictionary<string, object>>());
    }

    [Fact]
    public void EntityCardSavesEntityWithItsStandardPropertiesThatThePackageTreeLists()
    {
        var packages = (IDTOPackageService)ServiceFactory.getService(typeof(IDTOPackageService));
        DTOPackageDTO package = packages.GetInstance(null);
        package.Name = "WebPkg" + run;
        package.Title = "页面包" + run;
        package.Ns = "Web.Test";
        packages.Create(package);

        // Passing the package ID as NodeValue places the new entity in that package.
        var dto = (DTOObjDTO)Post(new DTOObjEditController(), "New", new { NodeValue = package.ID }).Data;
        dto.Name = "WebEntity" + run;
        dto.Title = "页面实体";
        dto.TableName = "webentity" + run;
        Post(new DTOObjEditController(), "Save", new { dto });

        // GetData with the package ID and level 1 lists the package's entities; the single node
        // shows the entity's title and is a leaf.
        var node = new ReferListController().GetData(package.ID, 1).Single();
        Assert.True(node.Text == "页面实体" && node.IsLeaf);
        // The test adds no properties, yet seven standard ones are read back, sorted by name for
        // the comparison.
        Assert.Equal(new[] { "Code", "CreatedTime", "ID", "Name", "Ts", "Updated", "UpdatedBy" },
            ((IDTOObjService)ServiceFactory.getService(typeof(IDTOObjService))).FindById(node.Value).DTOPropertyDTOs.Select(p => p.Name).OrderBy(n => n).ToArray());
    }

    [Fact]
    public void MenuCardAddsMenuThatTheMenuTreeLists()
    {
        var dto = (MenuInfoDTO)Post(new MenuEditController(), "New", new { NodeValue = "root" }).Data;
        dto.Code = "W" + run;
        dto.Name = "页面菜单";
        Post(new MenuEditController(), "Save", new { dto });

        var nodes = new MenuListController().GetData("root", 0);
        // The menu tree labels each node with its code and name joined by a space.
        Assert.Contains(nodes, n => n.Value == "W" + run && n.Text == "W" + run + " 页面菜单" && n.IsLeaf);
    }

    /// <summary>The request the list's tree click runs in: a session with the signed-in user.</summary>
    private static void SignedInRequest()
    {
        // A bare request and a response writing to a string are enough to build the context; the
        // session is in-process, new and writable, with a 20-minute timeout.
        var context = new System.Web.HttpContext(new System.Web.HttpRequest("", "http://127.0.0.1/", ""), new System.Web.HttpResponse(new System.IO.StringWriter()));
        var session = new System.Web.SessionState.HttpSessionStateContainer("s" + run, new System.Web.SessionState.SessionStateItemCollection(),
            new System.Web.HttpStaticObjectsCollection(), 20, true, System.Web.HttpCookieMode.UseCookies, System.Web.SessionState.SessionStateMode.InProc, false);
        System.Web.SessionState.SessionStateUtility.AddHttpSessionStateToContext(context, session);
        // The signed-in user is stored in the session under UserInfo.
        context.Session["UserInfo"] = new Ufida.T.EAP.DataStruct.Context.UserInfo { UserID = "1", UserName = "demo" };
        // The current context stays set until cleared, which is why the caller resets it in
        // finally.
        System.Web.HttpContext.Current = context;
    }

    [Fact]
    public void ColumnSetSolutionCardSavesSolutionOfEntityThatTheListShows()
    {
        var entities = (IDTOObjService)ServiceFactory.getService(typeof(IDTOObjService));
        DTOObjDTO entity = entities.GetInstance(null);
        entity.Name = "WebColumns" + run;
        entity.TableName = "webcolumns" + run;
        entity.DTOPropertyDTOs.Add(new DTOPropertyDTO { Name = "ID", Title = "ID", Type = "ID", FieldName = "id" });
        entities.Create(entity);

        // isDTO carries the entity ID, and New fills the solution's DtoName from that entity.
        var dto = (ColumnSetSolutionDTO)Post(new ColumnSetSolutionEditController(), "New", new { NodeValue = "root", isDTO = entity.ID }).Data;
        Assert.Equal(entity.Name, dto.DtoName);
        dto.Name = "WebColumns" + run;
        dto.Title = "页面列集";
        Post(new ColumnSetSolutionEditController(), "Save", new { dto });

        var list = new ColumnSetSolutionListController();
        SignedInRequest();
        ResponseData rows;
        try
        {
            // The click passes the entity ID as NodeValue with isDTO true and asks for the first
            // page of 20 rows.
            rows = list.AjaxClickEvent(new Dictionary<string, object>
                { { "NodeValue", entity.ID.ToString() }, { "isDTO", "true" }, { "PageIndex", 1 }, { "PageSize", 20 } });
        }
        finally
        {
            System.Web.HttpContext.Current = null;
        }
        // The data comes back as a UFTable whose first row is the saved solution.
        Assert.Equal("页面列集", ((Ufida.T.EAP.Data.UFTable)rows.Data)[0]["Title"]);
    }
}
