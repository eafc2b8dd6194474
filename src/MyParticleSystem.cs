using UnityEngine;

/// <summary>
/// A particle system that can stop emitting while the particles already out live on.
/// </summary>
public class MyParticleSystem
{
    private ParticleSystem ps;
    private ParticleSystem.EmissionModule emission;

    public MyParticleSystem(ParticleSystem _ps)
    {
        ps = _ps;
        emission = ps.emission;
    }

    public void EnablePS()
    {
        emission.enabled = true;
        ps.Play();
    }

    public void DisableEmission()
    {
        emission.enabled = false;
    }
}
