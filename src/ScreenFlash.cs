/*
 * Tints a full-screen Image with a colour chosen by flash type and fades it to clear over two
 * seconds, reusing one running coroutine so repeated flashes restart the fade instead of stacking.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ScreenFlash : MonoBehaviour 
{
	private Image flashImage;
	
	Color flashColor;
	Color flashColorDamage = new Color(1, 0, 0, 0.2f);
	Color flashColorBonus = new Color(0, 1, 0, 0.2f);
	Color flashColorBonusLight = new Color(0, 1, 0, 0.1f);
	
	bool visCorRunning;
	Coroutine flashCor;
	
	float flasShowTime;
	float flasMaxShowTime = 2;
	
	int damageInt;
	
	void Awake()
	{
		flashImage = GetComponent<Image>();
	}
	
	public void VisualiseFlash(int flashType)
	{
		// Types 1, 2 and 3 pick red, green and faint green; any other value keeps the colour of
		// the previous flash.
		if(flashType == 1) //Damage
			flashColor = flashColorDamage;
		else if(flashType == 2)
			flashColor = flashColorBonus;
		else if(flashType == 3)
			flashColor = flashColorBonusLight;

		// While a fade runs, resetting the timer restarts it from full colour with the newly
		// chosen tint.
		if(visCorRunning)
			flasShowTime = 0;
		else
			flashCor = StartCoroutine(FlashVisCor());
	}	
	
	protected IEnumerator FlashVisCor()
	{
		visCorRunning = true;
		flashImage.enabled = true;
		
		flasShowTime = 0;
		
		while(flasShowTime < flasMaxShowTime)
		{
			flashImage.color = Color.Lerp(flashColor, Color.clear, flasShowTime / flasMaxShowTime);
			flasShowTime += Time.deltaTime;
			yield return null;
		}
		
		flashImage.enabled = false;
		visCorRunning = false;
	}
	
	void OnDisable()
	{
		if(flashCor != null)
			StopCoroutine(flashCor);
		
		StopAllCoroutines();
		
		flashImage.color = Color.clear;
		flashImage.enabled = false;
		visCorRunning = false;
	}

}
