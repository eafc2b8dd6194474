/*
 * Tutorial screen that finds a TutorialUIManager among its children and asks it to show the
 * tutorial each time the screen activates.
 */
using UnityEngine;

public class UIScreenTutorial : UIScreen 
{
	TutorialUIManager tutorialUiManager;
	
	protected override void ActionsOnActivation()
	{
		tutorialUiManager.ShowTutorial();
	}

	protected override void ActionsOnDeactivation()
	{
	}
	
	protected override void FindComponents()
	{
		base.FindComponents();
		
		tutorialUiManager = GetComponentInChildren<TutorialUIManager>();
	}
}
