/*
 * Sets the attached Text, if any, to the application version prefixed with v.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersionVisualizer : MonoBehaviour 
{
	Text versionText;
	
	void Start () 
	{
		versionText = GetComponent<Text>();
	
		if(versionText != null)
			versionText.text = "v." + Application.version;
	}
}
