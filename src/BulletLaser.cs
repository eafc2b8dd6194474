/*
 * Instant-hit beam fired one frame after being enabled. It casts a ray along its forward, damages
 * the first thing hit with optional distance falloff, and stretches its LineRenderer to the hit
 * point. It then fades the beam's inner alpha keys over its lifetime and returns to the pool.
 * FindComponents captures the gradient's starting alphas once, and OnEnable restores them so each
 * reuse starts fully visible.
 */
using UnityEngine;
using System.Collections;

public class BulletLaser : Bullet
{
    public float fadeTime = 1f;

    float maxLifeTime = 0.3f;

    LineRenderer lineRenderer;

    Quaternion rotation;
    RaycastHit rcHit;
    GradientAlphaKey[] initialAlphaKeys;
    float[] initialAlphas;
    GradientAlphaKey[] tempAlphaKeys;
    Gradient gradient;
    int gradCount;

    float alphaProp;
    float minDist;
    float hitDistance;

    int lineRendererPosCount;

    protected override void FindComponents()
    {
        base.FindComponents();
        myTransform = GetComponent<Transform>();
        lineRenderer = GetComponent<LineRenderer>();

        if (fadeTime > 0)
        {
            // A positive fadeTime replaces the default 0.3 s lifetime, so the fade spans the whole
            // lifetime.
            maxLifeTime = fadeTime;

            initialAlphaKeys = lineRenderer.colorGradient.alphaKeys;
            gradCount = initialAlphaKeys.Length;
            initialAlphas = new float[gradCount];
            for (int i = 0; i < initialAlphas.Length; i++)
            {
                initialAlphas[i] = initialAlphaKeys[i].alpha;
            }
        }

        if (lineRenderer != null)
        {
            // Cached once; ProcessHit treats the last index as the beam's far end.
            lineRendererPosCount = lineRenderer.positionCount;
        }
    }

    void Start()
    {
        // Pre-fills the hit effect pool with ten instances.
        hitEffectPrefab.CreatePool(10);
    }

    private void OnEnable()
    {
        if (lineRenderer != null)
        {
            gradient = lineRenderer.colorGradient;
            lineRenderer.enabled = true;

            if (fadeTime > 0)
            {
                ResetLineGradient();
            }
        }

        StartCoroutine(Hit());
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    void ResetLineGradient()
    {
        gradient = lineRenderer.colorGradient;
        tempAlphaKeys = gradient.alphaKeys;
        for (int i = 0; i < tempAlphaKeys.Length; i++)
        {
            tempAlphaKeys[i].alpha = initialAlphas[i];
        }
        gradient.alphaKeys = tempAlphaKeys;
        lineRenderer.colorGradient = gradient;
    }

    void ProcessHit()
    {
        if (Physics.Raycast(myTransform.position, myTransform.forward, out rcHit, shootDistance, layerMask))
        {
            hitDistance = rcHit.distance;

            if (damage > 0 && reduceDamageWithDistance)
            {
                // Full damage for hits within 60% of shootDistance, then a linear decline floored
                // at 0.1; a hit at 90% gives (1 - 0.9) / 0.4 = 0.25.
                if (hitDistance / shootDistance < 0.6f)
                {
                    distanceDamageReduceCoeff = 1f;
                }
                else
                {
                    distanceDamageReduceCoeff = (1f - hitDistance / shootDistance) / 0.4f;
                    distanceDamageReduceCoeff = distanceDamageReduceCoeff < 0.1f ? 0.1f : distanceDamageReduceCoeff;
                }
            }
            else
            {
                distanceDamageReduceCoeff = 1f;
            }

            SetDamage(rcHit.collider, rcHit.point, distanceDamageReduceCoeff, true, false, false);
        }
        else
        {
            // A miss still draws the beam out to its full shootDistance.
            hitDistance = shootDistance;
        }

        lineRenderer.SetPosition(lineRendererPosCount - 1, new Vector3(0, 0, hitDistance));

        if (lineRendererPosCount > 2)
        {
            // Inner points sit 1 unit from each end, or at the midpoint for short beams. A hit at
            // 10 puts them at 1 and 9; a hit at 1.2 puts both at 0.6.
            minDist = Mathf.Min(hitDistance / 2f, 1f);
            lineRenderer.SetPosition(1, new Vector3(0, 0, minDist));
            lineRenderer.SetPosition(lineRendererPosCount - 2, new Vector3(0, 0, hitDistance - minDist));
        }
    }
    IEnumerator Hit()
    {
        yield return null;
        ProcessHit();

        float lifeTime = 0f;
        while (lifeTime < maxLifeTime)
        {
            if (fadeTime > 0)
            {
                // alphaProp falls linearly from 1 toward 0, so at a quarter of the lifetime the
                // inner keys are at 75% of their starting alpha.
                alphaProp = 1f - (lifeTime / maxLifeTime);

                for (int i = 0; i < tempAlphaKeys.Length; i++)
                {
                    // The first and last alpha keys keep their values; only the inner ones fade.
                    if (i == 0 || i == gradCount - 1)
                    {
                        continue;
                    }
                    tempAlphaKeys[i].alpha = initialAlphas[i] * alphaProp;
                }
                gradient.alphaKeys = tempAlphaKeys;
                lineRenderer.colorGradient = gradient;
            }

            lifeTime += Time.deltaTime;
            yield return null;
        }
        gameObject.Recycle();
    }
}
