/*
 * Drives one player avatar through two states. In Gameplay, each frame it reads that player's
 * input axes, turns the body toward the aim stick, sets the rigidbody velocity and updates the
 * hold gauge. Holding past the limit switches to Init, which scatters any held particles, hides
 * the avatar and returns it to spawn until the respawn timer brings it back. Particles passed to
 * OnCollisionParticle are caught and parented while the hold input is down and fired along the
 * body's facing when it is released; with no hold they are sent straight back.
 */
using System.Collections.Generic;
using UnityEngine;

public class Player : MonoBehaviour {
  [Header("Settings")]
  [SerializeField]
  private float m_movementSpeed = 40;
  [SerializeField]
  private float m_rotationSpeed = 7.5f;
  [SerializeField]
  [Range(0.1f, 1.0f)]
  private float m_rotationHoldRatio = 0.5f;
  [SerializeField]
  private float m_dispersionAngleMax = 3.0f;
  [SerializeField]
  private float m_holdDurationMax = 3.0f;
  [SerializeField]
  private float m_holdSpeedInc = 1.0f;
  /// <summary>
  /// With the defaults the gauge fills at 1 per second and drains at 1.5, so a full 3 s gauge
  /// empties in 2 s.
  /// </summary>
  [SerializeField]
  private float m_holdSpeedDec = 1.5f;
  [SerializeField]
  private float m_respawnTime = 3.0f;

  [Header("Cached Setup")]
  [SerializeField]
  private Rigidbody m_rigidBody = null;
  public GameObject m_bodyP1 = null;
  public GameObject m_trailRootP1 = null;
  public Color m_gaugeColorP1 = Color.blue;
  public GameObject m_bodyP2 = null;
  public GameObject m_trailRootP2 = null;
  public Color m_gaugeColorP2 = Color.red;
  public GameObject m_bodyP3 = null;
  public GameObject m_trailRootP3 = null;
  public Color m_gaugeColorP3 = Color.yellow;
  public GameObject m_bodyP4 = null;
  public GameObject m_trailRootP4 = null;
  public Color m_gaugeColorP4 = Color.green;
  public GameObject m_prefabDeath = null;
  public GameObject m_prefabRespawn = null;

  [Header("Cached Variables")]
  [SerializeField]
  private PlayerState m_state = PlayerState.Init;
  [SerializeField]
  private float m_respawnTimer = 0.0f;
  [SerializeField]
  private bool m_isFirstInit = true;
  [SerializeField]
  private float m_gaugeScaleBase = 2.0f;
  [SerializeField]
  private float m_gaugeScaleMaxX = 4.0f;
  [SerializeField]
  private float m_gaugeScaleMaxY = 6.0f;
  [SerializeField]
  private Vector3 m_spawnPosition;
  [SerializeField]
  private Quaternion m_spawnRotation;
  [SerializeField]
  private int m_playerId = 0;
  [SerializeField]
  private Vector2 m_movementDir = new Vector2();
  [SerializeField]
  private Vector2 m_aimDir = new Vector2();
  [SerializeField]
  private Vector2 m_prevAimDir = new Vector2();
  [SerializeField]
  private GameObject m_body = null;
  [SerializeField]
  private float m_gauge = 0.0f;
  [SerializeField]
  private Color m_gaugeColor = Color.white;
  [SerializeField]
  private SpriteRenderer m_gaugeRenderer = null;
  /// <summary>
  /// Not serialized; it is assigned in ResetVisual, so the Init branch of SetState and UpdateHold
  /// both need ResetVisual to have run first, which entering Gameplay ensures.
  /// </summary>
  private GameObject m_gaugeRoot = null;
  [SerializeField]
  private GameObject m_trailRoot = null;
  [SerializeField]
  private bool m_isHolding = false;
  [SerializeField]
  private float m_holdDuration = 0;
  [SerializeField]
  private List<BitParticle> m_particles = null;

  // Properties
  public float DispersionAngle {
    get { return m_dispersionAngleMax; }
  }
  public Vector2 AimDir {
    get { return m_aimDir; }
  }
  public GameObject Body {
    get { return m_body; }
  }

