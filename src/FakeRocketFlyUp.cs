/*
 * Moves an object upward. On each enable it clears its trail and starts a coroutine. Every frame,
 * the coroutine grows speed by a factor of 1 + deltaTime, turns toward world up and moves forward.
 * After maxLifeTime seconds it recycles the object.
 */
using UnityEngine;
using System.Collections;

public class FakeRocketFlyUp : MonoBehaviour
{
    public float startSpeed = 10f;
    float bulletSpeed = 10f;
    public float maxLifeTime;
    float lifeTime;
    Transform myTransform;
    Quaternion rotation;

    protected TrailRenderer trailRenderer;

    void Awake()
    {
        myTransform = transform;
        trailRenderer = GetComponent<TrailRenderer>();
        rotation = Quaternion.LookRotation(Vector3.up);
    }

    protected void OnEnable()
    {
        bulletSpeed = startSpeed;
        if (trailRenderer != null)
        {
            trailRenderer.Clear();
        }

        StartCoroutine(WaitForLock());
    }

    protected IEnumerator WaitForLock() {
        lifeTime = 0f;
        while (lifeTime < maxLifeTime) {
            // Speed compounds per frame: starting at 10, one second at 60 fps gives about 10 ×
            // 1.0167^60 ≈ 27.
            bulletSpeed = bulletSpeed*(1f + Time.deltaTime); 
            myTransform.rotation = Quaternion.Slerp(myTransform.rotation, rotation,  Time.deltaTime * 10f);
            myTransform.Translate(0, 0, bulletSpeed * Time.deltaTime, Space.Self);
            lifeTime += Time.deltaTime;
            yield return 0;
        }
        gameObject.Recycle();
    }

    protected void OnDisable()
    {
        StopAllCoroutines();
    }
}
