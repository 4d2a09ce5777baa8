// Plays WinDev's part for 001_obviRo and 002_WL: it binds a procedure to one object of each
// CWLDelegate class, hooks their delegates to the events, and runs the scripts it is given.
// Start: Example.exe ADDRESS SCRIPT...
using _obviRo;
using CefSharp;
using CefSharp.WinForms;
using System;
using System.Threading;
using System.Windows.Forms;
using WL;

namespace Example
{
    static class Program
    {
        static void Main(string[] args)
        {
            Form form = new Form();
            ChromiumWebBrowser browser = new ChromiumWebBrowser(args[0]);
            form.Controls.Add(browser);
            Javascript javascript = new Javascript(browser);
            // The count is the number of scripts, since args[0] is the address; with an address
            // and three scripts it starts at 3. Each Asynchrone answer signals once, and with no
            // scripts the count is 0, so Wait returns at once.
            CountdownEvent pending = new CountdownEvent(args.Length - 1);

            var address = new CWLDelegate_void_EventHandlerCefSharp_AddressChangedEventArgs_object_CefSharp_AddressChangedEventArgs();
            // Each procedure gets an object array holding the sender in p[0] and the event
            // arguments in p[1].
            address.Procedure = p => Console.WriteLine("AddressChanged: " + ((AddressChangedEventArgs)p[1]).Address);
            var title = new CWLDelegate_void_EventHandlerCefSharp_TitleChangedEventArgs_object_CefSharp_TitleChangedEventArgs();
            title.Procedure = p => Console.WriteLine("TitleChanged: " + ((TitleChangedEventArgs)p[1]).Title);
            var asynchrone = new CWLDelegate_void_EventHandler_obviRo_Javascript_Asynchrone_object__obviRo_Javascript_Asynchrone();
            asynchrone.Procedure = p =>
            {
                Javascript_Asynchrone e = (Javascript_Asynchrone)p[1];
                Console.WriteLine("Asynchrone: " + e.Identifiant + " " + e.Résultat);
                pending.Signal();
            };

            // Each cast must match the handler type its event declares; any other delegate type
            // would make the cast throw.
            browser.AddressChanged += (EventHandler<AddressChangedEventArgs>)address.GetDelegate();
            browser.TitleChanged += (EventHandler<TitleChangedEventArgs>)title.GetDelegate();
            javascript.Asynchrone += (EventHandler<Javascript_Asynchrone>)asynchrone.GetDelegate();

            form.Show();

            for (int i = 1; i < args.Length; i++)
            {
                // Every script runs twice: once without waiting, answered later through Asynchrone
                // under its argument index, and once waiting for its value here.
                javascript.Sans_Attente(args[i], i);
                Console.WriteLine("Avec_Attente: " + i + " " + javascript.Avec_Attente(args[i]));
            }
            pending.Wait();
        }
    }
}
