/*
 * Runs one round of play: it collects the four player spawners, then the emitter, HUD, receiver
 * and camera as they register themselves, and counts particles from spawn to arrival. When all
 * four spawner slots are filled it enters the Gameplay state, which resets the counters and spawns
 * the players. The emitter and the receiver report to it through OnParticlesSpawned,
 * OnParticleDead and ReceivePacket. Update ends the round once particles have started flowing and
 * none are left or alive. The HUD must be registered before any particle report or the end of the
 * round, because both update it.
 */
using UnityEngine;

public class GameplayManager : MonoBehaviour
{
    [Header("Cached Setup")]
    [SerializeField] private GameObject m_prefabPlayer;
    [SerializeField] private BlockersManager m_blockersManager;

    [Header("Cached Variables")]
    [SerializeField] private int m_nbPlayers;
    [SerializeField] private static GameplayManager s_instance;
    [SerializeField] private PlayerSpawner[] m_playerSpawners;
    [SerializeField] private BitParticlesSpawner m_emitter;
    [SerializeField] private Receiver m_receiver;
    [SerializeField] private GameplayCamera m_gameplayCamera;
    [SerializeField] private Hud m_hud;
    [SerializeField] private Player[] m_players;
    [SerializeField] private bool m_bHasStarted;
    [SerializeField] private int m_nbParticlesLeft;
    [SerializeField] private int m_nbParticlesAlive;
    [SerializeField] private int m_nbParticlesReceived;

    [Header("Settings")]
    [SerializeField] private int m_nbParticlesMax = 100;
    [SerializeField] private GameState m_state = GameState.Init;

    public int NbParticlesMax { get { return m_nbParticlesMax; } }
    public int NbPlayers { get { return m_nbPlayers; } }

    public static GameplayManager Instance { get { return s_instance; } }
    public Receiver Receiver { get { return m_receiver; } }
    public GameplayCamera GameplayCamera { get { return m_gameplayCamera; } }
    public int NbParticlesLeft { get { return m_nbParticlesLeft; } }
    public int ParticlesReceived { get { return m_nbParticlesReceived; } }
    /// <summary>
    /// Share of the maximum that arrived: for example, 50 received of 100 gives 0.5.
    /// </summary>
    public float CurrentSuccess { get { return (float)m_nbParticlesReceived / m_nbParticlesMax; } }

    private void Awake()
    {
        if(s_instance == null)
        {
            s_instance = this;
            DontDestroyOnLoad(s_instance.gameObject);
        }

        // Four fixed slots, indexed by player id minus one.
        m_playerSpawners = new PlayerSpawner[4];
        m_players = new Player[4];
    }

    void Update()
    {
        switch(m_state)
        {
            case GameState.Gameplay:
                // The started flag holds off the end of the round until the emitter has reported
                // at least one spawn.
                if (m_bHasStarted && m_nbParticlesAlive <= 0 && m_nbParticlesLeft <= 0)
                    SetState(GameState.GameOver);
                break;
        }
    }

    public void SetState(GameState _newState)
    {
        switch(_newState)
        {
            case GameState.Init: break;
            case GameState.Gameplay:
                // Init gameplay
                InitGameplay();

                // Create players
                for (int i = 0; i < m_nbPlayers; ++i)
                {
                    // Player i spawns at spawner slot i, so SetNbPlayers must be called first with
                    // a value no greater than 4.
                    GameObject l_player = Instantiate(m_prefabPlayer, m_playerSpawners[i].transform.position, m_playerSpawners[i].transform.rotation);
                    m_players[i] = l_player.GetComponent<Player>();
                    m_players[i].SetId(i + 1);
                }

                break;
            case GameState.GameOver:
                
                OnGameOver();

                break;
        }

        // The new state is stored only after its setup has run, so Update acts on it from the next
        // frame on.
        m_state = _newState;
    }

    public void SetNbPlayers(int _nbPlayers)
    {
        m_nbPlayers = _nbPlayers;
    }

    public void RegisterPlayerSpawner(PlayerSpawner _spawner)
    {
        // Ids run from 1 to 4; any other id falls outside the array. A second spawner with the
        // same id replaces the first.
        m_playerSpawners[_spawner.PlayerId - 1] = _spawner;

        int l_nbSpawners = 0;
        for(int i = 0; i < 4; ++i)
        {
            // Unity's bool test on objects skips empty slots and destroyed spawners.
            if (m_playerSpawners[i])
                l_nbSpawners++;
        }

        // Gameplay starts only once every slot holds a spawner.
        if (l_nbSpawners == 4)
            SetState(GameState.Gameplay);
    }

    public void RegisterEmitter(BitParticlesSpawner _emitter)
    {
        m_emitter = _emitter;
    }

    public void RegisterHud(Hud _hud)
    {
        m_hud = _hud;
    }

    public void OnParticlesSpawned(int _nbParticles)
    {
        // The remaining count can drop below zero, which Update still treats as nothing left.
        m_nbParticlesLeft -= _nbParticles;
        m_nbParticlesAlive += _nbParticles;

        if (!m_bHasStarted)
            m_bHasStarted = true;

        // Set HUD
        m_hud.m_gaugeEmitter.fillAmount = (float)m_nbParticlesLeft / m_nbParticlesMax;
    }

    public void OnParticleDead()
    {
        m_nbParticlesAlive--;
    }

    public void InitGameplay()
    {
        m_nbParticlesLeft = m_nbParticlesMax;
        m_nbParticlesReceived = 0;
        m_nbParticlesAlive = 0;
        m_bHasStarted = false;
    }

    public void ReceivePacket()
    {
        m_nbParticlesReceived++;

        // Set HUD
        m_hud.m_gaugeReceiver.fillAmount = (float)m_nbParticlesReceived / m_nbParticlesMax;
    }

    public void RegisterReceiver(Receiver _receiver)
    {
        if(_receiver)
        {
            m_receiver = _receiver;
            // Blockers start working only after a non-null receiver registers.
            m_blockersManager.enabled = true;
        }
    }

    public void RegisterPlayersCamera(GameplayCamera _playersCamera)
    {
        m_gameplayCamera = _playersCamera;
    }

    private void OnGameOver()
    {
        // Stop emitter
        m_emitter.enabled = false;

        // Delete blocker
        m_blockersManager.DestroyCurrentBlocker();

        // The HUD then plays its score sequence.
        m_hud.SetState(HudState.Score_Init);
    }
}
