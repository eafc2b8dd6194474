/*
 * Fires a pooled lightning bolt. One frame after enable, a single raycast sets the bolt length and
 * deals damage. Then, for maxLifeTime seconds, the bolt is redrawn along a new random arc each
 * frame before the object is recycled.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class Lightning : MonoBehaviour {
    public GameObject hitEffectPrefab;
    public float maxLifeTime = 0.3f;
    public float damage,stopForce, maxHitDistance;
    public int NumberOfSegments = 12;
    public float Randomness = 0.01f;
    public float Radius = 10; 
    public Color StartColor = Color.white;
    public Color EndColor = Color.white;

    LineRenderer lr;
    float hitDistance;
    Vector3 endPoint;

	void Start () {
        hitEffectPrefab.CreatePool(2);

    }

    void OnEnable()
    {
        StopAllCoroutines();
        lr = GetComponent<LineRenderer>();
        lr.useWorldSpace = false;
        lr.SetColors(StartColor, EndColor);
        StartCoroutine(wait());
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    IEnumerator Shoot()
    {
        float lifetime = 0;
        while (lifetime < maxLifeTime)
        {
            lifetime += Time.deltaTime;
            RenderLightning(hitDistance);
            yield return 0;
        }
        gameObject.Recycle();
    }

    IEnumerator wait()
    {
        yield return 0;
        hit();
        StartCoroutine(Shoot());
    }

    void hit(){
        RaycastHit rcHit;
        if (Physics.Raycast(transform.position, transform.forward, out rcHit))
        {
            // Hits beyond maxHitDistance or on a Bonus-tagged collider are ignored, and the bolt
            // then runs its full maxHitDistance.
            if (rcHit.collider && rcHit.distance < maxHitDistance && rcHit.collider.tag !="Bonus")
            {
                hitDistance = rcHit.distance;
                Vector3 center = new Vector3(rcHit.transform.position.x, rcHit.point.y, rcHit.transform.position.z);
                Vector3 toCenter = center - rcHit.point;
                Quaternion rotation = Quaternion.LookRotation(-toCenter);
                // The effect sits 10% farther out than the hit point, measured from the hit
                // object's vertical axis. Center (0,1,0) and hit (2,1,0) give (2.2,1,0), facing
                // outward.
                Vector3 offset = Vector3.Scale(rcHit.point - center, new Vector3(1.1f, 1f, 1.1f));
                hitEffectPrefab.Spawn(center + offset, rotation);
                CharacterStats characterStats = rcHit.collider.transform.root.GetComponent<CharacterStats>();
                if (characterStats != null && rcHit.collider.transform.tag != "ForceField") {
                    characterStats.TakeDamage(damage, rcHit.point, Bullet.BulletType.Energy, 777);
                }
            }
            else
            {
                hitDistance = maxHitDistance;
            }
        }
        else
        {
            hitDistance = maxHitDistance;
        }
    }

    void RenderLightning(float dist)
    {
        lr.SetVertexCount(NumberOfSegments);
        Vector2 randomTarget = Random.insideUnitCircle * Radius;
        for (int i = 1; i < NumberOfSegments - 1; i++)
        {
            float j = i * dist / (NumberOfSegments - 1);
            // This equals target·j·(dist − j)/(2·dist), which is zero at both ends and largest
            // mid-bolt at target·dist/4. So dist 8 and target x 2 bend the middle by 2 units,
            // before jitter.
            float randomX = -randomTarget.x * j * j / (2 * dist) + j * randomTarget.x / 2;
            float randomY = -randomTarget.y * j * j / (2 * dist) + j * randomTarget.y / 2;
            lr.SetPosition(i, new Vector3(randomX + Random.Range(Randomness, -Randomness), randomY + Random.Range(Randomness, -Randomness), j));
        }
        // The last point is pinned to the bolt's end on local z, which matches useWorldSpace being
        // turned off.
        lr.SetPosition(NumberOfSegments - 1, new Vector3(0, 0, dist));
    }
}
