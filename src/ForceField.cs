using UnityEngine;

/// <summary>
/// Base of the shields. A bullet that hits a shield's collider damages the shield, not the
/// character inside.
/// </summary>
public class ForceField : MonoBehaviour
{
    public virtual void CheckLocalControl()
    {
    }

    /// <summary>
    /// A shield without a recharge of its own is switched off and on, which starts it again.
    /// </summary>
    public virtual void RechargeForceField()
    {
        gameObject.SetActive(false);
        gameObject.SetActive(true);
    }

    public virtual void RecieveDamage(float damage)
    {
    }
}