  // Unity Event
  private void Start() {
    m_particles = new List<BitParticle>();
    m_spawnPosition = transform.position;
    m_spawnRotation = transform.rotation;

    // A lone player gets a longer hold limit of 4.5 s in place of the serialized value.
    if (GameplayManager.Instance.NbPlayers == 1) {
      m_holdDurationMax = 4.5f;
    }
  }

  private void Update() {
    switch (m_state) {
      case PlayerState.Init:
        if (m_isFirstInit) {
          m_isFirstInit = false;
          SetState(PlayerState.Gameplay);
        } else {
          // Only reached after a death; the avatar stays hidden at spawn for m_respawnTime
          // seconds.
          m_respawnTimer += Time.deltaTime;
          if (m_respawnTimer >= m_respawnTime) {
            m_respawnTimer = 0.0f;
            SetState(PlayerState.Gameplay);
          }
        }
      break;
      case PlayerState.Gameplay:
        UpdateInputs();
        UpdateAim();
        UpdateMovement();
        UpdateHold();
      break;
    }
  }

  // Player
  private void SetState(PlayerState _newState) {
    switch(_newState) {
      case PlayerState.Init:
        // Clear particles
        FreeParticles(true);

        // Spawn FX Death
        if (m_prefabDeath) {
          Instantiate(m_prefabDeath, transform.position, Quaternion.identity);
        }

        // Reset player
        m_respawnTimer = 0.0f;
        // FreeParticles above has already reparented the held particles, so moving the transform
        // back to spawn leaves them where the player died.
        transform.position = m_spawnPosition;
        transform.rotation = m_spawnRotation;
        m_body.SetActive(false);
        m_gaugeRoot.SetActive(false);
        m_trailRoot.SetActive(false);
        m_gaugeRoot.transform.localScale = new Vector3(m_gaugeScaleBase, m_gaugeScaleBase, m_gaugeScaleBase);
        m_holdDuration = 0.0f;
      break;
      case PlayerState.Gameplay:
        // ResetPlayer rebuilds the visuals and assigns m_gaugeRoot, which the Init branch uses.
        ResetPlayer();
      break;
    }
    m_state = _newState;
  }

  public void SetId(int _id) {
    m_playerId = _id;
  }

  public void UpdateInputs() {
    string horizontalAxis = string.Empty;
    string verticalAxis = string.Empty;
    string horizontalAimAxis = string.Empty;
    string verticalAimAxis = string.Empty;
    string holdAxis = string.Empty;

    // Only ids 1 to 4 map to axis names; any other id leaves all five names empty.
    switch (m_playerId) {
      case 1:
        horizontalAxis = "P1_Horizontal";
        verticalAxis = "P1_Vertical";
        horizontalAimAxis = "P1_AimHorizontal";
        verticalAimAxis = "P1_AimVertical";
        holdAxis = "P1_Hold";
      break;
      case 2:
        horizontalAxis = "P2_Horizontal";
        verticalAxis = "P2_Vertical";
        horizontalAimAxis = "P2_AimHorizontal";
        verticalAimAxis = "P2_AimVertical";
        holdAxis = "P2_Hold";
      break;
      case 3:
        horizontalAxis = "P3_Horizontal";
        verticalAxis = "P3_Vertical";
        horizontalAimAxis = "P3_AimHorizontal";
        verticalAimAxis = "P3_AimVertical";
        holdAxis = "P3_Hold";
      break;
      case 4:
        horizontalAxis = "P4_Horizontal";
        verticalAxis = "P4_Vertical";
        horizontalAimAxis = "P4_AimHorizontal";
        verticalAimAxis = "P4_AimVertical";
        holdAxis = "P4_Hold";
      break;
    }

    m_movementDir = Vector2.zero;
    m_movementDir.x = Input.GetAxis(horizontalAxis);
    // Both vertical axes are negated; their y component later drives world Z in UpdateAim and
    // UpdateMovement.
    m_movementDir.y = Input.GetAxis(verticalAxis) * -1;

    m_aimDir.x = Input.GetAxis(horizontalAimAxis);
    m_aimDir.y = Input.GetAxis(verticalAimAxis) * -1;

    // Any positive hold value counts as holding; zero or a negative value releases.
    if (Input.GetAxis(holdAxis) > 0.0f) {
      m_isHolding = true;
    } else if(m_isHolding) {
      m_isHolding = false;
    }
  }

