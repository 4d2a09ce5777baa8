/*
 * Checks the Javascript wrapper against a live ChromiumWebBrowser. Avec_Attente must return the
 * script's value, the text null for a statement with no value, or the thrown error's message, and
 * null when the browser is not yet created or already disposed. Sans_Attente must still raise
 * Asynchrone for an identified script when the browser is disposed before that script runs.
 */
using _obviRo;
using CefSharp.WinForms;
using System.Threading.Tasks;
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
                // CreateControl creates the underlying browser; the next test shows that without
                // it Avec_Attente gives null.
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

        [Fact]
        public void SansAttenteStillAnswersWhenTheBrowserClosesFirst()
        {
            ChromiumWebBrowser browser = new ChromiumWebBrowser("about:blank");
            Javascript javascript = new Javascript(browser);
            TaskCompletionSource<Javascript_Asynchrone> received = new TaskCompletionSource<Javascript_Asynchrone>();
            javascript.Asynchrone += (sender, e) => { if (e.Identifiant == 7) received.TrySetResult(e); };
            browser.CreateControl();
            // The busy loop holds the page for about 300 ms, so script 7 is still queued when
            // Dispose runs.
            javascript.Sans_Attente("var t = Date.now(); while (Date.now() - t < 300) {}");
            javascript.Sans_Attente("6*7", 7);
            browser.Dispose();

            Assert.True(received.Task.Wait(5000));
            // The answer still arrives for identifier 7, but with a null Résultat because the
            // browser closed before the script ran.
            Assert.Null(received.Task.Result.Résultat);
        }
    }
}
