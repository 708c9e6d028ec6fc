/*
 * Plays a short bounce effect where the ball lands on water or in a bunker. OnAwake creates one
 * pooled particle object per prefab under this transform, left inactive. PlayBoundParticleEffect
 * scales the effect by impact speed and starts a coroutine that moves, enables and plays the
 * pooled object for three seconds, then disables it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IVParticleSystemManager : SingletonMonoBehaviour<IVParticleSystemManager>
{
    [Space]
    [Header("Bounce Particles")]
    [Tooltip("Organize particle as follow: 0 = Water, 1 = Sand, 2 = Grass")]
    [SerializeField]
    private GameObject[] _particlePrefabs;

    private ParticleSystem[] _particles;

    protected override void OnAwake()
    {
        base.OnAwake();

        if (_particlePrefabs != null)
        {
            _particles = new ParticleSystem[_particlePrefabs.Length];

            for (int i = 0; i < _particlePrefabs.Length; i++)
            {
                // One instance per prefab is reused, so a new bounce on the same surface within
                // three seconds moves the running effect, and the earlier coroutine's deactivation
                // ends it early.
                _particles[i] = Instantiate(_particlePrefabs[i], transform).GetComponent<ParticleSystem>();
                _particles[i].gameObject.SetActive(false);
            }
        }
    }

    public void PlayBoundParticleEffect(IV_Ball_Physics.MaskType fieldMask, Vector3 point, float velocity)
    {
        // Impacts slower than 2 produce no effect; Lerp clamps its factor to 0..1, so speed 5
        // gives scale 0.2 and any speed of 10 or more gives 0.4.
        if (Mathf.Approximately(velocity, 0f) || velocity < 2f) return;

        // Change the scale of the particle according to the velocity.
        float scale = Mathf.Lerp(0f, 0.4f, velocity / 10f);

        // Grass and rough play nothing, bunker uses prefab slot 1 and water uses slot 0, matching
        // the tooltip's sand and water order.
        switch (fieldMask)
        {
            case IV_Ball_Physics.MaskType.MT_GRASS:
                break;
            case IV_Ball_Physics.MaskType.MT_ROUGH:
                break;
            case IV_Ball_Physics.MaskType.MT_BUNKER:
                StartCoroutine(PlayParticleCoroutine(1, point, scale));
                break;
            case IV_Ball_Physics.MaskType.MT_WATER:
                StartCoroutine(PlayParticleCoroutine(0, point, scale));
                break;
        }
    }

    private IEnumerator PlayParticleCoroutine(int index, Vector3 point, float scale)
    {
        // An index beyond the pool, for example when fewer prefabs are assigned, is skipped.
        if (index >= _particles.Length) yield break;

        _particles[index].transform.localScale = Vector3.one * scale;
        _particles[index].transform.position = point;
        _particles[index].gameObject.SetActive(true);
        _particles[index].Play();
        yield return IVUtil.YieldInstructionCache.WaitForSeconds(3.0f);

        _particles[index].gameObject.SetActive(false);
    }
}
