/*
 * Screen with no behaviour of its own; each override only calls the UIScreen base implementation.
 */
using UnityEngine;

public class UIScreenSimple : UIScreen 
{
	protected override void FindComponents()
	{
		base.FindComponents();
	}
	
	protected override void ActionsOnActivation()
	{
		base.ActionsOnActivation();
	}

	protected override void ActionsOnDeactivation()
	{
		base.ActionsOnDeactivation();
	}
	
}
