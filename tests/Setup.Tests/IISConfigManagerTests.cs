/*
 * Runs the IIS setup code with Console output captured in a StringWriter and checks the messages
 * it writes. The original writer is restored in finally, so an exception does not leave later
 * tests writing into the captured buffer.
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
            Console.SetOut(output);
            try
            {
                IISConfigManager.Handle(IISConfigManager.GetIISServerVersion(), new string[0]);
            }
            finally
            {
                Console.SetOut(console);
            }
            // With no IIS present, the detected version prints as 0.0, and handling it must write
            // the unsupported-version message.
            Assert.Equal("0.0", IISConfigManager.GetIISServerVersion().ToString());
            Assert.Contains("不支持此IIS版本", output.ToString());
        }

        [Fact]
        public void IIS75HandlerThatCannotConfigureWritesWhy()
        {
            // here the handler's first step, cmd.exe from the system folder, cannot start (a Win32Exception), so nothing is configured
            var output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                IIS7_5Handler.Hander();
            }
            finally
            {
                Console.SetOut(console);
            }
            // The exception's type name is expected in the written output rather than thrown out
            // of Hander.
            Assert.Contains("Win32Exception", output.ToString());
        }
    }
}
