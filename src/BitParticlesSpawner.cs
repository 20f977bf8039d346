/*
 * Fires bits from the emitter: it adds each frame's time to a timer, and once the timer reaches
 * the delay, 1 s by default, it clones the bit prefab 5 times at its own position and reports that
 * count to the manager. It stops firing once the manager counts no bits left.
 */
using UnityEngine;

/// <summary>
/// Sits on the emitter and fires batches of bits along its forward until the manager has none left.
/// </summary>
public class BitParticlesSpawner : MonoBehaviour {
  [Header("Settings")]
  [SerializeField]
  private GameObject m_prefabParticle = null;
  [SerializeField]
  private int m_nbParticlesPerSpawn = 5;
  [SerializeField]
  private float m_spawnDelay = 1.0f;
  [SerializeField]
  private float m_dispersionAngleMax = 5.0f;

  [Header("Cached Variables")]
  [SerializeField]
  private float m_spawnTimer = 0.0f;

  // Unity Event
  private void Start() {
    GameplayManager.Instance.RegisterEmitter(this);
  }

  private void Update() {
    if (GameplayManager.Instance.NbParticlesLeft <= 0) {
      return;
    }
    m_spawnTimer += Time.deltaTime;
    if (m_spawnTimer >= m_spawnDelay) {
      m_spawnTimer = 0.0f;
      for (int i = 0; i < m_nbParticlesPerSpawn; ++i) {
        GameObject particle = Instantiate(m_prefabParticle, transform.position, Quaternion.identity);
        float angle = Random.Range(-m_dispersionAngleMax, m_dispersionAngleMax);
        // Each bit turns up to 5 degrees either way about Y; normalizing keeps its speed at the
        // bit's Speed whatever the turn.
        Vector3 fireDirection = Quaternion.Euler(0.0f, angle, 0.0f) * transform.forward;
        particle.GetComponent<Rigidbody>().velocity = fireDirection.normalized * particle.GetComponent<BitParticle>().Speed;
      }
      GameplayManager.Instance.OnParticlesSpawned(m_nbParticlesPerSpawn);
    }
  }
}
