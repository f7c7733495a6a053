/*
 * Plays the game through text commands and checks both the printed log and the live objects, saved
 * PlayerPrefs and Container services. Boot points Game.Out at one StringWriter and starts the
 * game. Play feeds each command to Game.Run and returns only the log text added since the previous
 * call, so each assertion sees just its own step. Test parallelization is turned off for the
 * assembly because the engine's object list, PlayerPrefs and Container are static and shared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Boots the game as the example does and plays a player's commands.</summary>
public class GameTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own log, and every Boot in
    /// that test writes to it.
    /// </summary>
    private readonly StringWriter _log = new StringWriter();
    /// <summary>
    /// Length of log text already returned by Play; it keeps earlier output out of later results.
    /// </summary>
    private int _seen;

    /// <summary>Runs the commands; returns what was printed since the last call.</summary>
    private string Play(params string[] commands)
    {
        foreach (var command in commands) Game.Run(command);
        var text = _log.ToString();
        // With 120 characters logged and _seen at 80, this returns the last 40 and moves _seen to
        // 120; Play() with no commands returns whatever direct calls printed since the previous
        // call.
        var output = text.Substring(_seen);
        _seen = text.Length;
        return output;
    }

    private string Boot(bool freshInstall, params string[] commands)
    {
        Game.Out = _log;
        // Tests pass false when booting again after saving or setting PlayerPrefs, so they can
        // check what the game reads back.
        Game.Boot(freshInstall);
        return Play(commands);
    }

    private string Boot(params string[] commands) => Boot(true, commands);
    /// <summary>
    /// Half a second of waiting is enough for the fade; the scene loader test shows the scene still
    /// unchanged at 0.2 s and loaded by 0.7 s.
    /// </summary>
    private string Level(int number) => Boot("load Level " + number, "wait 0.5");
    /// <summary>
    /// A component's name is its GameObject's name; First throws if no active object matches, which
    /// fails the test.
    /// </summary>
    private static T Find<T>(string name = null) where T : Component => Object.FindObjectsOfType<T>().First(c => name == null || c.name == name);
    /// <summary>
    /// Splitting gives one piece more than the number of matches: "a X b X" split on "X" gives 3
    /// pieces, so the count is 2.
    /// </summary>
    private static int Count(string text, string part) => text.Split(part).Length - 1;
    /// <summary>
    /// Holds the tutorial stages recorded as passed; it reads "" when none has been recorded.
    /// </summary>
    private static string Passed => PlayerPrefs.GetString("Passed Stages List");

    [Fact]
    public void StartLogsTheVersionAndShowsTheMenuAfterTheFade()
    {
        // The one-second wait lets the opening fade finish before show prints the scene and its
        // buttons.
        var output = Boot("wait 1", "show");
        Assert.Contains("FB event Version {Version: 1.0, Develop Version: False}", output);
        Assert.Contains("Scene: Main Menu\n[Play]", output);
    }

    [Fact]
    public void LevelListOpensOnePastTheCompletedLevelsOrAllInTheTestingVersion()
    {
        var fresh = Boot("wait 1", "click Play", "show");
        Assert.Contains("[1]\n[] (locked)", fresh);
        // A fresh install opens only level 1; the other 20 entries show as locked.
        Assert.Equal(20, Count(fresh, "[] (locked)"));
        // With levels 1 and 2 completed, level 3 becomes the first open level.
        PlayerPrefs.SetString("Completed Levels", "{\"CompletedLevels\":[1,2]}");
        var saved = Boot(false, "wait 1", "click Play", "show");
        Assert.Contains("[1] (passed)\n[2] (passed)\n[3]\n[] (locked)", saved);
        Boot();
        // Set before the list is first opened, so the list is built in testing mode.
        Container.Get<LevelController>().IsTestingVersion = true;
        Assert.DoesNotContain("locked", Play("wait 1", "click Play", "show"));
    }

    [Fact]
    public void TapOnAnOpenLevelLoadsItOnceAfterTheFade()
    {
        var output = Boot("wait 1", "click Play", "click 1", "click 1", "wait 1", "show");
        // The test expects only two ButtonUI sounds for its three clicks, and only one load of
        // Level 1.
        Assert.Equal(2, Count(output, "Sound ButtonUI"));
        Assert.Contains("Scene: Level 1", output);
    }

    [Fact]
    public void EscapeGoesBackToTheMainPanelThenQuits()
    {
        Boot("wait 1", "click Play");
        var scroll = Find<ScrollRect>();
        // The scroll is moved off the top, so the check below shows that Escape sets it back to
        // Vector2.up.
        scroll.normalizedPosition = new Vector2(0f, .5f);
        var output = Play("key Escape", "show");
        Assert.Contains("[Play]", output);
        Assert.DoesNotContain("quit", output);
        Assert.Equal(Vector2.up, scroll.normalizedPosition);
        Assert.Contains("Application quit", Play("key Escape"));
    }

    [Fact]
    public void SettingsAreSavedAppliedAndReadAfterAFreshStart()
    {
        var output = Boot("wait 1", "click Settings", "click Sounds", "click Music", "show");
        Assert.Contains("Stop MainTheme", output);
        Assert.Contains("[ ] Sounds\n[ ] Music", output);
        // GetInt falls back to 1, so a sum of 0 means both keys were saved as 0.
        Assert.Equal(0, PlayerPrefs.GetInt("Sounds Settings", 1) + PlayerPrefs.GetInt("Music Settings", 1));
        Assert.False(Container.Get<AudioController>().IsSoundsOn);
        Assert.NotNull(GameObject.Find("Sounds Off"));
        Assert.Contains("Loop MainTheme", Play("click Music"));
        // After a boot that keeps PlayerPrefs, the panel shows the state last saved: Sounds still
        // off, Music on again.
        Assert.Contains("[ ] Sounds\n[x] Music", Boot(false, "wait 1", "click Settings", "show"));
    }

    [Fact]
    public void PrivacyPolicyOpensItsAddressAndExitQuits()
    {
        var output = Boot("wait 1", "click Privacy Policy", "click Exit");
        // Checks the exact order: the address opens and the button sound plays before the quit.
        Assert.Contains("Open URL http://studio.example/privacy-policy/\nSound ButtonUI\nApplication quit", output);
    }

    [Fact]
    public void SceneLoaderLoadsEachWayAfterTheFade()
    {
        Boot("wait 1");
        // Each entry pairs a load call with the scene expected; build index 1 is Main Menu and
        // index 3 is Level 1.
        var loads = new (Action load, string scene)[]
        {
            (() => SceneLoader.LoadScene("Level 2"), "Level 2"), (() => SceneLoader.LoadScene(1), "Main Menu"),
            (() => SceneLoader.LoadSceneAsync(3), "Level 1"), (() => SceneLoader.LoadSceneAsync("Main Menu"), "Main Menu")
        };
        foreach (var (load, scene) in loads)
        {
            load();
            Play("wait 0.2");
            Assert.NotEqual(scene, SceneLoader.GetActiveSceneName());
            Play("wait 0.5");
            Assert.Equal(scene, SceneLoader.GetActiveSceneName());
        }
        // Counted over the whole log: across all four loads the main theme is stopped exactly
        // once.
        Assert.Equal(1, Count(_log.ToString(), "Stop MainTheme"));
    }

    [Fact]
    public void LevelStartPutsTheVirusOnTheInitialCellWithFullHealth()
    {
        var output = Level(2);
        var cell = Find<InitialCell>();
        Assert.Equal(cell.transform.position, Container.Get<Virus>().transform.position);
        Assert.False(cell.GetComponent<SpriteRenderer>().enabled);
        // The occupied cell is hidden and moved to the Virus Location layer;
        // VirusMovesToANewCellOnce checks that a cell it leaves goes back to Cell.
        Assert.Equal(LayerMask.NameToLayer("Virus Location"), cell.gameObject.layer);
        Assert.Equal(1f, Find<Image>("Health Bar").fillAmount);
        Assert.NotNull(GameObject.Find("Firewall Connection(Clone)"));
        Assert.Contains("FB event Level Started {Level: 2}", output);
    }

    [Fact]
    public void HeldLaserWearsDownTheFirstCellUnlessImmuneOrBlocked()
    {
        Level(2);
        var cell = Find<BaseCell>("Cell");
        // A touch at that screen point held for 0.5 s hits Cell; its health falls from 100 to 69,
        // with the laser sounds in this order.
        var output = Play("touch 540 1500 0.5");
        Assert.Contains("Sound LaserStart\nLoop LaserMoving\nLoop LaserDealDamage\nStop LaserDealDamage\nStop LaserMoving\nSound LaserEnd", output);
        Assert.Equal(69f, cell.Health);
        Play("touch 290 760 0.5");
        Assert.Equal(100f, Find<BaseCell>("Barrier Cell").Health);
        // The aim at the second point turns the virus to 32 degrees; precision 0 rounds the check
        // to whole degrees.
        Assert.Equal(32f, Container.Get<Virus>().transform.rotation.eulerAngles.z, 0);
        Container.Get<LevelController>().IsTutorialInProgress = true;
        // With the tutorial flag on, the touch gives no laser, so health stays at 69.
        Assert.DoesNotContain("LaserStart", Play("touch 540 1500 0.5"));
        Assert.Equal(69f, cell.Health);
    }

    [Fact]
    public void ConstantLaserStartsOnTheFirstTapAndKeepsAiming()
    {
        Boot();
        // Set before the level loads, so the level starts with the constant laser.
        Container.Get<LevelController>().IsLaserConstant = true;
        Play("load Level 2", "wait 0.5");
        var cell = Find<BaseCell>("Cell");
        Assert.Equal(100f, cell.Health);
        // A touch with no hold time then 0.5 s of waiting leaves 68, as the laser keeps firing
        // after the tap.
        Play("touch 540 1500", "wait 0.5");
        Assert.Equal(68f, cell.Health);
    }

    [Fact]
    public void CapturingTheServersWinsTheLevel()
    {
        Level(1);
        // 100 damage captures the only server, which wins the level; after a second the menu shows
        // level 2 open.
        Find<ServerCell>().OnTakeDamage(100f);
        var output = Play("wait 1", "click Play", "show");
        Assert.Contains("FB event Level Finished {Level: 1, Attempts: 1, Success: True}", output);
        Assert.Contains("[1] (passed)\n[2]\n[] (locked)", output);
        Assert.Equal("{\"CompletedLevels\":[1]}", PlayerPrefs.GetString("Completed Levels"));
    }

    [Fact]
    public void HealthFallsUnlessShieldedAndZeroLosesTheLevel()
    {
        Level(2);
        var virus = Container.Get<Virus>();
        virus.DecreaseHealth(30f);
        // 30 of 100 health lost leaves the bar 0.7 full, checked to 3 decimals.
        Assert.Equal(.7f, Find<Image>("Health Bar").fillAmount, 3);
        virus.SetLaserInvulnerability(true);
        virus.DecreaseHealth(30f);
        Scenes.Set(virus, "_shieldType", LaserController.ShieldType.Damage);
        // Under the Damage shield the 30 above and these five hits of 10 all leave health at 70,
        // and afterwards the virus is no longer invulnerable.
        for (var i = 0; i < 5; i++) virus.DecreaseHealth(10f);
        Assert.False(virus.IsVirusInvulnerable);
        Assert.Equal(70f, virus.CurrentHealth);
        // The remaining 70 health is gone, so the level is lost and the game goes back to the menu
        // within a second.
        virus.DecreaseHealth(100f);
        var output = Play("wait 1", "show");
        Assert.Contains("Sound VirusDead", output);
        Assert.Contains("FB event Level Finished {Level: 2, Attempts: 1, Success: False}", output);
        Assert.Contains("Scene: Main Menu", output);
    }

    [Fact]
    public void PowerUpsLastTheirTimeAndTheShieldBlinksBeforeItEnds()
    {
        Level(2);
        var virus = Container.Get<Virus>();
        var laser = Find<LaserController>();
        virus.SetLaserType(LaserController.LaserType.Double, 2.7f);
        // Standard damage is 1; the Double laser doubles it to 2 until the power-up ends, which
        // the test expects by 2.1 s.
        Assert.Equal(2f, virus.CurrentDamage);
        Play("wait 2.1");
        Assert.Equal(LaserController.LaserType.Standard, laser.CurrentLaserType);
        Assert.Equal(1f, virus.CurrentDamage);
        var gradient = new Gradient();
        virus.SetLaserColor(gradient);
        Assert.Same(gradient, laser.GetComponent<LineRenderer>().colorGradient);
        virus.SetLaserInvulnerability(true);
        var shield = GameObject.Find("Shield");
        // The shield widens the collider from 0.8 to 1.5 while it lasts.
        Assert.Equal(1.5f, virus.GetComponent<CircleCollider2D>().radius);
        Play("wait 3.15");
        // 3.15 s in, the shield is blinking at half alpha; a second call restores full alpha and
        // restarts the shield, which still holds 2.5 s later and is gone 5.1 s after the restart.
        Assert.Equal(.5f, shield.GetComponent<SpriteRenderer>().color.a);
        virus.SetLaserInvulnerability(true);
        Assert.Equal(1f, shield.GetComponent<SpriteRenderer>().color.a);
        Play("wait 2.5");
        Assert.True(virus.IsVirusInvulnerable);
        Play("wait 2.6");
        Assert.False(shield.activeSelf || virus.IsVirusInvulnerable);
        Assert.Equal(.8f, virus.GetComponent<CircleCollider2D>().radius);
    }

    [Fact]
    public void VirusMovesToANewCellOnce()
    {
        Level(2);
        var virus = Container.Get<Virus>();
        var cell = Find<BaseCell>("Cell");
        virus.SetNewPosition(cell.transform.position, cell);
        // A second call for the same cell must not move again, so only one VirusMove sound is
        // printed.
        virus.SetNewPosition(cell.transform.position, cell);
        Assert.Equal(1, Count(Play(), "Sound VirusMove"));
        Assert.Equal(cell.transform.position, virus.transform.position);
        Assert.False(cell.GetComponent<SpriteRenderer>().enabled);
        Assert.Equal(LayerMask.NameToLayer("Virus Location"), cell.gameObject.layer);
        Assert.Equal(LayerMask.NameToLayer("Cell"), Find<InitialCell>().gameObject.layer);
    }

    [Fact]
    public void ASecondLevelDealsTheSameDamagePerFrame()
    {
        Level(2);
        Play("touch 540 1500 0.5");
        var first = Find<BaseCell>("Cell").Health;
        Play("load Level 2", "wait 0.5", "touch 540 1500 0.5");
        // Loading Level 2 again and repeating the same touch must leave the same health.
        Assert.Equal(first, Find<BaseCell>("Cell").Health);
    }

    [Fact]
    public void MissileLauncherFiresAtOnceThenAtItsRateFromThePool()
    {
        Level(2);
        // Holding for 3.2 s fires one missile at once and more at the launcher's rate; the test
        // expects 11, all still active a second later.
        Play("touch 0 0 3.2", "wait 1");
        var missiles = Container.Get<PoolController>().GetPoolObjects<VirusMissile>().ToList();
        Assert.Equal(11, missiles.Count);
        Assert.All(missiles, missile => Assert.True(missile.IsActive));
        Container.Get<LevelController>().DisableAllMissiles();
        Assert.DoesNotContain(missiles, missile => missile.IsActive);
    }

    [Fact]
    public void MissilesFlyStraightBounceOffMirrorsAndStopOnContact()
    {
        Level(2);
        var missile = Container.Get<PoolController>().GetPoolObject<VirusMissile>();
        List<Vector2> Path(float x, float y, float toX, float toY)
        {
            missile.Launch(new Vector2(x, y), new Vector2(toX, toY));
            // Reads the private path of way points that Launch builds for the missile.
            return (List<Vector2>)typeof(VirusMissile).GetField("_movementPath", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(missile);
        }
        // A level launch from (0,-6) toward (5,-6) meets nothing and runs straight to x = 100.
        Assert.Equal(new[] { new Vector2(0f, -6f), new Vector2(100f, -6f) }, Path(0f, -6f, 5f, -6f));
        // Marks the pooled missile inactive before it is launched again.
        missile.IsActive = false;
        // An upward launch from (4,-8) meets a mirror at y = -5.5 and turns back down to -105.5,
        // 100 below the bounce point.
        Assert.Equal(new[] { -8f, -5.5f, -105.5f }, Path(4f, -8f, 4f, -4f).Select(p => p.y));
        missile.IsActive = false;
        Path(0f, -6f, 0f, -2f);
        Play("wait 7");
        // Within 7 s the missile from (0,-6) upward hits something and stops, and a further second
        // leaves it where it stopped.
        Assert.False(missile.IsActive);
        var stop = missile.transform.position;
        Play("wait 1");
        Assert.Equal(stop, missile.transform.position);
    }

    [Fact]
    public void ExplosionDamagesCellsAroundButImmuneAndOwnOnes()
    {
        Level(2);
        var explosion = Find<Explosion>();
        var group = Find<ExplosiveCellGroup>();
        var effects = explosion.GetComponentsInChildren<ParticleSystem>();
        explosion.Explode(group.transform.position, 2f, 0f, 5f, group);
        // This first call starts only the first of the two particle effects.
        Assert.Equal(new[] { true, false }, effects.Select(e => e.isPlaying));
        Play("wait 1.1");
        explosion.Explode(group.transform.position, 2.5f, 50f, 0f, group);
        Assert.Contains("Sound Explosion", Play());
        Assert.True(effects[1].isPlaying);
        Assert.Equal(100f, explosion.GetComponent<PointEffector2D>().forceMagnitude);
        // Only Neighbour Cell loses health, 100 to 50; the exploding group's own cell, the
        // shielded cell and the server all keep 100.
        Assert.Equal(new[] { 100f, 50f, 100f, 100f }, new[] { "Explosive Cell", "Neighbour Cell", "Shielded Cell", "Server" }.Select(n => Find<BaseCell>(n).Health));
        Play("wait 1.1");
        Assert.False(explosion.IsExploding || explosion.GetComponent<CircleCollider2D>().enabled);
        // After 1.1 s the explosion has ended, its collider is off and it is parked at
        // (-100,-200).
        Assert.Equal(new Vector3(-100f, -200f), explosion.transform.position);
        // Capturing the group sets off the explosion at the group's position.
        group.OnCapture();
        Assert.True(explosion.IsExploding);
        Assert.Equal(group.transform.position, explosion.transform.position);
    }

    [Fact]
    public void LaserDamageZonePlaysTheEffectOfTheCellItTouches()
    {
        Level(2);
        var effects = Container.Get<Virus>().GetComponentsInChildren<ParticleSystem>();
        // Holds the mouse down at a screen point across the waits, so the laser stays on the cell
        // there.
        Engine.SetMouse(true, new Vector2(540f, 1500f));
        Play("wait 0.1");
        Assert.Equal(new[] { true, false }, effects.Select(e => e.isPlaying));
        Engine.SetMouse(true, new Vector2(290f, 760f));
        Play("wait 0.1");
        // The first effect plays while the laser touches Cell, the second while it touches Barrier
        // Cell; release stops both.
        Assert.Equal(new[] { false, true }, effects.Select(e => e.isPlaying));
        Engine.SetMouse(false, new Vector2(290f, 760f));
        Play("wait 0.1");
        Assert.DoesNotContain(effects, e => e.isPlaying);
    }

    [Fact]
    public void TutorialStageShowsItsStepsOnceAndIsRememberedAfterAFreshStart()
    {
        Level(1);
        var tutorial = Container.Get<TutorialController>();
        Assert.True(tutorial.IsTutorialInProgress);
        Assert.Contains("Hold a finger", Play("show"));
        Assert.Contains("Capture the server", Play("click Next", "show"));
        // Slowed before the last step so the check below shows that finishing the tutorial sets
        // the time scale back to 1.
        Time.timeScale = .5f;
        Assert.DoesNotContain("[Next]", Play("click Next", "show"));
        Assert.False(tutorial.IsTutorialInProgress);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("{\"LevelNumbers\":[1]}", Passed);
        // PlayerPrefs are kept, so the recorded stage stops the tutorial from starting again.
        Boot(false, "load Level 1", "wait 0.5");
        Assert.False(Container.Get<TutorialController>().IsTutorialInProgress);
    }

    [Fact]
    public void LeavingHidesAStageEscapeFinishesItAndASpecialStageRunsByCall()
    {
        Level(1);
        var tutorial = Container.Get<TutorialController>();
        Play("load Main Menu", "wait 0.5");
        Assert.False(tutorial.IsTutorialInProgress);
        Assert.Null(GameObject.Find("Level 1 Stage"));
        // Leaving the level mid-tutorial ends it without recording the stage.
        Assert.Equal("", Passed);
        Play("load Level 1", "wait 0.5", "key Escape");
        Assert.False(tutorial.IsTutorialInProgress);
        Assert.Equal("{\"LevelNumbers\":[1]}", Passed);
        // A hand-made stage for level 30 with one step; finishing that step appends 30 to the
        // recorded list.
        var stage = new SpecialTutorialStage { StageObject = new GameObject("Stage"), LevelNumber = 30, Steps = new List<GameObject> { new GameObject("Step") } };
        tutorial.StartTutorialStage(stage);
        Assert.True(tutorial.IsTutorialInProgress && stage.Steps[0].activeSelf);
        tutorial.ShowNextStep();
        Assert.Equal("{\"LevelNumbers\":[1,30]}", Passed);
    }

    [Fact]
    public void ScriptedTutorialsBlockTheLaserUntilTheyEnd()
    {
        foreach (var number in new[] { 1, 3, 5, 11, 21 })
        {
            Level(number);
            var levels = Container.Get<LevelController>();
            Assert.True(levels.IsTutorialInProgress);
            Assert.DoesNotContain("LaserStart", Play("touch 540 1500 0.1"));
            // Level 3's tutorial waits for a touch on the second point before it can end.
            if (number == 3) Play("wait 2", "touch 290 760 0.1");
            Play("wait 5");
            Assert.False(levels.IsTutorialInProgress);
            Assert.Null(GameObject.Find("Tutorial Level " + number));
            // Level 11 is checked by the connection's sorting order of 9, the others by the
            // firewall group being captured.
            if (number == 11) Assert.Equal(9, Find<SpriteRenderer>("Firewall Connection(Clone)").sortingOrder);
            else Assert.True(Find<BaseCellGroup>("Firewall Group").IsCaptured);
        }
    }

    [Fact]
    public void AnalyticsEventsAreDroppedUntilFacebookIsInitialized()
    {
        // Resets the engine without booting, so Facebook has not been initialized when the first
        // event is sent.
        Engine.Reset();
        var lines = new List<string>();
        Application.logMessageReceived = (message, stackTrace, type) => lines.Add(message);
        AnalyticsManager.AdWatched();
        Facebook.Unity.FB.Init(() => { });
        AnalyticsManager.AdWatched();
        Assert.Equal(new[] { "FB event Ad Watched" }, lines);
    }

    [Fact]
    public void FpsDisplayDrawsTheSmoothedFrameTime()
    {
        Boot("load _Dev Scene", "wait 2");
        var label = GUI.labels.Single();
        // At 60 frames a second, 1000/60 = 16.67 ms, which shows as 16.7.
        Assert.Equal("16.7 ms (60 fps)", label.text);
        Assert.Equal(38, label.style.fontSize);
    }

    [Fact]
    public void SpaceSpawnsOneCopy()
    {
        Boot("load _Dev Scene", "wait 0.1");
        var before = Object.FindObjectsOfType<SpriteRenderer>().Length;
        Play("key Space");
        Assert.Equal(before + 1, Object.FindObjectsOfType<SpriteRenderer>().Length);
    }

    [Fact]
    public void RoundSpawnCirclesServer2AndLeavesAGapTowardsServer1()
    {
        Boot("load _Dev Scene", "wait 0.1");
        // Offsets of every clone from (0,3), the centre the test expects.
        var offsets = Object.FindObjectsOfType<SpriteRenderer>().Where(r => r.name == "Test Object(Clone)").Select(r => (Vector2)r.transform.position - new Vector2(0f, 3f)).ToList();
        Assert.Equal(1000, offsets.Count);
        Assert.All(offsets, offset => Assert.Equal(10f, offset.magnitude, 3));
        // Excludes offsets within 45 degrees of straight down: (0,-10) falls in the gap, while
        // (8,-6) does not, since 8 is not less than 6.
        Assert.DoesNotContain(offsets, offset => offset.y < 0f && Math.Abs(offset.x) < -offset.y);
    }
}
