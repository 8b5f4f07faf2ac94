/*
 * Checks that Result.ToJson writes the Code, Message and Data envelope. It reads the output back
 * through JavaScriptSerializer, so fields left unset must show their defaults: empty strings and a
 * Versionno of -1.
 */
using System.Web.Script.Serialization;
using System.Collections.Generic;
using Ufida.T.EAP.Package.Interface;
using Xunit;

namespace Foundation.Tests
{
    public class ResultTests
    {
        [Fact]
        public void ToJsonGivesTheEnvelopeWithEmptyDefaults()
        {
            var result = new Result { Code = "0" };
            result.Data.AndroidUrl = "http://127.0.0.1/a.apk";
            // DeserializeObject turns JSON objects into dictionaries, hence the casts.
            var json = (Dictionary<string, object>)new JavaScriptSerializer().DeserializeObject(result.ToJson());
            Assert.Equal("0", json["Code"]);
            Assert.Equal("", json["Message"]);
            var data = (Dictionary<string, object>)json["Data"];
            Assert.Equal("http://127.0.0.1/a.apk", data["AndroidUrl"]);
            Assert.Equal("", data["IOSUrl"]);
            Assert.Equal(-1, data["Versionno"]);
        }
    }
}
