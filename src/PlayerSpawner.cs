using UnityEngine;

public class PlayerSpawner : MonoBehaviour
{
    [SerializeField] private int m_playerId;

    public int PlayerId { get { return m_playerId; } }

    // Start is called before the first frame update
    void Start()
    {
        // Registration happens in Start, so the manager must already have run Awake.
        GameplayManager.Instance.RegisterPlayerSpawner(this);
    }
}
