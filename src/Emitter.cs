/*
 * Moves its object back and forth along world Z around its Awake position, offset by
 * m_positionMaxZ times the sine of a phase that grows by m_moveSpeed per second; a speed of zero
 * or below freezes it.
 */
using UnityEngine;

public class Emitter : MonoBehaviour {
  [SerializeField]
  private Vector3 m_positionInitial;
  public float m_moveSpeed = 0.2f; 
  public float m_moveFraction;
  public float m_positionMaxZ = 32;

  private void Awake() {
    m_positionInitial = transform.position;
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
