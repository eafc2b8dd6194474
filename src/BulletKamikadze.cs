/*
 * One frame after being enabled, applies 1000 damage to the CharacterStats on this object's own
 * root, passing its bulletType and a fixed id value.
 */
using UnityEngine;

public class BulletKamikadze : Bullet
{
    protected override void FindComponents()
    {
        base.FindComponents();
        characterStats = transform.root.GetComponent<CharacterStats>();
        myTransform = GetComponent<Transform>();
    }

    private void OnEnable()
    {
        StartCoroutine(Hit());
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    System.Collections.IEnumerator Hit()
    {
        yield return null;
        characterStats.TakeDamage(1000f, transform.position, bulletType, 777ul);
    }
}
