/*
 * Shakes the main camera for m_shakeDuration seconds by moving it to a random local point inside a
 * sphere of radius m_shakeStength each frame, then returns it to local zero; the component
 * registers itself with GameplayManager in Start.
 */
using UnityEngine;

public class GameplayCamera : MonoBehaviour {
  [SerializeField]
  private float m_shakeStengthMax = 1.0f;
  [SerializeField]
  private float m_shakeDuration = 1.0f;
  [SerializeField]
  private bool m_isShaking = false;
  [SerializeField]
  private float m_shakeStength = 0.0f;
  [SerializeField]
  private float m_shakeTimer = 0.0f;
  [SerializeField]
  private Camera m_camera;

  private void Awake() {
    m_camera = Camera.main;
  }

  private void Start() {
    GameplayManager.Instance.RegisterPlayersCamera(this);
  }

  private void Update() {
    if (m_isShaking) {
      m_shakeTimer += Time.deltaTime;
      if (m_shakeTimer >= m_shakeDuration) {
        m_isShaking = false;
        m_camera.transform.localPosition = Vector3.zero;
      } else {
        m_camera.transform.localPosition = Random.insideUnitSphere * m_shakeStength;
      }
    }
  }

  /// <summary>
  /// Calling this during a shake restarts the timer at full strength.
  /// </summary>
  public void ShakeCamera() {
    m_isShaking = true;
    m_shakeTimer = 0.0f;
    m_shakeStength = m_shakeStengthMax;
  }
}
