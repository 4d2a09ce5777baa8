/*
 * Runs JavaScript in a Chromium browser control in one of two ways. The first is fire-and-forget:
 * it evaluates in the main frame and later delivers the result through the Asynchrone event,
 * tagged with a caller-chosen number. The second blocks the calling thread until the result
 * arrives, with a timeout of 5000 ms by default. A blocking call returns null without evaluating
 * when the browser is not initialized or is being disposed.
 */
using CefSharp;
using CefSharp.WinForms;
using System;
using System.Threading.Tasks;

namespace _obviRo
{
    public class Javascript
    {
        private ChromiumWebBrowser Browser;


        public Javascript(ChromiumWebBrowser browser)
        {
            Browser = browser;

        }

        /// <summary>
        /// Raised once per Sans_Attente call when its evaluation finishes, whether it succeeded or
        /// not.
        /// </summary>
        public event EventHandler<Javascript_Asynchrone> Asynchrone;

        public void Sans_Attente(string Script)
        {
            // Uses 0 as the identifier, so results from calls made this way cannot be told apart
            // by Identifiant.
            Sans_Attente(Script, 0);

        }

        public void Sans_Attente(string Script, int Identifiant)
        {
            Browser.GetMainFrame().EvaluateScriptAsync(Script)
                    .ContinueWith(t =>
                    {

                        JavascriptResponse response = t.Status == TaskStatus.RanToCompletion ? t.Result : null;
                        Javascript_Asynchrone rep = new Javascript_Asynchrone();
                        rep.Identifiant = Identifiant;
                        // A script yielding no value, or an evaluation that faulted or was cancelled,
                        // gives a null Résultat.
                        rep.Résultat = response?.Result?.ToString();
                        Asynchrone?.Invoke(this, rep);
                    }

                    );

        }

        public Object Avec_Attente(string Script)
        {
            return Avec_Attente(Script,5000);
        }

        public Object Avec_Attente(string Script, int Millisec)
        {
            object res = null;
            if (Browser.IsBrowserInitialized && !Browser.IsDisposed && !Browser.Disposing)
            {

                try
                {
                    Task<JavascriptResponse> task = Browser.EvaluateScriptAsync(Script, TimeSpan.FromMilliseconds(Millisec));

                    Task taskStateCheck = task.ContinueWith(t =>
                    {
                        if (!t.IsFaulted)
                        {
                            var response = t.Result;

                            // A successful script with no value gives the string "null", and a
                            // failed one gives the browser's error message, so callers cannot tell
                            // results from errors by type.
                            res = response.Success ? (response.Result ?? "null") : response.Message;
                        }
                        else
                        {
                            // A faulted evaluation returns its error's message too.
                            res = t.Exception.GetBaseException().Message;
                        }
                    }, TaskScheduler.Default);

                    // Blocks until the continuation has set res, so the value returned below is
                    // final.
                    taskStateCheck.Wait();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return res;
        }
    }
}
