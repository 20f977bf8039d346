using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test boots play/'s scenes and drives the game as a user does: clicks by name, input axes and
/// frames of the stand-in's loop.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Asserting each click makes a renamed or hidden button fail here rather than in a later
    /// assert. The two frames let the gameplay scene load and its players spawn;
    /// StartGame_SameSpawnerTwiceFillsNoNewSlot shows that players appear only after a frame has
    /// run.
    /// </summary>
    private static void StartGame(int _nbPlayers)
    {
        Scenes.Boot(0);
        Assert.True(Program.Click("Play"));
        Assert.True(Program.Click("Play" + _nbPlayers));
        Engine.RunFrames(2);
    }

    /// <summary>
    /// The condition is checked before every frame and once more after the loop, so one that first
    /// holds after exactly _maxFrames frames still passes.
    /// </summary>
    private static void RunUntil(Func<bool> _condition, int _maxFrames)
    {
        for (int i = 0; i < _maxFrames && !_condition(); ++i)
            Engine.RunFrames(1);
        Assert.True(_condition(), "condition not met in " + _maxFrames + " frames");
    }

    private static T Get<T>(object _target, string _field) { return Scenes.Get<T>(_target, _field); }
    /// <summary>
    /// Matches on the private m_playerId field; gives null when no spawned player has that id.
    /// </summary>
    private static Player PlayerWithId(int _id) { return Engine.Find<Player>().Find(_player => Get<int>(_player, "m_playerId") == _id); }
    private static List<BitParticle> Caught(Player _player) { return Get<List<BitParticle>>(_player, "m_particles"); }
    /// <summary>
    /// Any state other than PlayerState.Gameplay counts as dead in these tests.
    /// </summary>
    private static bool IsAlive(Player _player) { return Get<PlayerState>(_player, "m_state") == PlayerState.Gameplay; }
    private static Hud Hud { get { return Engine.Find<Hud>()[0]; } }
    /// <summary>
    /// RunUntil(() =&gt; Blocker) uses UnityEngine.Object's implicit bool, which is true only for a
    /// live object that has not been destroyed.
    /// </summary>
    private static GameObject Blocker { get { return Get<GameObject>(GameplayManager.Instance.GetComponent<BlockersManager>(), "m_currentBlocker"); } }
    private static List<string> Buttons() { return Program.VisibleButtons().ConvertAll(_b => _b.gameObject.name); }
    private static MenuScreen Screen() { return Get<MenuScreen>(Engine.Find<TitleScreen>()[0], "m_currentScreen"); }

    [Fact]
    public void Menu_OpensEachScreenAndBackClimbsOneLevel()
    {
        Scenes.Boot(0);
        // The title lists these four buttons in this order; the Play screen puts Back first, then
        // one button for each player count.
        Assert.Equal(new[] { "Play", "HowTo", "Credits", "Quit" }, Buttons());
        Program.Click("Play");
        Assert.Equal(new[] { "Back", "Play1", "Play2", "Play3", "Play4" }, Buttons());
        Program.Click("Back");
        Program.Click("Credits");
        Assert.Equal(MenuScreen.Credits, Screen());
        Assert.Equal(new[] { "Back" }, Buttons());
        Program.Click("Back");
        Program.Click("HowTo");
        Assert.Equal(new[] { "Back", "Next" }, Buttons());
        Program.Click("Next");
        Assert.Equal(MenuScreen.HowTo2, Screen());
        Program.Click("Back");
        Assert.Equal(MenuScreen.HowTo1, Screen());
        Program.Click("Back");
        Assert.Equal(MenuScreen.Title, Screen());
        // Next is not on the title screen, so Click finds no such button and returns false.
        Assert.False(Program.Click("Next"));
    }

    [Fact]
    public void Menu_BackOnTitleAndNextOutsideHowTo1DoNothing()
    {
        Scenes.Boot(0);
        TitleScreen l_title = Engine.Find<TitleScreen>()[0];
        // Called directly because the title screen shows no Back button to click.
        l_title.OnClickBack();
        Assert.Equal(MenuScreen.Title, Screen());
        // HowTo1 is left out of the list because Next moves it on to HowTo2; every other screen
        // must ignore Next.
        foreach (MenuScreen l_screen in new[] { MenuScreen.Title, MenuScreen.Play, MenuScreen.Credits, MenuScreen.HowTo2 })
        {
            l_title.GoToScreen(l_screen);
            l_title.OnClickNext();
            Assert.Equal(l_screen, Screen());
        }
    }

    [Fact]
    public void Quit_EndsTheProgram()
    {
        Scenes.Boot(0);
        Assert.True(Program.Click("Quit"));
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void StartGame_SpawnsEachPlayerAtItsSpawnerWithItsVisualAndColour()
    {
        StartGame(3);
        Assert.Equal("Scene_Gameplay", Engine.SceneName);
        Assert.Equal(3, GameplayManager.Instance.NbPlayers);
        Assert.Equal(3, Engine.Find<Player>().Count);
        Color[] l_colours = { Color.blue, Color.red, Color.yellow };
        // The first three spawners found are checked, one for each player, and each is matched to
        // its player by PlayerId.
        foreach (PlayerSpawner l_spawner in Engine.Find<PlayerSpawner>().GetRange(0, 3))
        {
            Player l_player = PlayerWithId(l_spawner.PlayerId);
            Assert.Equal(l_spawner.transform.position, l_player.transform.position);
            Assert.True(IsAlive(l_player));
            // Only the body whose number equals the PlayerId has an active parent; for example,
            // player 2 shows m_bodyP2 and hides P1, P3 and P4.
            for (int i = 1; i <= 4; ++i)
                Assert.Equal(i == l_spawner.PlayerId, Get<GameObject>(l_player, "m_bodyP" + i).transform.parent.gameObject.activeSelf);
            // Gauge colours follow the id: 1 is blue, 2 is red and 3 is yellow.
            Assert.Equal(l_colours[l_spawner.PlayerId - 1], Get<SpriteRenderer>(l_player, "m_gaugeRenderer").color);
        }
    }

    [Fact]
    public void StartGame_SameSpawnerTwiceFillsNoNewSlot()
    {
        Scenes.Boot(0);
        Program.Click("Play");
        Program.Click("Play2");
        PlayerSpawner l_first = Engine.Find<PlayerSpawner>()[0];
        // Extra registrations of a spawner already in play must add no player: there are none
        // before the first frame and exactly two after it.
        for (int i = 0; i < 4; ++i)
            GameplayManager.Instance.RegisterPlayerSpawner(l_first);
        Assert.Empty(Engine.Find<Player>());
        Engine.RunFrames(1);
        Assert.Equal(2, Engine.Find<Player>().Count);
    }

    [Fact]
    public void Emission_FiresBatchesAndTheReceiverCountsWhatReachesIt()
    {
        StartGame(1);
        GameplayManager l_manager = GameplayManager.Instance;
        Transform l_emitter = Engine.Find<Emitter>()[0].transform;
        // The first batch takes the count from 100 to 95: five bits exist and the emitter gauge
        // reads 95/100 = 0.95 to three decimals.
        RunUntil(() => l_manager.NbParticlesLeft < 100, 70);
        Assert.Equal(95, l_manager.NbParticlesLeft);
        Assert.Equal(5, Engine.Find<BitParticle>().Count);
        Assert.Equal(0.95f, Hud.m_gaugeEmitter.fillAmount, 3);
        Assert.NotEqual(0f, l_emitter.position.z);
        RunUntil(() => l_manager.ParticlesReceived > 0, 600);
        Assert.Equal(l_manager.CurrentSuccess, Hud.m_gaugeReceiver.fillAmount, 3);
        // Over the next 600 frames the emitter must stay within ±32 along Z.
        for (int i = 0; i < 600; ++i)
        {
            Engine.RunFrames(1);
            Assert.InRange(l_emitter.position.z, -32f, 32f);
        }
    }

    [Fact]
    public void Player_MovesAimsCatchesWhileHoldingAndReleasesAlongTheAim()
    {
        StartGame(2);
        Player l_player = PlayerWithId(1);
        // The aim stays at -1 for the whole test; the release check below expects bits to leave
        // toward +Z with this aim.
        Engine.SetAxis("P1_AimVertical", -1f);
        Engine.RunFrames(128);
        Engine.SetAxis("P1_Hold", 1f);
        RunUntil(() => Caught(l_player).Count > 0, 150);
        List<BitParticle> l_bits = new List<BitParticle>(Caught(l_player));
        // While Hold is down, each caught bit is parented to the player.
        Assert.All(l_bits, _bit => Assert.Equal(l_player.transform, _bit.transform.parent));
        Engine.SetAxis("P1_Hold", 0f);
        Engine.RunFrames(1);
        // One frame after Hold returns to 0, the list is empty and each bit is detached, not
        // kinematic and moving along +Z at over 99% of its Speed.
        Assert.Empty(Caught(l_player));
        foreach (BitParticle l_bit in l_bits)
        {
            Rigidbody l_body = l_bit.GetComponent<Rigidbody>();
            Assert.Null(l_bit.transform.parent);
            Assert.False(l_body.isKinematic);
            Assert.True(l_body.velocity.z > 0.99f * l_bit.Speed, "released along the aim (+Z)");
        }
        float l_startX = l_player.transform.position.x;
        Engine.SetAxis("P1_Horizontal", 1f);
        Engine.RunFrames(30);
        // Moving right for 30 frames must carry the player 20 units, compared after rounding to
        // whole units.
        Assert.Equal(l_startX + 20f, l_player.transform.position.x, 0);
    }

    [Fact]
    public void Player_NotHoldingDeflectsABitAlongTheAim()
    {
        StartGame(2);
        Player l_player = PlayerWithId(1);
        Engine.SetAxis("P1_AimVertical", 1f);
        int l_deflected = 0;
        // Each frame counts every bit moving toward -Z at over 90% of its Speed; because Hold is
        // never pressed, the player must never hold a bit.
        for (int i = 0; i < 400; ++i)
        {
            Engine.RunFrames(1);
            foreach (BitParticle l_bit in Engine.Find<BitParticle>())
                if (l_bit.GetComponent<Rigidbody>().velocity.z < -0.9f * l_bit.Speed)
                    l_deflected++;
            Assert.Empty(Caught(l_player));
        }
        Assert.True(l_deflected > 0);
    }

    [Fact]
    public void Overload_KillsThePlayerWhoComesBackAfterThreeSeconds()
    {
        StartGame(2);
        Player l_player = PlayerWithId(1);
        Vector3 l_spawn = l_player.transform.position;
        Engine.RunFrames(128);
        Engine.SetAxis("P1_Hold", 1f);
        RunUntil(() => Caught(l_player).Count > 0, 150);
        List<BitParticle> l_bits = new List<BitParticle>(Caught(l_player));
        Engine.SetAxis("P1_Horizontal", 1f);
        // The player holds the caught bits while moving right until it dies.
        RunUntil(() => !IsAlive(l_player), 180);
        Engine.SetAxis("P1_Hold", 0f);
        Engine.SetAxis("P1_Horizontal", 0f);
        Assert.False(l_player.Body.activeSelf);
        Assert.False(Get<SpriteRenderer>(l_player, "m_gaugeRenderer").gameObject.activeSelf);
        Assert.False(Get<GameObject>(l_player, "m_trailRoot").activeSelf);
        // Death puts the player back at its spawn X within one unit, drops every caught bit with
        // no parent, and hides the body, the gauge and the trail.
        Assert.Equal(l_spawn.x, l_player.transform.position.x, 1.0);
        Assert.Empty(Caught(l_player));
        Assert.All(l_bits, _bit => Assert.Null(_bit.transform.parent));
        // Three seconds is 180 frames at the 60 frames a second these counts assume: the player is
        // still down after 170 frames and back after 185.
        Engine.RunFrames(170);
        Assert.False(IsAlive(l_player));
        Engine.RunFrames(15);
        Assert.True(IsAlive(l_player));
        Assert.True(l_player.Body.activeSelf);
    }

    [Fact]
    public void Overload_SoloHoldLimitIsFourAndAHalfSeconds()
    {
        StartGame(1);
        Player l_player = PlayerWithId(1);
        Engine.SetAxis("P1_Hold", 1f);
        // 4.5 s is 270 frames at 60 a second, so the player is alive after 264 held frames and
        // dead by 276.
        Engine.RunFrames(264);
        Assert.True(IsAlive(l_player));
        Engine.RunFrames(12);
        Assert.False(IsAlive(l_player));
    }

    [Fact]
    public void Walls_EndTheBitsThatReachThem()
    {
        StartGame(1);
        GameplayManager l_manager = GameplayManager.Instance;
        Engine.RunFrames(400);
        // The count of live bits must match m_nbParticlesAlive. Whatever part of the 100 is
        // neither left, alive nor received has ended at a wall: for example, 60 left, 10 alive and
        // 5 received leaves 25.
        int l_alive = Get<int>(l_manager, "m_nbParticlesAlive");
        Assert.Equal(Engine.Find<BitParticle>().Count, l_alive);
        Assert.True(100 - l_manager.NbParticlesLeft - l_alive - l_manager.ParticlesReceived > 0);
    }

    [Fact]
    public void Blockers_ComeAndGoInFrontOfTheReceiverUntilGameOver()
    {
        StartGame(2);
        Transform l_receiver = GameplayManager.Instance.Receiver.transform;
        RunUntil(() => Blocker, 310);
        // The blocker sits 10 units along the receiver's forward direction and is gone 301 frames
        // later.
        Assert.Equal(l_receiver.position + l_receiver.forward * 10f, Blocker.transform.position);
        Engine.RunFrames(301);
        Assert.Null(Blocker);
        RunUntil(() => Blocker, 310);
        // Once the HUD leaves Gameplay no blocker comes back, neither on the score screen nor
        // after Back loads the title.
        RunUntil(() => Hud.m_state != HudState.Gameplay, 1800);
        Assert.Null(Blocker);
        Engine.RunFrames(400);
        Assert.Null(Blocker);
        Program.Click("Back");
        Engine.RunFrames(600);
        Assert.Null(Blocker);
    }

    [Fact]
    public void CameraShake_OffsetsTheCameraForItsDurationThenRests()
    {
        StartGame(2);
        Transform l_camera = Camera.main.transform;
        RunUntil(() => Blocker, 310);
        // For 58 frames the camera's local offset stays between 1e-4 and 1 in length, so it moves
        // but only a little; three frames later it rests at exactly zero.
        for (int i = 0; i < 58; ++i)
        {
            Engine.RunFrames(1);
            Assert.InRange(l_camera.localPosition.magnitude, 1e-4f, 1f);
        }
        Engine.RunFrames(3);
        Assert.Equal(Vector3.zero, l_camera.localPosition);
    }

    [Fact]
    public void GameOver_ShowsTheScoreAndRevealsOneMaskPerPercent()
    {
        StartGame(2);
        GameplayManager l_manager = GameplayManager.Instance;
        // Score_Init comes only after all 100 bits are out and the spawner is disabled.
        RunUntil(() => Hud.m_state == HudState.Score_Init, 1800);
        Assert.Equal(0, l_manager.NbParticlesLeft);
        Assert.False(Engine.Find<BitParticlesSpawner>()[0].enabled);
        // The score title stays hidden for 55 frames and shows by frame 65; the gauge background
        // shows by frame 125.
        Engine.RunFrames(55);
        Assert.False(Hud.m_scoreTitle.enabled);
        Engine.RunFrames(10);
        Assert.True(Hud.m_scoreTitle.enabled);
        Assert.False(Hud.m_scoreGaugeBg.activeSelf);
        Engine.RunFrames(60);
        Assert.True(Hud.m_scoreGaugeBg.activeSelf);
        int l_percent = Mathf.RoundToInt(100f * l_manager.CurrentSuccess);
        // After a 60-frame wait the limit allows about 3 frames per percent; for example, 40%
        // allows 60 + 120 + 5 = 185 frames.
        RunUntil(() => Hud.m_state == HudState.Score_Restart, 60 + l_percent * 3 + 5);
        Assert.Equal(l_percent + "%", Hud.m_scoreGaugePercentage.text);
        Assert.True(Hud.m_buttonBack.activeSelf);
        // The wait allows 0.15 s per percent plus 70 frames; for example, 40% waits 360 + 70 = 430
        // frames. After it, exactly l_percent masks are fully transparent and the mask at index
        // l_percent is still opaque.
        Engine.RunFrames((int)(l_percent * 0.15f * 60f) + 70);
        Assert.Equal(l_percent, Array.FindAll(Hud.m_rewardMasks, _mask => _mask.m_bg.color.a <= 0f).Length);
        Assert.Equal(1f, Hud.m_rewardMasks[l_percent].m_bg.color.a);
    }

    [Fact]
    public void GameOver_CannotComeBeforeTheFirstBatch()
    {
        Scenes.Boot(0);
        // With no bits to send, the game must not end: 120 frames later the HUD is still in
        // Gameplay.
        Scenes.Set(GameplayManager.Instance, "m_nbParticlesMax", 0);
        Program.Click("Play");
        Program.Click("Play2");
        Engine.RunFrames(120);
        Assert.Equal(HudState.Gameplay, Hud.m_state);
    }

    [Fact]
    public void BackToTitle_ThenANewGameWithTheNewSpawnersOnly()
    {
        StartGame(2);
        GameplayManager l_manager = GameplayManager.Instance;
        RunUntil(() => Hud.m_state == HudState.Score_Restart, 2400);
        Assert.True(Program.Click("Back"));
        Assert.Equal("Scene_Title", Engine.SceneName);
        // The manager is the same instance after the return to the title. Even so, the new game
        // gets exactly three players after one frame and a full count of 100, so the old spawners
        // do not add players.
        Assert.Same(l_manager, GameplayManager.Instance);
        Program.Click("Play");
        Program.Click("Play3");
        Assert.Empty(Engine.Find<Player>());
        Engine.RunFrames(1);
        Assert.Equal(3, Engine.Find<Player>().Count);
        Assert.Equal(100, l_manager.NbParticlesLeft);
    }

    [Fact]
    public void SetSpeed_PositiveSweepsZeroFreezes()
    {
        StartGame(1);
        Emitter l_emitter = Engine.Find<Emitter>()[0];
        Receiver l_receiver = Engine.Find<Receiver>()[0];
        l_emitter.SetSpeed(0f);
        l_receiver.SetSpeed(0.5f);
        Vector3 l_emitterAt = l_emitter.transform.position;
        float l_receiverZ = l_receiver.transform.position.z;
        Engine.RunFrames(60);
        Assert.Equal(l_emitterAt, l_emitter.transform.position);
        // At speed 0.5 the receiver moves 32·sin(0.5) ≈ 15.3 units along Z in 60 frames, checked
        // to one decimal place; at speed 0 the emitter stays exactly where it was.
        Assert.Equal(32f * Mathf.Sin(0.5f), l_receiver.transform.position.z - l_receiverZ, 1);
    }
}
