/*
 * Shows a product's price on this object's Text, read from a PurchasesManager on the assigned
 * object; while the price is "?", it is re-read about once a second.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using CompleteProject;

// Script that assigns IAP product price to product's button text
public class PriceHelper : MonoBehaviour
{
    public GameObject PurchaseManager;
	public string productId;

	private PurchasesManager pm;
	private string price;

	/// <summary>
	/// Set while a retry coroutine waits, so Update starts only one at a time.
	/// </summary>
	private bool cooldown = false;
	private float coolDownTime = 1.0f; //cooldown in seconds

	void OnEnable()
	{
		pm = PurchaseManager.GetComponent<PurchasesManager>();
		price = pm.GetProductPrice(productId);
		gameObject.GetComponent<Text>().text = price;
	}

	public void SetProductId(string id)
	{
		productId = id;
		// Uses pm set in OnEnable, so the object must have been enabled first.
		price = pm.GetProductPrice(productId);
		gameObject.GetComponent<Text>().text = price;
	}

	// Update is called once per frame
	void Update ()
	{
		if (price == "?" && !cooldown) 
		{
			StartCoroutine(waitCour());
		} 
	}

	IEnumerator waitCour()
	{
		cooldown = true;
		// Real time keeps retries running even when Time.timeScale is zero.
		float pauseEndTime = Time.realtimeSinceStartup + coolDownTime;
		while (Time.realtimeSinceStartup < pauseEndTime)
		{
			yield return null;
		}
		price = pm.GetProductPrice(productId);
		GetComponent<Text>().text = price;
		cooldown = false;
	}
}
