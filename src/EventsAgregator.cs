/*
 * A static event hub where code announces three things: the control-settings screen opened, an
 * element moved, or an element's selection changed. Listeners subscribe to the static events
 * without either side holding a reference to the other.
 */
using UnityEngine;

public class EventsAgregator : MonoBehaviour {

	public delegate void ControlElementsSettingsScreenActivatedEvent();
	/// <summary>
	/// Static events keep subscribers alive across scenes until they unsubscribe.
	/// </summary>
	public static event ControlElementsSettingsScreenActivatedEvent OnControlElementsSettingsScreenActivated;

	public delegate void ControlElementPositionChangeEvent(Vector2 newPosition);
	public static event ControlElementPositionChangeEvent OnControlElementPositionChange;

	public delegate void ControlElementSelectedEvent(RectTransform rectTransform, bool selected);
	public static event ControlElementSelectedEvent OnControlElementSelected;


	public static void ControlElementsSettingsScreenActivated(){
		// Each raise method checks for null first, because invoking an event with no subscribers
		// throws.
		if (OnControlElementsSettingsScreenActivated != null)
			OnControlElementsSettingsScreenActivated();
	}

	public static void ControlElementPositionChange(Vector2 newPosition){
		if (OnControlElementPositionChange != null)
			OnControlElementPositionChange(newPosition);
	}

	public static void ControlElementSelected(RectTransform rectTransform, bool selected){		
		if (OnControlElementSelected != null)
			OnControlElementSelected(rectTransform, selected);
	}

}
