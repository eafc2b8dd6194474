/*
 * Holds a splash screen fully visible, fades its CanvasGroup out, then deactivates the object;
 * with the defaults it waits 0.3 s and fades over 0.2 s.
 */
using UnityEngine;
using System.Collections;

public class SplashScreenVisualisation : MonoBehaviour 
{
    public float totalLifeTime = 0.5f;
    public float fadeTime = 0.2f;
    float lifetime = 0f;
    CanvasGroup canvasGroup;
    GameObject splashGameobject;
	
	// Use this for initialization
	void Start () 
    {
        canvasGroup = GetComponent<CanvasGroup>();
        splashGameobject = gameObject;
        StartCoroutine(SplashCoroutine());
    }

    IEnumerator SplashCoroutine()
    {
        lifetime = 0f;

        // The hold phase lasts totalLifeTime minus fadeTime, so the whole splash takes about
        // totalLifeTime seconds.
        while (lifetime < (totalLifeTime - fadeTime))
        {
            lifetime += Time.deltaTime;
            yield return null;
        }
        lifetime = 0f;

        while (lifetime < fadeTime)
        {
            canvasGroup.alpha = 1f - (lifetime / fadeTime);
            lifetime += Time.deltaTime;
            yield return null;
        }
        
        splashGameobject.SetActive(false);
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }
}
