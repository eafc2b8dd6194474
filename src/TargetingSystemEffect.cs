/*
 * Grows the object to targetSize over expandTime, spins it about its forward axis and fills the
 * indicator from 0 toward 1 across totalLifeTime, then deactivates it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TargetingSystemEffect : MonoBehaviour
{
    public float rotationSpeed = 150f;
    public float expandTime = 1f;
    public float totalLifeTime = 5f;
    public float targetSize = 1f;

    public Image indicator;

    private Transform myTransform;
    private float lifetime;
    private float sizeCoeff;

    private void Awake()
    {
        myTransform = GetComponent<Transform>();

        // Starts at zero scale so the first frames grow from nothing.
        myTransform.localScale = new Vector3(0, 0, 0);
    }

    private void OnEnable()
    {
        StartCoroutine(Lifetime());
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    private IEnumerator Lifetime()
    {
        lifetime = 0;

        if (indicator != null)
        {
            indicator.fillAmount = 0f;
        }

        while (lifetime < totalLifeTime)
        {
            if (lifetime < expandTime)
            {
                // With expandTime 1 and targetSize 2, the scale is 1 at 0.5 s; after expandTime
                // the scale is no longer touched.
                sizeCoeff = lifetime / expandTime;
                myTransform.localScale = new Vector3(sizeCoeff, sizeCoeff, sizeCoeff) * targetSize;
            }

            if (indicator != null)
            {
                // The fill is the fraction of the lifetime used: 2.5 s of 5 s gives 0.5.
                indicator.fillAmount = (lifetime / totalLifeTime);
            }

            if (rotationSpeed != 0)
            {
                // Turns at rotationSpeed degrees per second.
                myTransform.RotateAround(myTransform.position, myTransform.forward, Time.deltaTime * rotationSpeed);
            }

            lifetime += Time.deltaTime;

            yield return null;
        }

        gameObject.SetActive(false);
    }
}
