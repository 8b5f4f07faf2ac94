/*
 * Checks that, with no IIS present, the detected server version is 0.0 and Handle prints its
 * unsupported-version text.
 */
using System;
using System.IO;
using Ufida.T.BAP.Setup;
using Xunit;

namespace Setup.Tests
{
    public class IISConfigManagerTests
    {
        [Fact]
        public void WithNoIISTheVersionIsUnsupported()
        {
            var output = new StringWriter();
            TextWriter console = Console.Out;
            // Console output is captured in a StringWriter and restored in finally, so Console.Out
            // is put back even if Handle throws.
            Console.SetOut(output);
            try
            {
                IISConfigManager.Handle(IISConfigManager.GetIISServerVersion(), new string[0]);
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Equal("0.0", IISConfigManager.GetIISServerVersion().ToString());
            Assert.Contains("不支持此IIS版本", output.ToString());
        }
    }
}
