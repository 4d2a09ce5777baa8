// Stand-in for CefSharp (namespaces CefSharp and CefSharp.WinForms), the Chromium browser control
// that 001_obviRo drives. No registry here serves CefSharp and its Chromium can't run under Mono,
// so this control runs the page's scripts on Jint instead: one engine per browser, so that globals
// last from one script to the next, with scripts run one after another off the calling thread.
using Jint;
using Jint.Constraints;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CefSharp
{
    public interface IFrame
    {
        Task<JavascriptResponse> EvaluateScriptAsync(string script);
    }

    public class JavascriptResponse
    {
        public bool Success { get; set; }
        public object Result { get; set; }
        public string Message { get; set; }
    }

    public class AddressChangedEventArgs : EventArgs
    {
        public string Address { get; set; }
    }

    public class TitleChangedEventArgs : EventArgs
    {
        public string Title { get; set; }
    }
}

namespace CefSharp.WinForms
{
    public class ChromiumWebBrowser : Control, IFrame
    {
        private readonly string address;
        private readonly OperationDeadlineConstraint deadline = new OperationDeadlineConstraint();
        private readonly Engine engine;
        private Task queue = Task.FromResult(0);

        public ChromiumWebBrowser(string address)
        {
            this.address = address;
            engine = new Engine(options => options.Constraint(deadline));
            engine.SetValue("document", new Document(this));
        }

        public event EventHandler<AddressChangedEventArgs> AddressChanged;
        public event EventHandler<TitleChangedEventArgs> TitleChanged;

        public bool IsBrowserInitialized => IsHandleCreated;

        public IFrame GetMainFrame() => this;

        Task<JavascriptResponse> IFrame.EvaluateScriptAsync(string script) => EvaluateScriptAsync(script, null);

        public Task<JavascriptResponse> EvaluateScriptAsync(string script, TimeSpan? timeout)
        {
            return Enqueue(() =>
            {
                // Like Chromium, a closed browser cancels the scripts still waiting to run.
                if (IsDisposed) throw new TaskCanceledException();
                deadline.Begin(timeout ?? Timeout.InfiniteTimeSpan, CancellationToken.None);
                try
                {
                    return new JavascriptResponse { Success = true, Result = engine.Evaluate(script).ToObject() };
                }
                catch (Exception e)
                {
                    return new JavascriptResponse { Message = e.Message };
                }
                finally
                {
                    deadline.End();
                }
            });
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            Enqueue(() => { AddressChanged?.Invoke(this, new AddressChangedEventArgs { Address = address }); return 0; });
        }

        private Task<T> Enqueue<T>(Func<T> work)
        {
            lock (engine)
            {
                Task<T> next = queue.ContinueWith(_ => work(), TaskScheduler.Default);
                queue = next;
                return next;
            }
        }

        public class Document
        {
            private readonly ChromiumWebBrowser browser;
            private string title = "";

            public Document(ChromiumWebBrowser browser) { this.browser = browser; }

            public string Title
            {
                get { return title; }
                set { title = value; browser.TitleChanged?.Invoke(browser, new TitleChangedEventArgs { Title = value }); }
            }
        }
    }
}
