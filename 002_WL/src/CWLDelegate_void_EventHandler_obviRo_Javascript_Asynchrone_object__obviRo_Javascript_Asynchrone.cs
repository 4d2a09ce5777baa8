/*
 * Same pattern for _obviRo.Javascript_Asynchrone events: the returned EventHandler forwards
 * sender, then args, then runs ExecuteDelegate.
 */
using System;
using WDev;

namespace WL
{
public class CWLDelegate_void_EventHandler_obviRo_Javascript_Asynchrone_object__obviRo_Javascript_Asynchrone : CWDDelegateWL
{
	public override object GetDelegate()
	{
		return new EventHandler<_obviRo.Javascript_Asynchrone>(fWLDelegate);
	}

	private void fWLDelegate(object pSender, _obviRo.Javascript_Asynchrone pE)
	{
		// The 2 matches the two AddParam calls below.
		PrepareAppel(2);
		AddParam(pSender);
		AddParam(pE);
		ExecuteDelegate();
	}
}
}
