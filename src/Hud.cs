/*
 * Runs the in-game gauges and then the end-of-round score screen. GameplayManager fills the
 * emitter and receiver gauges during play and calls SetState(Score_Init) at the end. That call
 * builds a 10 by 10 grid of reward masks. Update then counts down the delays for the title, the
 * gauge and the fill phase while the background grows. The fill phase raises the percentage gauge
 * up to the received share, and then the back button appears so the player can reload the first
 * scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Hud : MonoBehaviour
{
    public Image m_gaugeEmitter;
    public Image m_gaugeReceiver;

    public Image m_scoreBg;
    private float m_scoreBgScale = 0f;
    public Text m_scoreTitle;
    public GameObject m_scoreGaugeBg;
    public Image m_scoreGaugeFill;
    public Text m_scoreGaugePercentage;
    public GameObject m_buttonBack;
    public Image m_rewardPicture;
    public GameObject m_rewardMaskRoot;
    public GameObject m_rewardMaskPrefab;
    /// <summary>
    /// Sized to 100 in Start, which matches the 10 by 10 grid built in SetState.
    /// </summary>
    public RewardMask[] m_rewardMasks;

    // Fill values
    public float m_maxFill;
    /// <summary>
    /// Both fill values are percentages from 0 to 100.
    /// </summary>
    public float m_currentFill;

    public HudState m_state = HudState.Gameplay;

    public float m_scoreBgScaleSpeed = 2f;
    public float m_rewardMasksDelayTimer = 0.15f;
    /// <summary>
    /// The three delays below count down in place, so each one applies once per loaded scene.
    /// </summary>
    public float m_delayDisplayTitle = 1f;
    public float m_delayDisplayFillBg = 2f;
    public float m_delayStateFill = 3f;
    public float m_fillSpeed = 20f;

    // Start is called before the first frame update
    void Start()
    {
        GameplayManager.Instance.RegisterHud(this);
        // Score_Init writes into this array, so Start must run before the round ends.
        m_rewardMasks = new RewardMask[100];
        m_scoreBg.rectTransform.localScale = new Vector3(0f, 0f, 1f);
    }

    // Update is called once per frame
    void Update()
    {
        switch(m_state)
        {
            case HudState.Score_Init:

                // Display title
                m_delayDisplayTitle -= Time.deltaTime;
                if(m_delayDisplayTitle <= 0f)
                {
                    m_scoreTitle.enabled = true;
                }

                // Reset fill gauge
                m_delayDisplayFillBg -= Time.deltaTime;
                if (m_delayDisplayFillBg <= 0f)
                {
                    m_scoreGaugeBg.SetActive(true);
                    m_scoreGaugeFill.gameObject.SetActive(true);
                    m_scoreGaugePercentage.enabled = true;
                }

                // Go to "Score_Fill" state
                m_delayStateFill -= Time.deltaTime;
                if (m_delayStateFill <= 0f)
                {
                    // Display reward masks
                    m_maxFill = 100f * GameplayManager.Instance.ParticlesReceived / GameplayManager.Instance.NbParticlesMax;
                    // For example, 37 received of 100 gives m_maxFill 37, which enables the first
                    // 37 masks. The clamp keeps the count within the array.
                    int l_maskCount = Mathf.RoundToInt(Mathf.Clamp(m_rewardMasks.Length * m_maxFill / 100f, 0f, 100f));
                    for (int i = 0; i < l_maskCount; ++i)
                    {
                        m_rewardMasks[i].enabled = true;
                    }

                    SetState(HudState.Score_Fill);
                }

                // Resize background
                else
                {
                    m_scoreBgScale += m_scoreBgScaleSpeed * Time.deltaTime;
                    // Lerp clamps its input, so the background reaches full size after 1 / 2 = 0.5
                    // seconds at the default speed.
                    float l_scale = Mathf.Lerp(0f, 1f, m_scoreBgScale);
                    m_scoreBg.rectTransform.localScale = new Vector3(l_scale, l_scale, 1f);
                }

                break;

            case HudState.Score_Fill:

                // Fill gauge
                m_currentFill += m_fillSpeed * Time.deltaTime;
                // At 20 per second, a target of 37 is reached in about 1.85 seconds. The label
                // keeps the last value shown below the target.
                if(m_currentFill < m_maxFill)
                {
                    m_scoreGaugeFill.fillAmount = m_currentFill / 100f;
                    m_scoreGaugePercentage.text = "" + Mathf.RoundToInt(m_currentFill) + "%";
                }

                // Go to "Score_Restart" state
                else
                {
                    SetState(HudState.Score_Restart);
                }

                break;

            case HudState.Score_Restart: break;
        }
    }

    public void SetState(HudState _newState)
    {
        switch(_newState)
        {
            case HudState.Score_Init:

                // Display each mask, with a delay timer
                int l_count = 0;
                for(int h = 0; h < 10; ++h)
                {
                    for(int w = 0; w < 10; ++w)
                    {
                        GameObject l_newMask = Instantiate<GameObject>(m_rewardMaskPrefab, m_rewardMaskRoot.transform);
                        // Masks sit 30 units apart, with rows going downward.
                        l_newMask.transform.localPosition = new Vector3(w * 30f, -h * 30f, 0f);
                        m_rewardMasks[l_count] = l_newMask.GetComponent<RewardMask>();
                        // Each mask starts its fade 0.15 seconds after the one before it, so the
                        // last one (index 99) waits 14.85 seconds.
                        m_rewardMasks[l_count].m_delayTimer = l_count * m_rewardMasksDelayTimer;
                        l_count++;
                    }
                }

                // Display reward picture and bg
                m_rewardPicture.enabled = true;
                m_scoreBg.enabled = true;

                break;

            case HudState.Score_Fill:

                // Snaps the background to full size in case it was still growing.
                m_scoreBg.rectTransform.localScale = new Vector3(1f, 1f, 1f);

                break;

            case HudState.Score_Restart:

                m_buttonBack.SetActive(true);

                break;
        }

        m_state = _newState;
    }

    public void OnClickBack()
    {
        // Reloads the scene at build index 0.
        SceneManager.LoadScene(0);
    }
}
