/*
 * Tests two things in the data layer: how PackageCache picks an application, and the Reverser
 * comparer. The first test stores a certificate's issue for a beta-status application in the
 * database and puts three ApplicationDTOs into a cache. It calls UpdateIssue, then checks that
 * FindCommonApp gives the beta one for that certificate and the release one for any other, and
 * that FindForceApp matches by topic. The inserted rows are deleted in a finally block, so a
 * failed assertion leaves no rows behind. The second test sorts DTOs by a property named as a
 * string, once each way.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.NetJoin.DTO;
using Ufida.T.EAP.Package.BE;
using Xunit;

namespace Data.Tests
{
    public class PackageCacheTests
    {
        /// <summary>
        /// Beta and Release are only ever written to publishstatus, and Common and Force only to
        /// InstallType, both by App below and in the seeded eap_application row.
        /// </summary>
        private const string Beta = "64FBB4B4-7122-4710-8FA4-A3380114D2C3", Release = "F6E617A3-C420-4324-B8A6-A33A00BF721A";
        private const string Common = "0DB1FF25-D720-41A1-AC76-A33A00BF45B5", Force = "6C431DA0-8866-4FA0-9F66-A3380114BBC6";

        /// <summary>
        /// Every application built here has the same version "12.3", so the version never tells the
        /// three apart; they differ only in install type, publish status and topic.
        /// </summary>
        private static ApplicationDTO App(string product, string installType, string state, string topic)
        {
            var app = new ApplicationDTO();
            app.SetFieldValue("idproduct", product);
            app.SetFieldValue("productversion", "12.3");
            app.SetFieldValue("InstallType", installType);
            app.SetFieldValue("publishstatus", state);
            app.SetFieldValue("Topic", topic);
            return app;
        }

        [Fact]
        public void FindsTheCommonPackageByCertificateAndTheForcedOneByTopic()
        {
            string product = Guid.NewGuid().ToString(), betaApp = Guid.NewGuid().ToString(), cert = "CERT" + Guid.NewGuid().ToString("N");
            // The application row carries the Beta status and the issue row ties the random
            // certificate to it; no DTO in the cache uses betaApp as its product.
            LightAppTests.Sql("insert into eap_application(id,publishstatus) values(@p0,@p1)", betaApp, Beta);
            LightAppTests.Sql("insert into eap_issue(issueid,certificateid,idapp) values(@p0,@p1,@p2)", Guid.NewGuid().ToString(), cert, betaApp);
            try
            {
                var cache = new PackageCache();
                ApplicationDTO beta = App(product, Common, Beta, null), release = App(product, Common, Release, null), forced = App(product, Force, Release, "Topic1");
                cache.Set(beta);
                cache.Set(release);
                cache.Set(forced);
                // Called once all three applications are set and before any lookup.
                cache.UpdateIssue();
                // The product is upper-cased and the version has a leading space, so this match
                // shows the lookup ignores letter case and surrounding blanks.
                Assert.Same(beta, cache.FindCommonApp(product.ToUpper(), " 12.3", cert, cert));
                // Neither certificate has an issue, so the release application of the same install
                // type is returned instead of the beta one.
                Assert.Same(release, cache.FindCommonApp(product, "12.3", "OTHER1", "OTHER2"));
                // "topic1 " still finds "Topic1": the topic match ignores case and the trailing
                // blank.
                Assert.Same(forced, cache.FindForceApp(product, "12.3", "topic1 "));
            }
            finally
            {
                // Issue rows go first, then the application they reference.
                LightAppTests.Sql("delete from eap_issue where idapp=@p0", betaApp);
                LightAppTests.Sql("delete from eap_application where id=@p0", betaApp);
            }
        }

        [Fact]
        public void ReverserSortsByANamedPropertyBothWays()
        {
            var list = new List<LightAppDTO> { new LightAppDTO { VersionNo = 2 }, new LightAppDTO { VersionNo = 9 }, new LightAppDTO { VersionNo = 5 } };
            // The first Reverser takes the type and the second takes an instance; both sort by the
            // VersionNo property named as a string.
            list.Sort(new Reverser<LightAppDTO>(typeof(LightAppDTO), "VersionNo", ReverserInfo.Direction.ASC));
            Assert.Equal(new[] { 2, 5, 9 }, list.ConvertAll(a => a.VersionNo));
            list.Sort(new Reverser<LightAppDTO>(new LightAppDTO(), "VersionNo", ReverserInfo.Direction.DESC));
            Assert.Equal(new[] { 9, 5, 2 }, list.ConvertAll(a => a.VersionNo));
        }
    }
}
