using UnityEngine;

/// <summary>
/// A bit fired by the emitter. A player it hits decides what becomes of it; the receiver counts it;
/// a wall or a blocker (both carry Wall) ends it.
/// </summary>
public class BitParticle : MonoBehaviour {
  [SerializeField]
  private float m_speed = 30.0f;
  [SerializeField]
  private TrailRenderer m_trailRenderer = null;

  // Properties
  public float Speed {
    get { return m_speed; }
  }
  public TrailRenderer TrailRenderer {
    get { return m_trailRenderer; }
  }

  // Unity Event
  private void OnCollisionEnter(Collision _collision) {
    var player = _collision.gameObject.GetComponent<Player>();
    if (player) {
      player.OnCollisionParticle(this);
    } else if (_collision.gameObject.GetComponent<Receiver>()) {
      GameplayManager.Instance.ReceivePacket();
      Die();
    } else if (_collision.gameObject.GetComponent<Wall>()) {
      Die();
    }
  }

  private void Die() {
    GameplayManager.Instance.OnParticleDead();
    Destroy(gameObject);
  }
}
