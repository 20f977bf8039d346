using UnityEngine;
using UnityEngine.UI;

public class RewardMask : MonoBehaviour
{
    public Image m_bg;

    public float m_delayTimer;
    public float m_fadeTimer;
    public float m_fadeSpeed = 1f;

    // Update is called once per frame
    void Update()
    {
        // Check if delay timer is not achieved
        if (m_delayTimer > 0f)
        {
            m_delayTimer -= Time.deltaTime;
        }

        // Fade image
        else
        {
            m_fadeTimer += m_fadeSpeed * Time.deltaTime;
            Color l_col = m_bg.color;
            // Lerp clamps, so alpha stays at 0 once the timer passes 1.
            l_col.a = Mathf.Lerp(1f, 0f, m_fadeTimer);
            m_bg.color = l_col;
        }
    }
}
