using System;
using Site.Tests;
using Xunit;

namespace Pages3.Tests
{
    /// <summary>056 wfmanage.aspx: the condition plans (search plans kept by id) of a workflow scheme.</summary>
    [Collection("site")]
    public class WorkflowSearchPlanTests
    {
        /// <summary>A plan is described by its items' values; kept in the session before it is removed, it is written back by
        /// RecoverSearchPlan with its items.</summary>
        [Fact]
        public void ConditionPlanIsDescribedRemovedAndRecovered()
        {
            string plan = Guid.NewGuid().ToString("N");
            SiteFixture.Sql("delete from eap_searchitem_ext where id in ('tst-wf-1', 'tst-wf-2');"
                + " insert into eap_searchitem_ext (id, searchid, fieldname, fieldtitle) values ('tst-wf-1', 'tst-wf', 'SaleOrderDTO.Amount', 'Amount'), ('tst-wf-2', 'tst-wf', 'SaleOrderDTO.Customer', 'Customer');"
                + " insert into eap_searchplaninfo_ext (id, searchid, planname) values (@p0, 'tst-wf', 'Big orders');"
                + " insert into eap_searchplanitem_ext (id, planid, searchitemid, ordernum, beginvalue, endvalue, begintext) values"
                + " (@p0 || '1', @p0, 'tst-wf-1', 1, '1000', '5000', null), (@p0 || '2', @p0, 'tst-wf-2', 2, 'c-01', null, 'Acme')", plan);
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));
            const string page = "ajaxpro/WFManage,App_Web_wfmanage.ashx";
            string id = "{\"planID\":\"" + plan + "\"}";

            Assert.Equal("\"Amount: 1000 - 5000; Customer: Acme\"", browser.Text(page, id, "GetConditionDescription"));
            browser.Text(page, id, "CacheSearchPlan");
            browser.Text(page, id, "RemoveSearchPlan");
            Assert.Equal("\"\"", browser.Text(page, id, "GetConditionDescription"));
            browser.Text(page, id, "RecoverSearchPlan");
            Assert.Equal("\"Amount: 1000 - 5000; Customer: Acme\"", browser.Text(page, id, "GetConditionDescription"));
        }
    }
}
