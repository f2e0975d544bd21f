/*
 * Handles a correct-word animation event by spawning the particle prefab under this object, then
 * destroying it once the particle system's main duration has passed.
 */
using UnityEngine;

public class SpellTestParticleSystem : MonoBehaviour {
    [SerializeField] private GameObject prefab;
    private ParticleSystem _particleSystem;
    private GameObject _spawnedPrefab;

    public void OnReceiveCorrectWordAnimationEvent() {
        _spawnedPrefab = Instantiate(prefab, transform);
        _particleSystem = _spawnedPrefab.transform.GetComponent<ParticleSystem>();
        _spawnedPrefab.SetActive(true);
        Invoke(nameof(OnParticleAnimationComplete), _particleSystem.main.duration);
    }

    public void OnParticleAnimationComplete() {
        Destroy(_spawnedPrefab);
    }
}
