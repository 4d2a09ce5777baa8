using _obviRo;
using CefSharp.WinForms;
using Xunit;

namespace Tests
{
    public class JavascriptTests
    {
        [Theory]
        [InlineData("6*7", "42")]
        [InlineData("var a = 1", "null")]
        [InlineData("throw new Error('x')", "x")]
        public void AvecAttenteGivesTheValueOrTheMessage(string script, string expected)
        {
            using (ChromiumWebBrowser browser = new ChromiumWebBrowser("about:blank"))
            {
                browser.CreateControl();
                Assert.Equal(expected, new Javascript(browser).Avec_Attente(script).ToString());
            }
        }

        [Fact]
        public void AvecAttenteIsNullBeforeInitializationAndAfterDisposal()
        {
            ChromiumWebBrowser browser = new ChromiumWebBrowser("about:blank");
            Javascript javascript = new Javascript(browser);
            Assert.Null(javascript.Avec_Attente("1"));
            browser.CreateControl();
            browser.Dispose();
            Assert.Null(javascript.Avec_Attente("1"));
        }
    }
}
