/*
 * Spinning blade effect with three phases run by the RotateBlades coroutine: it grows from zero
 * scale, spins around its own up axis dealing contact damage, then shrinks and hides itself. On
 * enable it is moved under its root object, and when done it is put back under the parent cached
 * in FindComponents and deactivated. OnTriggerEnter and ProcessCollision count damage and set a
 * short cooldown that the coroutine clears.
 */
using UnityEngine;
using System.Collections;

public class BulletBlades : Bullet
{
    public float rotationSpeed = 150f;
    public float totalDamageTime = 5f;
    public float prewarmTime = 0.5f;
    public float totalDamage = 200f;

    Transform parTransform;

    float size;
    float damageDone;
    float lifeTime;

    bool start;
    bool cooldown;
    bool collided;

    private void OnEnable()
    {
        myTransform.localRotation = Quaternion.identity;
        myTransform.localScale = new Vector3(0f, 0f, 0f);

        myTransform.SetParent(myTransform.root);

        StartCoroutine(RotateBlades());
    }

    IEnumerator RotateBlades()
    {
        yield return null;
        // Contacts are ignored until this first frame has passed.
        start = true;

        lifeTime = 0f;
        while (lifeTime < prewarmTime)
        {
            lifeTime += Time.deltaTime;
            size = lifeTime / prewarmTime;
            myTransform.localScale = new Vector3(size, size, size);
            yield return null;
        }

        lifeTime = 0f;
        damageDone = 0f;
        // The spin ends after totalDamageTime seconds or once counted damage reaches totalDamage.
        // For example, with damage 40 and totalDamage 200, five successful hits end it early.
        while (lifeTime < totalDamageTime && damageDone < totalDamage)
        {
            myTransform.RotateAround(myTransform.position, myTransform.up, Time.deltaTime * rotationSpeed);

            // After a hit the blades stop turning for two extra frames, and OnTriggerEnter ignores
            // all contacts until cooldown is cleared here.
            if (cooldown)
            {
                yield return null;
                yield return null;
                cooldown = false;
            }

            lifeTime += Time.deltaTime;
            yield return null;
        }

        lifeTime = 0f;
        while (lifeTime < prewarmTime)
        {
            lifeTime += Time.deltaTime;
            size = (prewarmTime - lifeTime) / prewarmTime;
            myTransform.localScale = new Vector3(size, size, size);
            yield return null;
        }

        myTransform.SetParent(parTransform);
        myTransform.gameObject.SetActive(false);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!start)
        {
            return;
        }

        if (cooldown)
        {
            return;
        }

        // Colliders whose transform lies within 1 unit of the blade centre are skipped.
        if (Vector3.Distance(myTransform.position, other.transform.position) < 1f)
        {
            return;
        }

        ProcessCollision(other);
    }

    protected void ProcessCollision(Collider other)
    {
        otherBullet = other.GetComponent<Bullet>();
        if (otherBullet != null && otherBullet.PlayerId == PlayerId)
        {
            return;
        }

        collided = SetDamage(other, other.transform.position, 1f, true, false, true);
        if (collided)
        {
            cooldown = true;
            // Adds the nominal damage value per hit, not a scaled amount, toward the totalDamage
            // limit.
            damageDone += damage;
        }
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    protected override void FindComponents()
    {
        base.FindComponents();

        myTransform = transform;
        parTransform = myTransform.parent;
    }
}