  public void UpdateAim() {
    Vector3 newDirection;
    // An aim stick below 0.5 magnitude keeps the last accepted direction, so letting go leaves the
    // body facing where it last pointed.
    if (m_aimDir.magnitude > 0.5f) {
      newDirection = new Vector3(m_aimDir.x, 0, m_aimDir.y);
      m_prevAimDir = m_aimDir;
    } else {
      newDirection = new Vector3(m_prevAimDir.x, 0, m_prevAimDir.y);
    }
    // At 60 fps with the defaults, the lerp factor is 7.5 × 0.0167 ≈ 0.125 of the remaining turn
    // per frame, halved to ≈ 0.0625 while holding.
    float rotationMultiplier = (!m_isHolding) ? 1.0f : m_rotationHoldRatio;
    m_body.transform.rotation = Quaternion.Lerp(m_body.transform.rotation, Quaternion.LookRotation(newDirection, Vector3.up), rotationMultiplier * m_rotationSpeed * Time.deltaTime);
  }

  public void UpdateMovement() {
    // Above the 0.3 dead zone the direction is normalized, so any tilt gives the full
    // m_movementSpeed. Below it, horizontal velocity shrinks by a Time.deltaTime fraction each
    // frame and vertical velocity is set to zero.
    if (m_movementDir.magnitude >= 0.3f) {
      m_rigidBody.velocity = new Vector3(m_movementDir.x, 0.0f, m_movementDir.y).normalized * m_movementSpeed;
    } else {
      var newX = Mathf.Lerp(m_rigidBody.velocity.x, 0.0f, Time.deltaTime);
      var newZ = Mathf.Lerp(m_rigidBody.velocity.z, 0.0f, Time.deltaTime);
      m_rigidBody.velocity = new Vector3(newX, 0.0f, newZ);
    }
  }

  public void UpdateHold() {
    if (m_isHolding) {
      m_holdDuration += m_holdSpeedInc * Time.deltaTime;
      // Holding past the limit kills the player; SetState(Init) zeroes m_holdDuration, so the
      // gauge code below computes a ratio of 0.
      if (m_holdDuration > m_holdDurationMax) {
        SetState(PlayerState.Init);
      }
    } else {
      m_holdDuration -= m_holdSpeedDec * Time.deltaTime;
      if (m_holdDuration <= 0.0f) {
        m_holdDuration = 0.0f;
      }
      // Releasing the hold fires everything caught so far in a narrow cone.
      if (m_particles.Count > 0) {
        FreeParticles(false);
      }
    }

    // Example: 1.5 s of a 3 s limit gives a ratio of 0.5, a colour halfway to red, and scale (3,
    // 4, 2) from base 2 and maxima 4 and 6.
    float durationRatio = m_holdDuration / m_holdDurationMax;
    m_gaugeRenderer.color = Color.Lerp(m_gaugeColor, Color.red, durationRatio);
    float scaleX = Mathf.Lerp(m_gaugeScaleBase, m_gaugeScaleMaxX, durationRatio);
    float scaleY = Mathf.Lerp(m_gaugeScaleBase, m_gaugeScaleMaxY, durationRatio);
    m_gaugeRoot.transform.localScale = new Vector3(scaleX, scaleY, 2.0f);
  }

  public void ResetPlayer() {
    if (m_prefabRespawn) {
      Instantiate(m_prefabRespawn, transform.position, Quaternion.identity);
    }

    m_holdDuration = 0.0f;
    // Empties the list without firing; on the death path FreeParticles has already emptied it.
    m_particles.Clear();
    m_isHolding = false;
    // Aim resets to +X and is copied to m_prevAimDir, so UpdateAim has a fallback direction before
    // any stick input.
    m_aimDir.x = 1;
    m_aimDir.y = 0;
    m_prevAimDir = m_aimDir;
    ResetVisual();
  }

