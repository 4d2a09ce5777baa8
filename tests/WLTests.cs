/*
 * Checks that each CWLDelegate class passes its event's sender and arguments to the bound
 * procedure, for AddressChanged, TitleChanged and Javascript's Asynchrone. Bind installs a
 * procedure that completes a task with the array it receives, and Received waits for that task.
 * The delegate is hooked before CreateControl so that events raised while the browser starts are
 * not missed. The array holds the sender in p[0] and the event arguments in p[1].
 */
using _obviRo;
using CefSharp;
using CefSharp.WinForms;
using System;
using System.Threading.Tasks;
using WDev;
using WL;
using Xunit;

namespace Tests
{
    public class WLTests
    {
        /// <summary>
        /// TrySetResult keeps only the first array, so later calls, such as further address
        /// changes, leave the result unchanged.
        /// </summary>
        static Task<object[]> Bind(CWDDelegateWL procedure)
        {
            TaskCompletionSource<object[]> received = new TaskCompletionSource<object[]>();
            procedure.Procedure = p => received.TrySetResult(p);
            return received.Task;
        }

        static object[] Received(Task<object[]> received)
        {
            // The 5000 ms limit makes a procedure that is never called fail the test instead of
            // hanging it.
            Assert.True(received.Wait(5000));
            return received.Result;
        }

        [Fact]
        public void AddressChangedReachesTheProcedure()
        {
            using (ChromiumWebBrowser browser = new ChromiumWebBrowser("about:blank"))
            {
                var procedure = new CWLDelegate_void_EventHandlerCefSharp_AddressChangedEventArgs_object_CefSharp_AddressChangedEventArgs();
                Task<object[]> received = Bind(procedure);
                browser.AddressChanged += (EventHandler<AddressChangedEventArgs>)procedure.GetDelegate();
                // Creating the browser loads about:blank, which raises AddressChanged with that
                // address.
                browser.CreateControl();

                object[] p = Received(received);
                Assert.Same(browser, p[0]);
                Assert.Equal("about:blank", ((AddressChangedEventArgs)p[1]).Address);
            }
        }

        [Fact]
        public void TitleChangedReachesTheProcedure()
        {
            using (ChromiumWebBrowser browser = new ChromiumWebBrowser("about:blank"))
            {
                var procedure = new CWLDelegate_void_EventHandlerCefSharp_TitleChangedEventArgs_object_CefSharp_TitleChangedEventArgs();
                Task<object[]> received = Bind(procedure);
                browser.TitleChanged += (EventHandler<TitleChangedEventArgs>)procedure.GetDelegate();
                browser.CreateControl();
                // Avec_Attente returns only after the script has run, and setting document.title
                // raises TitleChanged with the new title.
                new Javascript(browser).Avec_Attente("document.title = 'Hola'");

                object[] p = Received(received);
                Assert.Same(browser, p[0]);
                Assert.Equal("Hola", ((TitleChangedEventArgs)p[1]).Title);
            }
        }

        [Fact]
        public void SansAttenteBringsItsResultToTheProcedure()
        {
            using (ChromiumWebBrowser browser = new ChromiumWebBrowser("about:blank"))
            {
                Javascript javascript = new Javascript(browser);
                var procedure = new CWLDelegate_void_EventHandler_obviRo_Javascript_Asynchrone_object__obviRo_Javascript_Asynchrone();
                Task<object[]> received = Bind(procedure);
                javascript.Asynchrone += (EventHandler<Javascript_Asynchrone>)procedure.GetDelegate();
                browser.CreateControl();
                javascript.Sans_Attente("6*7", 7);

                object[] p = Received(received);
                // For Asynchrone the sender is the Javascript object, not the browser.
                Assert.Same(javascript, p[0]);
                Javascript_Asynchrone result = (Javascript_Asynchrone)p[1];
                // The identifier passed to Sans_Attente comes back unchanged, which lets answers
                // be matched to scripts.
                Assert.Equal(7, result.Identifiant);
                Assert.Equal("42", result.Résultat);
            }
        }
    }
}
