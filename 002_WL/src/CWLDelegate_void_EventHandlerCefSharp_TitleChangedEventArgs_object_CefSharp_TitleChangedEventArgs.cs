/*
 * Adapts CefSharp title-changed events: GetDelegate returns an EventHandler bound to fWLDelegate,
 * which passes sender and args through inherited base-class calls.
 */
using _obviRo;
using WDev;
using System;
using CefSharp;
using CefSharp.WinForms;

namespace WL
{
public class CWLDelegate_void_EventHandlerCefSharp_TitleChangedEventArgs_object_CefSharp_TitleChangedEventArgs : CWDDelegateWL
{
	public override object GetDelegate()
	{
		return new EventHandler<CefSharp.TitleChangedEventArgs>(fWLDelegate);
	}

	private void fWLDelegate(object pSender, CefSharp.TitleChangedEventArgs pE)
	{
		// The 2 matches the two AddParam calls that follow.
		PrepareAppel(2);
		AddParam(pSender);
		AddParam(pE);
		ExecuteDelegate();
	}
}
}
