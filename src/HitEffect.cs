/*
 * Plays a hit effect each time the object is enabled: optional sound, a camera-shake event for
 * subscribers, and snapping to NavMesh height. With a positive maxLifeTime, a coroutine sums frame
 * time and then calls Recycle on the game object; Recharge resets that sum.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class HitEffect : MonoBehaviour {
    
    public delegate void ExplosionCameraShake(Vector3 position, float coeff);
    
    public static event ExplosionCameraShake OnExplosionCameraShake;

    public float maxLifeTime;
    public float cameraShakeCoeff;
    public bool randomSoundPitch;
    public bool spawnAtGroundLevel;
    
    AudioSource audioEffect;
    protected float lifetime;

    void Awake() {
        FindComponents();
    }

    /// <summary>
    /// Zeroing lifetime mid-countdown gives the effect another full maxLifeTime.
    /// </summary>
    public virtual void Recharge() {
        lifetime = 0;
    }

    void OnEnable() {
        if (SettingsManager.enableSounds && audioEffect != null) {
            if (randomSoundPitch) {
                audioEffect.pitch = Random.Range(0.85f, 1.15f);
            }

            audioEffect.Play();
        }

        if (cameraShakeCoeff > 0 && OnExplosionCameraShake != null) {
            OnExplosionCameraShake(this.transform.position, this.cameraShakeCoeff);
        }

        // With zero or negative maxLifeTime, nothing here recycles the effect.
        if (maxLifeTime > 0) {
            StartCoroutine(Shoot());
        }

        if (spawnAtGroundLevel) {
            Transform spawn = transform;
            NavMeshHit hit;

            // Searches within 500 units; only the found height is used, keeping x and z.
            if (NavMesh.SamplePosition(spawn.position, out hit, 500, NavMesh.AllAreas)) {
                spawn.position = new Vector3(spawn.position.x, hit.position.y, spawn.position.z);
            } else {
                Debug.LogError("Could not find position on NavMesh!");
            }
        }
    }
    
    void OnDisable() {
        // Cancels a pending countdown so a re-enable starts a fresh one.
        StopAllCoroutines();
    }

    protected virtual void FindComponents() {
        audioEffect = GetComponent<AudioSource>();
    }

    protected virtual IEnumerator Shoot() {
        lifetime = 0;

        while (lifetime < maxLifeTime) {
            lifetime += Time.deltaTime;
            yield return null;
        }

        gameObject.Recycle();
    }

}
