/*
 * Checks that CmdLineParser takes a switch's value either from the next argument or from after an
 * equals sign, and matches switch names in any case.
 */
using EACommon.Utils;
using Xunit;

namespace IxleRel.Tests
{
    public class CmdLineParserTests
    {
        [Fact]
        public void ReadsBothFormsInAnyCase()
        {
            var parser = new CmdLineParser(new[] { "/Uninstall", @"C:\Agent", "/TOKEN=abc", "/empty=", "/base64=a=b==", "/last" });

            Assert.Equal(@"C:\Agent", parser.GetArgValue("/uninstall"));
            Assert.Equal("abc", parser.GetArgValue("/token"));
            Assert.Equal("", parser.GetArgValue("/empty"));
            // Only the first equals sign splits the token, so the value keeps a=b== whole.
            Assert.Equal("a=b==", parser.GetArgValue("/base64"));
            // A bare switch at the end has no next argument, so its value is null.
            Assert.Null(parser.GetArgValue("/last"));
            Assert.Null(parser.GetArgValue("/missing"));
        }

        [Fact]
        public void ExistsMatchesOnlyTheBareForm()
        {
            var parser = new CmdLineParser(new[] { "/SolSalix", "/token=abc" });

            Assert.True(parser.Exists("/solsalix"));
            // Exists sees only bare switches, while the equals form counts only for
            // ExistsWithAssignment.
            Assert.False(parser.Exists("/token"));
            Assert.True(parser.ExistsWithAssignment("/TOKEN"));
            Assert.False(parser.ExistsWithAssignment("/solsalix"));
        }
    }
}
