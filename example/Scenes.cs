/*
 * Builds every scene in code, the way the editor would. Register lists the scenes in build order,
 * and each builder creates GameObjects and adds components. Add and Set fill each component's
 * serialized fields by name through reflection, so private fields are set just like public ones.
 * Boot makes the persistent root with the controllers, the tutorial canvas and the Virus. MainMenu
 * wires the panels to MainMenuView. Level lays out the same board for every level number and adds
 * a tutorial only for a few numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Experimental.U2D;
using UnityEngine.UI;
using static LaserController;

/// <summary>The host's scenes in build order, built as the editor would; art is left blank.</summary>
public static class Scenes
{
    public static void Register()
    {
        // Boot must come first, because the host starts the game with LoadScene(0).
        Engine.AddScene("Boot", Boot);
        Engine.AddScene("Main Menu", MainMenu);
        // Each foreach iteration has its own level variable, so each lambda keeps its own number.
        // The level numbered 0 gets the dev scene instead of a board.
        foreach (var level in Resources.Load<LevelDataList>("CasualLevels").LevelsData)
            Engine.AddScene(level.LevelName, level.LevelNumber == 0 ? DevScene : () => Level(level.LevelNumber));
    }

    /// <summary>The persistent root with every controller, the tutorial stages and the Virus.</summary>
    private static void Boot()
    {
        var root = New("Game");
        root.AddComponent<GameInitializer>();
        Add<LevelController>(New("Level Controller", root));
        var canvas = New("Canvas", root);
        // The fade image starts clear and inactive; FadeController.EnableFade activates it and
        // tweens it to black.
        var fade = Add<Image>(New("Fade", canvas), ("color", Color.clear));
        fade.gameObject.SetActive(false);
        Add<FadeController>(New("Fade Controller", root), ("_fadeImage", fade));
        Add<AudioController>(New("Audio Controller", root),
            ("_clips", Enum.GetNames(typeof(SoundName)).Select(name => new AudioClip { name = name }).ToList()));
        Add<SectionInitializeController>(New("Section Initialize Controller", root));
        var levelUI = New("Level UI", canvas);
        Add<LevelUIController>(levelUI, ("_healthBar", Add<Image>(New("Health Bar", levelUI))));
        var camera = New("Main Camera", root);
        // An orthographic size of 9.6 shows 9.6 world units above and below the camera's centre.
        Add<CameraController>(camera, ("_camera", Add<Camera>(camera, ("orthographicSize", 9.6f))));
        Add<PoolController>(New("Pool Controller", root));

        var tutorialCanvas = Add<Canvas>(New("Tutorial Canvas", root));
        var tutorialFade = Add<Image>(New("Tutorial Fade", tutorialCanvas.gameObject), ("color", new Color(0f, 0f, 0f, .5f))).gameObject;
        var stage = New("Level 1 Stage", tutorialCanvas.gameObject);
        // The two steps become Text children of the level 1 stage.
        var steps = new[] { "Hold a finger on the screen to fire the laser", "Capture the server to win" }
            .Select(text => Label(text, stage).gameObject).ToList();
        var tutorial = Add<TutorialController>(New("Tutorial Controller", root), ("_tutorialFade", tutorialFade), ("TutorialCanvas", tutorialCanvas),
            ("Stages", new List<TutorialController.TutorialStage> { new TutorialController.TutorialStage { StageObject = stage, LevelNumber = 1, Steps = steps } }));
        // The Next button is a child of the stage, so it is hidden and shown along with it.
        Button("Next", stage, tutorial.ShowNextStep);
        // The steps, the stage and the tutorial fade all start inactive.
        foreach (var o in steps.Append(stage).Append(tutorialFade)) o.SetActive(false);

        var virus = New("Virus", root);
        Add<CircleCollider2D>(virus, ("radius", .8f));
        var laser = New("Laser", virus);
        var zone = New("Laser Damage Zone", laser);
        // The damage zone is tagged "Laser" and stays inactive until LaserController.CastRay
        // activates it and moves it to the beam's end.
        zone.tag = "Laser";
        zone.SetActive(false);
        Add<CircleCollider2D>(zone, ("radius", .2f), ("isTrigger", true));
        Add<LaserDamageZone>(zone, ("_laserNotImmuneCellEffect", Add<ParticleSystem>(New("Hit Effect", zone))),
            ("_laserImmuneCellEffect", Add<ParticleSystem>(New("Immune Hit Effect", zone))));
        // The line renderer starts disabled; CastRay enables it and DisableLaser turns it off
        // again. The Double config multiplies damage by 2, and Standard keeps LaserConfig's
        // default of 1.
        var laserController = Add<LaserController>(laser, ("_lineRenderer", Add<LineRenderer>(laser, ("enabled", false))), ("_damageZone", zone.transform),
            ("Configs", new List<LaserConfig> { new LaserConfig { Type = LaserType.Standard }, new LaserConfig { Type = LaserType.Double, DamageMultiplier = 2f } }));
        var sparks = New("Laser Sparks", virus);
        sparks.SetActive(false);
        var shield = New("Shield", virus);
        Add<SpriteRenderer>(shield);
        shield.SetActive(false);

        // The missile is not placed under the root; it becomes a prefab for the launcher.
        var missile = New("Virus Missile");
        missile.layer = LayerMask.NameToLayer("Missile");
        Add<CircleCollider2D>(missile, ("radius", .1f), ("isTrigger", true));
        // Missiles use a mask of the Cell and Mirror layers.
        Add<VirusMissile>(missile, ("_layerMask", (LayerMask)LayerMask.GetMask("Cell", "Mirror")));
        Engine.MakePrefab(missile);
        var launcher = Add<VirusMissilesController>(New("Missile Launcher", virus), ("_virusMissilePrefab", missile));
        Add<Virus>(virus, ("_laserController", laserController), ("_virusMissilesController", launcher), ("_laserInitialSparks", sparks), ("_shield", shield), ("UseVirusMissiles", true));

        // The project's physics settings: missiles pass through the Virus, its cell and each other.
        foreach (var layer in new[] { "Default", "Virus Location", "Missile" })
            Physics2D.IgnoreLayerCollision(missile.layer, LayerMask.NameToLayer(layer));
    }

    private static void MainMenu()
    {
        var canvas = New("Canvas");
        var main = New("Main Panel", canvas);
        var levels = New("Levels Panel", canvas);
        var settings = New("Settings Panel", canvas);
        var content = New("Content", levels);
        // The template button has an empty label and no listener, and it starts hidden.
        var template = Button("", content, null);
        template.gameObject.SetActive(false);
        GameObject Picture(string name) => Add<Image>(New(name, settings)).gameObject;

        var view = Add<MainMenuView>(New("Main Menu View", canvas), ("_panelMain", main), ("_panelLevels", levels), ("_panelSettings", settings),
            ("_button", template), ("_scrollRect", Add<ScrollRect>(levels, ("content", content.transform))),
            ("_passedLevel", new Sprite { name = "passed" }), ("_lockedLevel", new Sprite { name = "locked" }),
            ("_soundsOnImage", Picture("Sounds On")), ("_soundsOffImage", Picture("Sounds Off")),
            ("_musicOnImage", Picture("Music On")), ("_musicOffImage", Picture("Music Off")));
        // The toggles are set after Add because their callbacks need the view, which exists only
        // once Add returns.
        Set(view, "_soundsToggle", Toggle("Sounds", settings, view.SwitchSoundsSettings));
        Set(view, "_musicToggle", Toggle("Music", settings, view.SwitchMusicSettings));
        Button("Play", main, () => Open(view, main, levels));
        Button("Settings", main, () => Open(view, main, settings));
        Button("Privacy Policy", main, view.OpenPrivacyPolicy);
        Button("Exit", main, view.Exit);
        // Only the main panel starts visible; Open swaps it for the levels or settings panel.
        levels.SetActive(false);
        settings.SetActive(false);
    }

    private static void Open(MainMenuView view, GameObject main, GameObject panel)
    {
        // Plays the UI sound before the panels switch.
        view.PlayButtonUISound();
        main.SetActive(false);
        panel.SetActive(true);
    }

    private static void DevScene()
    {
        Add<FPSDisplay>(New("FPS Display"));
        var prefab = New("Test Object");
        Add<SpriteRenderer>(prefab);
        Engine.MakePrefab(prefab);
        Add<DevTestUtility>(New("Dev Test Utility"), ("obj", prefab));
        Add<TestRoundSpawn>(New("Test Round Spawn"), ("Prefab", prefab),
            ("Server1", New("Server1", null, 0f, -5f).transform), ("Server2", New("Server2", null, 0f, 3f).transform));
    }

    /// <summary>Every level: cells, a server, a firewall group, an explosive group, a mirror and its tutorial.</summary>
    private static void Level(int number)
    {
        Cell<InitialCell>("Initial Cell", 0f, -6f);
        Cell<BaseCell>("Cell", 0f, -2f);
        // The barrier is immune to the laser, and its TutorialHelper is what level 3's tutorial
        // receives.
        var barrier = Cell<BaseCell>("Barrier Cell", -2.5f, -2f);
        barrier.IsImmuneToLaser = true;
        var helper = barrier.gameObject.AddComponent<TutorialHelper>();
        var server = Cell<ServerCell>("Server", 0f, 4f);

        var connection = New("Firewall Connection");
        Add<SpriteRenderer>(connection);
        Engine.MakePrefab(connection);
        var firewall = New("Firewall Group", null, 3f, 1.5f);
        // Firewall cells A at (3, 0) and B at (3, 3) sit under a group at their midpoint.
        // SpawnConnections would therefore place one connection at (3, 1.5), rotated Atan2(3, 0) =
        // 90 degrees.
        var firewallCells = new List<BaseCell> { Cell<BaseCell>("Firewall Cell A", 3f, 0f, firewall), Cell<BaseCell>("Firewall Cell B", 3f, 3f, firewall) };
        var group = Add<BaseCellGroup>(firewall, ("Cells", firewallCells), ("_connectionPrefab", connection));

        // The explosion waits far from the board with its collider disabled. ExplosiveCellGroup
        // passes it the group's position when the group is captured.
        var blast = New("Explosion", null, -100f, -200f);
        Add<PointEffector2D>(blast);
        Add<CircleCollider2D>(blast, ("isTrigger", true), ("enabled", false));
        var explosion = Add<Explosion>(blast, ("_explosionNoDamage", Add<ParticleSystem>(New("No Damage", blast))),
            ("_explosionWithDamage", Add<ParticleSystem>(New("With Damage", blast))));
        var explosive = New("Explosive Group", null, -3f, 2f);
        Add<ExplosiveCellGroup>(explosive, ("_explosion", explosion),
            ("Cells", new List<BaseCell> { Cell<BaseCell>("Explosive Cell", -3f, 2f, explosive) }));
        // The neighbour and the shielded cell stand at the same distance on either side of the
        // explosive group, and only the shielded one is immune to explosions.
        Cell<BaseCell>("Neighbour Cell", -1.5f, 3.5f);
        Cell<BaseCell>("Shielded Cell", -4.5f, 3.5f).IsImmuneToExplosions = true;

        var mirror = New("Mirror", null, 4f, -5f);
        // The Mirror layer is one that missiles can hit.
        mirror.layer = LayerMask.NameToLayer("Mirror");
        Add<SpriteShapeRenderer>(mirror);
        Add<CircleCollider2D>(mirror);

        // Only levels 1, 3, 5, 11 and 21 get a tutorial; every other level stops after the shared
        // board.
        if (!new[] { 1, 3, 5, 11, 21 }.Contains(number)) return;
        var fade = Add<SpriteRenderer>(New("Tutorial Fade"), ("color", Color.clear));
        // Each arrow is a sprite placed at (0, -9).
        GameObject Arrow(string name) => Add<SpriteRenderer>(New(name, null, 0f, -9f)).gameObject;
        var tutorial = New("Tutorial Level " + number);
        if (number == 1)
            Add<TutorialLevel1>(tutorial, ("Fade", fade), ("Server", server), ("CaptureCellsArray", firewallCells),
                ("LeftArrow", Arrow("Left Arrow")), ("RightArrow", Arrow("Right Arrow")), ("ServerArrow", Arrow("Server Arrow")));
        if (number == 3)
            Add<TutorialLevel3>(tutorial, ("Fade", fade), ("Arrow", Arrow("Arrow")), ("MoveGroup", group),
                ("BarrierCellsArray", new List<TutorialHelper> { helper }));
        if (number == 5)
            Add<TutorialLevel5>(tutorial, ("Fade", fade), ("Arrow", Arrow("Arrow")), ("Mirror", mirror), ("MirrorRotateGroup", group));
        if (number == 11)
            Add<TutorialLevel11>(tutorial, ("Fade", fade), ("ArrowSpecialCell", Arrow("Special Cell Arrow")),
                ("ArrowFirewallCells", Arrow("Firewall Cells Arrow")), ("Cells", firewallCells));
        if (number == 21)
            Add<TutorialLevel21>(tutorial, ("Fade", fade), ("Arrow", Arrow("Arrow")), ("RocketLauncher", firewall), ("RockerLauncherGroup", group));
    }

    private static T Cell<T>(string name, float x, float y, GameObject group = null) where T : BaseCell, new()
    {
        var cell = New(name, group, x, y);
        // The Cell layer and the collider let LaserController's raycast, masked to "Cell", stop at
        // this cell.
        cell.layer = LayerMask.NameToLayer("Cell");
        Add<SpriteRenderer>(cell);
        Add<CircleCollider2D>(cell);
        return Add<T>(cell);
    }

    private static GameObject New(string name, GameObject parent = null, float x = 0f, float y = 0f)
    {
        var o = new GameObject(name);
        // The position is set before SetParent, which keeps world coordinates. Firewall Cell A
        // therefore stays at world (3, 0), which is local (0, -1.5) under its group.
        o.transform.position = new Vector3(x, y);
        o.transform.SetParent(parent?.transform);
        return o;
    }

    private static Text Label(string text, GameObject parent) => Add<Text>(New(text, parent), ("text", text));

    private static Button Button(string label, GameObject parent, Action onClick)
    {
        // The object is named "<label> Button", and its Text child carries the label that Game's
        // click command matches.
        var button = Add<Button>(New(label + " Button", parent));
        Add<Image>(button.gameObject);
        Label(label, button.gameObject);
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    private static Toggle Toggle(string label, GameObject parent, Action<bool> onValueChanged)
    {
        var toggle = Add<Toggle>(New(label + " Toggle", parent));
        // isOn is set before the listener is added, so building the toggle fires no callback.
        toggle.isOn = true;
        Label(label, toggle.gameObject);
        toggle.onValueChanged.AddListener(onValueChanged);
        return toggle;
    }

    /// <summary>Adds a component and sets its serialized fields by name, public or private.</summary>
    private static T Add<T>(GameObject o, params (string field, object value)[] fields) where T : Component, new()
    {
        var component = o.AddComponent<T>();
        // Fields are assigned after AddComponent, in the order given.
        foreach (var (field, value) in fields) Set(component, field, value);
        return component;
    }

    public static void Set(object target, string name, object value)
    {
        // Steps through base types because DeclaredOnly only finds fields that the current type
        // itself declares. For example, setting "Cells" on an ExplosiveCellGroup is resolved on
        // the next step up, at BaseCellGroup, which also reaches private base fields.
        for (var type = target.GetType(); ; type = type.BaseType)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            var field = type.GetField(name, flags);
            if (field != null)
            {
                field.SetValue(target, value);
                return;
            }
        }
    }
}
