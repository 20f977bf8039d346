/*
 * Switches the title menu between five panels by turning GameObjects on and off, and tracks the
 * shown panel in m_currentScreen. Every button handler except Quit routes through GoToScreen, and
 * Back and Next choose their target by reading m_currentScreen, so that field must always match
 * what is displayed. Start never calls GoToScreen, so the panels visible at launch come from the
 * scene setup rather than from the field. StartGame hands the player count to the GameplayManager
 * singleton before loading the gameplay scene.
 */
using UnityEngine;

public enum MenuScreen
{
    Title,
    Play,
    Credits,
    HowTo1,
    HowTo2
}

public class TitleScreen : MonoBehaviour
{
    [Header("Cached Setup")]
    [SerializeField]
    private GameObject m_screenTitle;
    [SerializeField]
    private GameObject m_screenPlay;
    [SerializeField]
    private GameObject m_screenHowTo1;
    [SerializeField]
    private GameObject m_screenHowTo2;
    [SerializeField]
    private GameObject m_screenCredits;
    [SerializeField]
    private GameObject m_buttonPlay;
    [SerializeField]
    private GameObject m_buttonHowTo;
    [SerializeField]
    private GameObject m_buttonCredits;
    [SerializeField]
    private GameObject m_buttonQuit;
    [SerializeField]
    private GameObject m_buttonBack;
    [SerializeField]
    private GameObject m_buttonNext;
    [Header("Cached Variables")]
    [SerializeField]
    private MenuScreen m_currentScreen = MenuScreen.Title;

    void Start()
    {
    }

    void Update()
    {
    }


    // MENU BUTTONS -------------------------------

    public void OnClickPlay()
    {
        GoToScreen(MenuScreen.Play);
    }

    public void OnClickHowTo()
    {
        GoToScreen(MenuScreen.HowTo1);
    }

    public void OnClickCredits()
    {
        GoToScreen(MenuScreen.Credits);
    }

    public void OnClickQuit()
    {
        // Has no effect when run inside the editor.
        Application.Quit();
    }

    /// <summary>
    /// Play, Credits and HowTo1 lead to Title, and HowTo2 steps back to HowTo1, so two presses from
    /// HowTo2 reach Title; on Title nothing happens.
    /// </summary>
    public void OnClickBack()
    {
        switch (m_currentScreen)
        {
            case MenuScreen.Play:
                GoToScreen(MenuScreen.Title);
                break;
            case MenuScreen.Credits:
                GoToScreen(MenuScreen.Title);
                break;
            case MenuScreen.HowTo1:
                GoToScreen(MenuScreen.Title);
                break;
            case MenuScreen.HowTo2:
                GoToScreen(MenuScreen.HowTo1);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Only HowTo1 has a next page; on every other screen this does nothing, which fits the Next
    /// button being shown only on HowTo1.
    /// </summary>
    public void OnClickNext()
    {
        switch (m_currentScreen)
        {
            case MenuScreen.HowTo1:
                GoToScreen(MenuScreen.HowTo2);
                break;
            default:
                break;
        }
    }

    public void StartGame(int _nbPlayers)
    {
        // Send information to gameplay manager and load scene
        GameplayManager.Instance.SetNbPlayers(_nbPlayers);
        // The player count is set before the load so GameplayManager already holds it when the new
        // scene starts; the scene is loaded by name, so it must be in the build's scene list.
        UnityEngine.SceneManagement.SceneManager.LoadScene("Scene_Gameplay");
    }

    /// <summary>
    /// Each case sets every panel and both Back and Next explicitly, so the result does not depend
    /// on which screen was shown before and exactly one panel ends up active.
    /// </summary>
    public void GoToScreen(MenuScreen _newScreen)
    {
        switch (_newScreen)
        {
            case MenuScreen.Title:
                m_screenTitle.SetActive(true);
                m_screenPlay.SetActive(false);
                m_screenCredits.SetActive(false);
                m_screenHowTo1.SetActive(false);
                m_screenHowTo2.SetActive(false);
                // Title is the root screen, so neither Back nor Next has anywhere to go.
                m_buttonBack.SetActive(false);
                m_buttonNext.SetActive(false);
                break;
            case MenuScreen.Play:
                m_screenTitle.SetActive(false);
                m_screenPlay.SetActive(true);
                m_screenCredits.SetActive(false);
                m_screenHowTo1.SetActive(false);
                m_screenHowTo2.SetActive(false);
                m_buttonBack.SetActive(true);
                m_buttonNext.SetActive(false);
                break;
            case MenuScreen.Credits:
                m_screenTitle.SetActive(false);
                m_screenPlay.SetActive(false);
                m_screenCredits.SetActive(true);
                m_screenHowTo1.SetActive(false);
                m_screenHowTo2.SetActive(false);
                m_buttonBack.SetActive(true);
                m_buttonNext.SetActive(false);
                break;
            case MenuScreen.HowTo1:
                m_screenTitle.SetActive(false);
                m_screenPlay.SetActive(false);
                m_screenCredits.SetActive(false);
                m_screenHowTo1.SetActive(true);
                m_screenHowTo2.SetActive(false);
                m_buttonBack.SetActive(true);
                // HowTo1 is the only screen that shows Next, matching the one case OnClickNext
                // handles.
                m_buttonNext.SetActive(true);
                break;
            case MenuScreen.HowTo2:
                m_screenTitle.SetActive(false);
                m_screenPlay.SetActive(false);
                m_screenCredits.SetActive(false);
                m_screenHowTo1.SetActive(false);
                m_screenHowTo2.SetActive(true);
                m_buttonBack.SetActive(true);
                m_buttonNext.SetActive(false);
                break;
            default:
                break;
        }

        // update member var
        m_currentScreen = _newScreen;
    }
}
