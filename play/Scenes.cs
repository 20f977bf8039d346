/*
 * Builds the game in code for the stub engine: Boot resets the engine, makes the prefab assets,
 * registers the title and gameplay scenes as build actions and loads the title at once. Each build
 * action captures the prefabs, so every load of a scene builds it afresh from the same assets.
 * Objects are wired through Set, which writes private fields by reflection; a field name the
 * target's type lacks throws ArgumentException naming that type.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The engine's part of loading the game: builds the prefabs and the two scenes in code, as the scene
/// files would hold them (art is blank), registers the scenes in build order and loads the first.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Reset must come first: it destroys every object, assets included, so prefabs made before it
    /// would be lost.
    /// </summary>
    public static void Boot(int _seed)
    {
        Engine.Reset(_seed);
        GameObject l_player = BuildPlayerPrefab();
        GameObject l_bit = BuildBitPrefab();
        GameObject l_mask = BuildRewardMaskPrefab();
        GameObject l_blocker = Engine.MakeAsset(new GameObject("Blocker"));
        // The receiver at (45, 0, 0) faces -X, so BlockersManager puts each copy 10 units in
        // front, at (35, 0, 0), covering 12 of the receiver's 16 units of Z; it carries Wall, so a
        // bit that hits it dies.
        l_blocker.AddComponent<BoxCollider>().size = new Vector3(2f, 4f, 12f);
        l_blocker.AddComponent<Wall>();

        // Registration order is build order: Scene_Title is index 0, Scene_Gameplay index 1.
        Engine.AddScene("Scene_Title", () => BuildTitle(l_player, l_blocker));
        Engine.AddScene("Scene_Gameplay", () => BuildGameplay(l_bit, l_mask));
        SceneManager.LoadScene(0);
        // Builds and wakes the title now rather than at the end of a frame, so it exists before
        // the first snapshot.
        Engine.LoadPending();
    }

    private static void BuildTitle(GameObject _prefabPlayer, GameObject _prefabBlocker)
    {
        var l_managerObject = new GameObject("GameplayManager");
        GameplayManager l_manager = l_managerObject.AddComponent<GameplayManager>();
        BlockersManager l_blockers = l_managerObject.AddComponent<BlockersManager>();
        // Off in the title scene, so no blocker timer runs before a game starts.
        l_blockers.enabled = false;
        Set(l_blockers, "m_prefabBlocker", _prefabBlocker);
        Set(l_manager, "m_prefabPlayer", _prefabPlayer);
        Set(l_manager, "m_blockersManager", l_blockers);

        TitleScreen l_title = new GameObject("TitleScreen").AddComponent<TitleScreen>();
        // Only the Title screen is built active, so Play, HowTo, Credits and Quit are the first
        // visible buttons.
        GameObject l_screenTitle = Child("Title", l_title.transform, true);
        GameObject l_screenPlay = Child("Play", l_title.transform, false);
        Set(l_title, "m_screenTitle", l_screenTitle);
        Set(l_title, "m_screenPlay", l_screenPlay);
        Set(l_title, "m_screenHowTo1", Child("HowTo1", l_title.transform, false));
        Set(l_title, "m_screenHowTo2", Child("HowTo2", l_title.transform, false));
        Set(l_title, "m_screenCredits", Child("Credits", l_title.transform, false));
        Set(l_title, "m_buttonPlay", Button("Play", l_screenTitle.transform, true, l_title.OnClickPlay));
        Set(l_title, "m_buttonHowTo", Button("HowTo", l_screenTitle.transform, true, l_title.OnClickHowTo));
        Set(l_title, "m_buttonCredits", Button("Credits", l_screenTitle.transform, true, l_title.OnClickCredits));
        Set(l_title, "m_buttonQuit", Button("Quit", l_screenTitle.transform, true, l_title.OnClickQuit));
        // Back and Next hang from the TitleScreen object itself, not from a screen, so their
        // visibility is switched on its own.
        Set(l_title, "m_buttonBack", Button("Back", l_title.transform, false, l_title.OnClickBack));
        Set(l_title, "m_buttonNext", Button("Next", l_title.transform, false, l_title.OnClickNext));
        for (int i = 1; i <= 4; ++i)
        {
            // A copy per pass: a lambda capturing i would see its final value, 5, so every button
            // would start a game of 5 instead of Play2 starting 2.
            int l_nbPlayers = i;
            Button("Play" + i, l_screenPlay.transform, true, () => l_title.StartGame(l_nbPlayers));
        }
    }

    /// <summary>
    /// An arena of 100 by 100 closed by four walls; the emitter on the -X side faces the receiver on
    /// the +X side; the four spawners stand in its four quarters.
    /// </summary>
    private static void BuildGameplay(GameObject _prefabBit, GameObject _prefabRewardMask)
    {
        // Set 80 up and 40 back, pitched 60 degrees down over the arena; its camera child is
        // active so Camera.main finds it.
        GameObject l_rig = Place(new GameObject("CameraRig"), new Vector3(0f, 80f, -40f), Quaternion.Euler(60f, 0f, 0f));
        l_rig.AddComponent<GameplayCamera>();
        Child("Main Camera", l_rig.transform, true).AddComponent<Camera>();

        // Spawner i+1 gets id i+1: PlayerSpawner1 stands at (-20, 0, 20), PlayerSpawner4 at (20,
        // 0, -20).
        Vector3[] l_spawns = { new Vector3(-20f, 0f, 20f), new Vector3(20f, 0f, 20f), new Vector3(-20f, 0f, -20f), new Vector3(20f, 0f, -20f) };
        for (int i = 0; i < 4; ++i)
            Set(Place(new GameObject("PlayerSpawner" + (i + 1)), l_spawns[i], Quaternion.identity).AddComponent<PlayerSpawner>(), "m_playerId", i + 1);

        // Each wall is 2 thick and centred on an edge; this one spans x from -51 to -49 and z from
        // -50 to 50. Walls have no body, so they never report touching each other.
        Wall(new Vector3(-50f, 0f, 0f), new Vector3(2f, 10f, 100f));
        Wall(new Vector3(50f, 0f, 0f), new Vector3(2f, 10f, 100f));
        Wall(new Vector3(0f, 0f, -50f), new Vector3(100f, 10f, 2f));
        Wall(new Vector3(0f, 0f, 50f), new Vector3(100f, 10f, 2f));

        // Turned 90 degrees about Y, its forward is +X, so bits fly toward the receiver.
        GameObject l_emitter = Place(new GameObject("Emitter"), new Vector3(-45f, 0f, 0f), Quaternion.Euler(0f, 90f, 0f));
        l_emitter.AddComponent<Emitter>();
        Set(l_emitter.AddComponent<BitParticlesSpawner>(), "m_prefabParticle", _prefabBit);

        GameObject l_receiver = Place(new GameObject("Receiver"), new Vector3(45f, 0f, 0f), Quaternion.Euler(0f, -90f, 0f));
        l_receiver.AddComponent<Receiver>();
        // A 1-unit bit fired straight moves 0.5 a frame from x -45 and first overlaps this box at
        // x 44, after 178 frames, unless a blocker at x 35 stops it first.
        l_receiver.AddComponent<BoxCollider>().size = new Vector3(2f, 4f, 16f);

        Hud l_hud = new GameObject("Hud").AddComponent<Hud>();
        Transform l_root = l_hud.transform;
        l_hud.m_gaugeEmitter = Child("GaugeEmitter", l_root, true).AddComponent<Image>();
        l_hud.m_gaugeReceiver = Child("GaugeReceiver", l_root, true).AddComponent<Image>();
        // Score parts start hidden: the images and texts are disabled, the gauge background and
        // fill objects inactive, and the receiver gauge empty.
        l_hud.m_gaugeReceiver.fillAmount = 0f;
        l_hud.m_scoreBg = Child("ScoreBg", l_root, true).AddComponent<Image>();
        l_hud.m_scoreBg.enabled = false;
        l_hud.m_rewardPicture = Child("RewardPicture", l_root, true).AddComponent<Image>();
        l_hud.m_rewardPicture.enabled = false;
        l_hud.m_rewardMaskRoot = Child("RewardMasks", l_root, true);
        l_hud.m_rewardMaskPrefab = _prefabRewardMask;
        l_hud.m_scoreTitle = Child("ScoreTitle", l_root, true).AddComponent<Text>();
        l_hud.m_scoreTitle.text = "Score";
        l_hud.m_scoreTitle.enabled = false;
        l_hud.m_scoreGaugeBg = Child("ScoreGaugeBg", l_root, false);
        l_hud.m_scoreGaugeFill = Child("ScoreGaugeFill", l_root, false).AddComponent<Image>();
        l_hud.m_scoreGaugeFill.fillAmount = 0f;
        l_hud.m_scoreGaugePercentage = Child("ScoreGaugePercentage", l_root, true).AddComponent<Text>();
        l_hud.m_scoreGaugePercentage.text = "0%";
        l_hud.m_scoreGaugePercentage.enabled = false;
        // Inactive, so Back is not among the visible buttons during play.
        l_hud.m_buttonBack = Button("Back", l_root, false, l_hud.OnClickBack);
    }

    /// <summary>
    /// The player: a body, a trail root and a visual for each of the four ids, and one hold gauge.
    /// </summary>
    private static GameObject BuildPlayerPrefab()
    {
        GameObject l_root = Engine.MakeAsset(new GameObject("Player"));
        Rigidbody l_body = l_root.AddComponent<Rigidbody>();
        l_root.AddComponent<BoxCollider>().size = new Vector3(6f, 4f, 6f);
        Player l_player = l_root.AddComponent<Player>();
        Set(l_player, "m_rigidBody", l_body);
        for (int i = 1; i <= 4; ++i)
        {
            GameObject l_visual = Child("VisualP" + i, l_root.transform, true);
            // The field names are built from i, so Player must declare m_bodyP1 to m_bodyP4 and
            // m_trailRootP1 to m_trailRootP4, or Set throws.
            Set(l_player, "m_bodyP" + i, Child("BodyP" + i, l_visual.transform, true));
            Set(l_player, "m_trailRootP" + i, Child("TrailP" + i, l_visual.transform, true));
        }
        Set(l_player, "m_gaugeRenderer", Child("Gauge", l_root.transform, true).AddComponent<SpriteRenderer>());
        return l_root;
    }

    private static GameObject BuildBitPrefab()
    {
        GameObject l_root = Engine.MakeAsset(new GameObject("Bit"));
        l_root.AddComponent<Rigidbody>();
        l_root.AddComponent<BoxCollider>();
        // The trail reference points inside the prefab; Instantiate remaps it, so each bit copy
        // refers to its own trail.
        Set(l_root.AddComponent<BitParticle>(), "m_trailRenderer", l_root.AddComponent<TrailRenderer>());
        return l_root;
    }

    /// <summary>
    /// The mask's RewardMask is off, as the prefab holds it: the score turns on the ones that fade.
    /// </summary>
    private static GameObject BuildRewardMaskPrefab()
    {
        GameObject l_root = Engine.MakeAsset(new GameObject("RewardMask"));
        RewardMask l_mask = l_root.AddComponent<RewardMask>();
        l_mask.m_bg = l_root.AddComponent<Image>();
        l_mask.m_bg.color = new Color(0f, 0f, 0f);
        l_mask.enabled = false;
        return l_root;
    }

    private static void Wall(Vector3 _position, Vector3 _size)
    {
        GameObject l_wall = Place(new GameObject("Wall"), _position, Quaternion.identity);
        l_wall.AddComponent<BoxCollider>().size = _size;
        l_wall.AddComponent<Wall>();
    }

    private static GameObject Button(string _name, Transform _parent, bool _active, UnityAction _onClick)
    {
        GameObject l_button = Child(_name, _parent, _active);
        l_button.AddComponent<Button>().onClick.AddListener(_onClick);
        return l_button;
    }

    private static GameObject Child(string _name, Transform _parent, bool _active)
    {
        var l_child = new GameObject(_name);
        l_child.transform.parent = _parent;
        // An inactive object hides everything below it from VisibleButtons and from the frame
        // loop, whatever their own state.
        l_child.SetActive(_active);
        return l_child;
    }

    private static GameObject Place(GameObject _object, Vector3 _position, Quaternion _rotation)
    {
        _object.transform.position = _position;
        _object.transform.rotation = _rotation;
        return _object;
    }

    /// <summary>
    /// Sets a serialized field, private ones too, as a scene file does.
    /// </summary>
    public static void Set(object _target, string _field, object _value)
    {
        Field(_target, _field).SetValue(_target, _value);
    }

    public static T Get<T>(object _target, string _field)
    {
        // The cast unboxes, so T must be the field's exact value type: Get<int> on a float field
        // throws InvalidCastException.
        return (T)Field(_target, _field).GetValue(_target);
    }

    private static FieldInfo Field(object _target, string _field)
    {
        // GetField with NonPublic finds a private field only when the runtime type itself declares
        // it, not a base class.
        return _target.GetType().GetField(_field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            ?? throw new ArgumentException(_target.GetType().Name + " has no field " + _field);
    }
}
