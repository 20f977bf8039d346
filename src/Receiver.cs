/*
 * Moves along world Z like Emitter, around its Awake position with a sine offset of up to
 * m_positionMaxZ, and registers with GameplayManager in Awake.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class Receiver : MonoBehaviour {
  [SerializeField]
  private Vector3 m_positionInitial;
  /// <summary>
  /// Defaults to 0, so the receiver stays still until SetSpeed gives it a positive value.
  /// </summary>
  public float m_moveSpeed;
  public float m_moveFraction;
  public float m_positionMaxZ = 32;

  private void Awake() {
    m_positionInitial = transform.position;
    GameplayManager.Instance.RegisterReceiver(this);
  }

  private void Update() {
    if (m_moveSpeed > 0) {
      m_moveFraction += m_moveSpeed * Time.deltaTime;
      var newPosition = m_positionInitial + new Vector3(0, 0, m_positionMaxZ * Mathf.Sin(m_moveFraction));
      transform.position = newPosition;
    }
  }

  public void SetSpeed(float _newSpeed) {
    m_moveSpeed = _newSpeed;
  }
}
