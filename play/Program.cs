/*
 * Drives the game from text: boots the scenes with seed 0, then for each non-blank line echoes it,
 * runs one command and prints a new snapshot. Describe reads most state with Scenes.Get, by
 * reflection on private fields, so its field names must match the game scripts. The loop ends at
 * end of input, on quit, or once the game asks to quit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: loads the game's scenes, then reads commands from standard input, one a line, and
/// after each prints what the screen shows.
/// </summary>
public static class Program
{
    private const string c_usage = "commands: click NAME | axis NAME VALUE | run N | quit";

    public static void Main()
    {
        // A fixed seed gives the same random sequence, and so the same spread of bits, on each
        // run.
        Scenes.Boot(0);
        Console.WriteLine(Describe());
        string l_line;
        while ((l_line = Console.ReadLine()) != null)
        {
            // Several spaces count as one, and a line of only spaces gives no words, so it is
            // skipped with no echo or snapshot.
            string[] l_words = l_line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (l_words.Length == 0)
                continue;
            Console.WriteLine("> " + l_line.Trim());
            if (l_words[0] == "quit")
                return;
            else if (l_words[0] == "click" && l_words.Length == 2)
            {
                if (!Click(l_words[1]))
                    Console.WriteLine("no visible button named " + l_words[1]);
            }
            else if (l_words[0] == "axis" && l_words.Length == 3 && float.TryParse(l_words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float l_value))
                Engine.SetAxis(l_words[1], l_value);
            else if (l_words[0] == "run" && l_words.Length == 2 && int.TryParse(l_words[1], out int l_frames) && l_frames >= 0)
                Engine.RunFrames(l_frames);
            else
                Console.WriteLine(c_usage);
            // Any command can set this, through a click on Quit or through game code during the
            // frames run; RunFrames stops early once it is set.
            if (Engine.QuitRequested)
            {
                Console.WriteLine("the game quits");
                return;
            }
            Console.WriteLine(Describe());
        }
    }

    /// <summary>
    /// Clicks the visible button of that name, then runs the frame the click belongs to.
    /// </summary>
    public static bool Click(string _name)
    {
        // List.Find takes the first match, so of two visible buttons sharing a name, the one
        // created first is pressed.
        Button l_button = VisibleButtons().Find(_button => _button.gameObject.name == _name);
        if (l_button == null)
            return false;
        l_button.onClick.Invoke();
        // The handler ran outside a frame; this frame lets its effects play out, and a scene it
        // asked for loads at the frame's end.
        Engine.RunFrames(1);
        return true;
    }

    public static string Describe()
    {
        var l_text = new StringBuilder("scene " + Engine.SceneName + "\n");
        foreach (TitleScreen l_title in Engine.Find<TitleScreen>())
            l_text.Append("menu screen " + Scenes.Get<MenuScreen>(l_title, "m_currentScreen") + "\n");

        GameplayManager l_manager = GameplayManager.Instance;
        foreach (Hud l_hud in Engine.Find<Hud>())
        {
            l_text.Append(string.Format(CultureInfo.InvariantCulture, "emitter gauge {0:0.00} | receiver gauge {1:0.00} | bits left {2}, alive {3}, received {4}\n",
                l_hud.m_gaugeEmitter.fillAmount, l_hud.m_gaugeReceiver.fillAmount, l_manager.NbParticlesLeft, Scenes.Get<int>(l_manager, "m_nbParticlesAlive"), l_manager.ParticlesReceived));
            foreach (Player l_player in Engine.Find<Player>())
                l_text.Append(string.Format(CultureInfo.InvariantCulture, "P{0} at ({1:0.0}, {2:0.0}) {3} | hold {4:0.00} | caught {5}\n",
                    Scenes.Get<int>(l_player, "m_playerId"), l_player.transform.position.x, l_player.transform.position.z,
                    Scenes.Get<PlayerState>(l_player, "m_state") == PlayerState.Gameplay ? "alive" : "dead",
                    Scenes.Get<float>(l_player, "m_holdDuration"), Scenes.Get<List<BitParticle>>(l_player, "m_particles")?.Count ?? 0));
            // Indexing [0] needs one BlockersManager and one GameplayCamera in the scene; the
            // implicit bool test below shows a destroyed or null blocker as no blocker.
            GameObject l_blocker = Scenes.Get<GameObject>(Engine.Find<BlockersManager>()[0], "m_currentBlocker");
            l_text.Append((l_blocker ? "blocker at " + l_blocker.transform.position : "no blocker") + " | camera "
                + (Scenes.Get<bool>(Engine.Find<GameplayCamera>()[0], "m_isShaking") ? "shakes" : "still") + "\n");
            if (l_hud.m_state != HudState.Gameplay)
            {
                // A mask counts as faded once its background alpha is 0 or less; null or destroyed
                // entries fail the implicit bool test and are skipped.
                int l_faded = Array.FindAll(l_hud.m_rewardMasks, _mask => _mask && _mask.m_bg.color.a <= 0f).Length;
                l_text.Append("score: " + (l_hud.m_scoreTitle.enabled ? l_hud.m_scoreTitle.text : "(title hidden)") + " | "
                    + (l_hud.m_scoreGaugePercentage.enabled ? l_hud.m_scoreGaugePercentage.text : "(gauge hidden)") + " | reward masks faded " + l_faded + "\n");
            }
        }

        l_text.Append("buttons:" + string.Concat(VisibleButtons().ConvertAll(_button => " " + _button.gameObject.name)));
        return l_text.ToString();
    }

    public static List<Button> VisibleButtons()
    {
        // Needs the component enabled and the object and all its parents active, so Play1 to Play4
        // stay out of the list while their Play screen is inactive.
        return Engine.Find<Button>().FindAll(_button => _button.enabled && _button.gameObject.activeInHierarchy);
    }
}
