using UnityEngine;

/// <summary>
/// Sits beside the GameplayManager, off until a receiver registers; then places blockers one after
/// another in front of the receiver, each for a while, shaking the camera as each appears.
/// </summary>
public class BlockersManager : MonoBehaviour
{
    [Header("Cached Setup")]
    [SerializeField] private GameObject m_prefabBlocker = null;

    [Header("Cached Variables")]
    [SerializeField] private GameObject m_currentBlocker;
    [SerializeField] private float m_timer;
    [SerializeField] private BlockerState m_state = BlockerState.Init;

    [Header("Settings")]
    [SerializeField] private float m_delayBeforeBlocker = 5f;
    [SerializeField] private float m_blockerDuration = 5f;
    // Distance along the receiver's forward, which faces the emitter.
    [SerializeField] private float m_distanceFromReceiver = 10f;

    void Update()
    {
        m_timer += Time.deltaTime;
        switch(m_state)
        {
            case BlockerState.Init:
                if (m_timer >= m_delayBeforeBlocker)
                    SetState(BlockerState.Active);
                break;
            case BlockerState.Active:
                if (m_timer >= m_blockerDuration)
                    SetState(BlockerState.Init);
                break;
        }
    }

    public void SetState(BlockerState _newState)
    {
        switch(_newState)
        {
            case BlockerState.Init:
                if (m_currentBlocker)
                    Destroy(m_currentBlocker);
                m_currentBlocker = null;
                break;
            case BlockerState.Active:
                Transform l_receiver = GameplayManager.Instance.Receiver.transform;
                m_currentBlocker = Instantiate(m_prefabBlocker, l_receiver.position + l_receiver.forward * m_distanceFromReceiver, l_receiver.rotation);
                GameplayManager.Instance.GameplayCamera.ShakeCamera();
                break;
        }

        m_timer = 0f;
        m_state = _newState;
    }

    /// <summary>
    /// Removes the current blocker, if any, and turns the manager off until a receiver registers.
    /// </summary>
    public void DestroyCurrentBlocker()
    {
        SetState(BlockerState.Init);
        enabled = false;
    }
}