  private void ResetVisual() {
    // Each body's parent is treated as its visual root; only the root matching the id is shown,
    // and ids other than 2, 3 and 4 use the P1 set.
    var visualP1 = m_bodyP1.transform.parent.gameObject;
    var visualP2 = m_bodyP2.transform.parent.gameObject;
    var visualP3 = m_bodyP3.transform.parent.gameObject;
    var visualP4 = m_bodyP4.transform.parent.gameObject;
    switch (m_playerId) {
      case 2:
        m_body = m_bodyP2;
        m_trailRoot = m_trailRootP2;
        m_gaugeColor = m_gaugeColorP2;
        visualP1.SetActive(false);
        visualP2.SetActive(true);
        visualP3.SetActive(false);
        visualP4.SetActive(false);
      break;
      case 3:
        m_body = m_bodyP3;
        m_trailRoot = m_trailRootP3;
        m_gaugeColor = m_gaugeColorP3;
        visualP1.SetActive(false);
        visualP2.SetActive(false);
        visualP3.SetActive(true);
        visualP4.SetActive(false);
      break;
      case 4:
        m_body = m_bodyP4;
        m_trailRoot = m_trailRootP4;
        m_gaugeColor = m_gaugeColorP4;
        visualP1.SetActive(false);
        visualP2.SetActive(false);
        visualP3.SetActive(false);
        visualP4.SetActive(true);
      break;
      default:
        m_body = m_bodyP1;
        m_trailRoot = m_trailRootP1;
        m_gaugeColor = m_gaugeColorP1;
        visualP1.SetActive(true);
        visualP2.SetActive(false);
        visualP3.SetActive(false);
        visualP4.SetActive(false);
      break;
    }
    // Starts turning the newly chosen body toward the reset aim of +X.
    UpdateAim();

    m_body.SetActive(true);

    m_gaugeRoot = m_gaugeRenderer.gameObject;
    m_gaugeRoot.SetActive(true);
    m_gaugeRenderer.color = m_gaugeColor;
    // Parenting the gauge under the chosen body makes it follow the body's rotation.
    m_gaugeRenderer.transform.parent = m_body.transform;

    m_trailRoot.SetActive(true);
  }

  public void FreeParticles(bool _isDead) {
    foreach (var particle in m_particles) {
      // Moving the particle under the player's parent stops it following the player; the rigidbody
      // is kinematic while its velocity is set and then released to simulate.
      particle.transform.parent = transform.parent;
      var rb = particle.GetComponentInChildren<Rigidbody>();
      if (rb != null) {
        rb.isKinematic = true;
        transform.position = transform.position;
        Vector3 fireDirection = Body.transform.forward;
        // A release while alive spreads ±1.5 × m_dispersionAngleMax (±4.5° by default) around the
        // body's forward; a death picks any heading from 0 to 360°.
        float spreadDown = (!_isDead) ? -(m_dispersionAngleMax * 1.5f) : 0;
        float spreadUp = (!_isDead) ? (m_dispersionAngleMax * 1.5f) : 360;
        float angle = Random.Range(spreadDown, spreadUp);
        fireDirection = Quaternion.Euler(0.0f, angle, 0.0f) * fireDirection;
        rb.velocity = fireDirection.normalized * particle.Speed;
        particle.TrailRenderer.enabled = true;
        rb.isKinematic = false;
      }
    }
    m_particles.Clear();
  }

  public void OnCollisionParticle(BitParticle _particle) {
    var rb = _particle.GetComponentInChildren<Rigidbody>();
    if (rb != null) {
      rb.isKinematic = true;
      // The particle snaps to the player's position before it is either held or sent back.
      _particle.transform.position = transform.position;
      // Held particles stay kinematic with their trail hidden, parented to the player and listed
      // so FreeParticles can fire them later.
      if (m_isHolding) {
        rb.velocity = Vector3.zero;
        _particle.TrailRenderer.enabled = false;
        _particle.transform.parent = this.transform;
        m_particles.Add(_particle);
      } else {
        Vector3 fireDirection = Body.transform.forward;
        // With no hold, the particle is sent straight back within ±DispersionAngle of the body's
        // forward, half the cone of a hold release.
        float angle = Random.Range(-DispersionAngle, DispersionAngle);
        fireDirection = Quaternion.Euler(0.0f, angle, 0.0f) * fireDirection;
        rb.velocity = fireDirection.normalized * _particle.Speed;
        rb.isKinematic = false;
      }
    }
  }
}
