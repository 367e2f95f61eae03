using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test in a small scene of its own, made with the engine stand-in.
public class ScriptTests
{
    /// <summary>
    /// Loading an empty level clears the objects and coroutines left by other tests; the log is
    /// cleared after, so the "level 0 loaded" line does not count in a test's log checks.
    /// </summary>
    static GameObject Scene()
    {
        Application.levels = new Action[] { () => { } };
        Engine.Load(0);
        Engine.log.Clear();
        GameObject camera = new GameObject("camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        return camera;
    }

    [Fact]
    public void BillboardFacesTheMainCameraWithLockedAxesAtZero()
    {
        Scene();
        GameObject cloud = new GameObject("cloud");
        cloud.transform.position = new Vector3(3, 2, 3);
        billboard script = cloud.AddComponent<billboard>();
        script.go = cloud;
        script.lockX = true;
        Engine.Frame();
        // From (3, 2, 3), the camera at the origin lies along (-3, -3) in x and z, a yaw of
        // atan2(-3, -3) = -135 degrees; with lockX the pitch is expected at 0.
        Assert.Equal("(0.0, -135.0, 0.0)", cloud.transform.localEulerAngles.ToString());
    }

    [Fact]
    public void SelfDestructRemovesItsObjectOnceItsTimeHasPassed()
    {
        GameObject dust = Scene();
        dust.AddComponent<selfDestruct>();
        // At 0.02 seconds a frame, 140 frames are 2.8 seconds and 160 are 3.2, so the object must
        // still be there after the first loop and gone after the second.
        for (int i = 0; i < 140; i++)
            Engine.Frame();
        Assert.Contains(dust, Engine.objects);
        for (int i = 0; i < 20; i++)
            Engine.Frame();
        Assert.DoesNotContain(dust, Engine.objects);
    }

    [Fact]
    public void CubifyFillsTheBlockWithUnitCubesAsItsChildren()
    {
        DiggererCubes diggerer = Scene().AddComponent<DiggererCubes>();
        diggerer.littleCube = GameObject.CreateCube("little cube", new Vector3(1, 1, 1));
        diggerer.littleCube.SetActive(false);
        GameObject block = GameObject.CreateCube("block", new Vector3(2, 1, 3));
        block.transform.position = new Vector3(10, 0, 0);
        diggerer.Cubify(block);
        // A 2 by 1 by 3 block at (10, 0, 0) splits into six unit cells centred at x 9.5 and 10.5,
        // y 0, and z -1, 0 and 1.
        var cells = Engine.objects.Where(o => o.transform.parent == block.transform).Select(o => o.transform.position.ToString());
        Assert.Equal(new[] { "(9.5, 0.0, -1.0)", "(9.5, 0.0, 0.0)", "(9.5, 0.0, 1.0)", "(10.5, 0.0, -1.0)", "(10.5, 0.0, 0.0)", "(10.5, 0.0, 1.0)" }, cells);
        Assert.True(block.renderer == null && block.collider == null);
    }

    [Fact]
    public void TestDrawsTheHitTriangleInWorldSpaceAndNothingOverNothing()
    {
        Scene().AddComponent<test>();
        GameObject.CreateCube("cube", new Vector3(1, 1, 1)).transform.position = new Vector3(0, 0, 5);
        // The mouse is 10 pixels right of and above the screen centre, so the ray from the camera
        // at the origin meets the cube's near face at z 4.5 close to its middle; each of the three
        // lines joins corners of the hit triangle. At (0, 0) the ray points far down and left and
        // misses.
        Input.mousePosition = new Vector3(410, 310, 0);
        Engine.Frame();
        Assert.Equal(3, Engine.log.Count);
        Assert.All(Engine.log, line => Assert.Matches(@"^debug line \(-?0\.5, -?0\.5, 4\.5\) to \(-?0\.5, -?0\.5, 4\.5\)$", line));
        Engine.log.Clear();
        Input.mousePosition = Vector3.zero;
        Engine.Frame();
        Assert.Empty(Engine.log);
    }
}

// Through the example's cell and commands, as a player would play.
public class CellTests
{
    static Plate Load()
    {
        Application.levels = new Action[] { Cell.Build };
        Engine.Load(0);
        // canDigg is static and kept between tests, so it is reset by hand.
        DiggererCubes.canDigg = false;
        return Engine.Find("plate structure").GetComponent<Plate>();
    }

    static List<string> Run(params string[] commands) => commands.SelectMany(Cell.Run).ToList();

    static GameObject Player => Engine.Find("player");

    /// <summary>
    /// The mesh's local vertices, carried into world space by the object's transform.
    /// </summary>
    static Vector3[] World(GameObject o) => Array.ConvertAll(o.GetComponent<MeshFilter>().mesh.vertices, o.transform.TransformPoint);

    const string DigSound = "plate structure plays soundDig";

    /// <summary>
    /// Both MouseLook scripts, the input controller and the motor; all false before the start
    /// button and all true after.
    /// </summary>
    static IEnumerable<bool> Controls() => new Behaviour[] { Player.GetComponent<MouseLook>(), Player.GetComponent<FPSInputController>(), Player.GetComponent<CharacterMotor>(), Camera.main.gameObject.GetComponent<MouseLook>() }.Select(c => c.enabled);

    [Fact]
    public void StartButtonStopsTheMusicTurnsTheControlsOnAndPlaysTheIntro()
    {
        Plate plate = Load();
        // A click at the screen corner misses the start button, so the looping music still plays
        // and the controls stay off.
        Run("click 0 0");
        Assert.True(plate.audioSourceDig.isPlaying && plate.audioSourceDig.loop && Engine.Find("start button") != null);
        Assert.DoesNotContain(true, Controls());
        Run("click");
        Assert.False(plate.audioSourceDig.isPlaying || Engine.Find("start button") != null);
        Assert.DoesNotContain(false, Controls());
        // Run drops repeated lines, so 2 means each of the two intro sounds was heard at least
        // once during the 500 frames.
        Assert.Equal(2, Run("wait 10").Count(line => line.EndsWith("soundBuzzer") || line.EndsWith("soundSlideOpen")));
        Assert.Equal(-2, plate.plate.transform.localPosition.z);
        Assert.True(plate.plate.collider.enabled && Engine.Find("hatch") == null && plate.stepsWalkerAudio.isPlaying);
    }

    [Fact]
    public void MouseTurnsAndKeysWalkThePlayerOnlyOnceStarted()
    {
        Load();
        // Before the start click the controls are off and nothing moves. After it, Mouse X 6 times
        // sensitivity 15 turns the player 90 degrees in one frame. Vertical 1 for 50 frames at
        // speed 6 and 0.02 seconds then moves it 6 along its new facing, +x.
        Run("axis Mouse X 6", "axis Vertical 1 1");
        Assert.Equal("(0.0, 1.0, 0.0) (0.0, 0.0, 0.0)", Player.transform.position + " " + Player.transform.localEulerAngles);
        Run("click", "axis Mouse X 6", "axis Vertical 1 1");
        Assert.Equal("(6.0, 1.0, 0.0) (0.0, 90.0, 0.0)", Player.transform.position + " " + Player.transform.localEulerAngles);
    }

    [Fact]
    public void SettingsButtonsStepSensitivitiesAndVolumeWithinTheirBounds()
    {
        Load();
        // Only the first of the 50 frames has the button down, so one press steps each sensitivity
        // once, from 15 to 15.1.
        Run("axis mouseSens 1 1");
        MouseLook[] looks = { Player.GetComponent<MouseLook>(), Camera.main.gameObject.GetComponent<MouseLook>() };
        Assert.All(looks.SelectMany(look => new[] { look.sensitivityX, look.sensitivityY }), sensitivity => Assert.Equal(15.1f, sensitivity, 0.001f));
        looks[0].sensitivityX = 19.95f;
        AudioListener.volume = 0.02f;
        // 19.95 plus a step is held at 20, and 0.02 minus a step at 0.
        Run("axis mouseSens 1", "axis vol -1");
        Assert.Equal(20, looks[0].sensitivityX);
        Assert.Equal(0, AudioListener.volume);
    }

    [Fact]
    public void StepsWalkerReachesTheLastWaypointAndTurnsBack()
    {
        Plate plate = Load();
        Run("click", "wait 10");
        Transform walker = plate.stepsWalker.transform;
        // At most 500 frames, 10 seconds, for the walker to come within 0.06 of the last waypoint.
        for (int i = 0; i < 500 && (walker.position - plate.waypoints[1].position).magnitude > 0.06f; i++)
            Engine.Frame();
        Assert.InRange((walker.position - plate.waypoints[1].position).magnitude, 0, 0.06f);
        Run("wait 1");
        // A second later it is near z 1, heading from waypoint 2 at z 3 back toward waypoint 1 at
        // z -3.
        Assert.InRange(walker.position.z, 0.9f, 1.1f);
        Assert.StartsWith("waypoint 2: position (10.0, 0.0, 3.0)", Run("show waypoint 2")[0]);
    }

    [Fact]
    public void PlateGivesTheSporkThenTheMealThenSwings()
    {
        Plate plate = Load();
        // Start, wait out the intro, then a click aimed at the plate hands over the spork; the
        // next two clicks eat and then swing.
        Assert.Contains("spork plays idle", Run("click", "wait 10", "aim plate", "click"));
        Assert.True(plate.sporkStructure.activeSelf && DiggererCubes.canDigg && Engine.Find("spork in gunk") == null);
        Assert.Contains("plate structure plays soundEat", Run("click"));
        Assert.Null(Engine.Find("gunk"));
        Assert.Contains("spork plays swinging", Run("click"));
    }

    [Fact]
    public void SporkDigsWithinRangeOnly()
    {
        Plate plate = Load();
        // Without the spork, a click at the small wall digs nothing; from 3 units back, the wall
        // is out of reach.
        Assert.DoesNotContain(DigSound, Run("aim small wall", "click", "wait 10", "aim plate", "click"));
        Player.transform.position = new Vector3(0, 1, -3);
        Assert.DoesNotContain(DigSound, Run("aim wall", "click"));
        Player.transform.position = new Vector3(0, 1, 0);
        GameObject wall = Engine.Find("wall"), rubble = Engine.Find("rubble");
        Vector3[] before = World(wall);
        Assert.Contains(DigSound, Run("aim wall", "click"));
        Assert.InRange(plate.audioSourceDig.pitch, 0.8f, 1.2f);
        GameObject cloud = Engine.objects.Last(o => o.name == "dust cloud");
        Vector3 center = cloud.transform.position;
        Vector3[] after = World(wall);
        for (int i = 0; i < 24; i++)
            Assert.Equal(Math.Max(4, (before[i] - center).magnitude), (after[i] - center).magnitude, 0.001f);
        Assert.True(Engine.objects.Contains(wall) && Engine.Find("small wall") == null && rubble.renderer == null && rubble.collider == null);
        Assert.Contains(Engine.objects, o => o.name == "cubified big cube" && o.transform.parent == rubble.transform);
    }

    [Fact]
    public void LockedDoorSoundsLocked()
    {
        Load();
        Assert.Contains("plate structure plays soundDoorLocked", Run("aim door", "click"));
    }

    [Fact]
    public void ExitWinsAndTheWinButtonLoadsTheCellAgain()
    {
        Plate plate = Load();
        // Starts, takes the spork, eats, digs through the small wall and aims at the exit.
        Run("click", "wait 10", "aim plate", "click", "click", "aim small wall", "click", "aim exit");
        Assert.Contains("plate structure plays soundExit", Run("click", "wait 2"));
        Assert.Equal(1, plate.blackScreen.renderer.material.values["_Timer"]);
        Assert.DoesNotContain(true, Controls());
        Assert.False(Screen.lockCursor || DiggererCubes.canDigg || plate.stepsWalkerAudio.isPlaying);
        Assert.True(plate.winButton.activeSelf && plate.winText.activeSelf);
        // The win button's click asks for level 0; the load happens at the end of the frame and
        // logs "level 0 loaded".
        Assert.Contains("level 0 loaded", Run("click", "wait 0.1"));
    }

    [Fact]
    public void ClickOnRubbleLogsTheDigAndPlacesADigObjectThere()
    {
        Load();
        // A cube with a collider but no MeshFilter, centred on the origin around the player; the
        // click on the rubble must still log exactly one dig.
        GameObject.Destroy(GameObject.CreateCube("no mesh", new Vector3(9, 9, 9)).GetComponent<MeshFilter>());
        Run("aim rubble", "click");
        DiggererControl control = Player.GetComponent<DiggererControl>();
        // diggLog is private, so it is read by reflection; Assert.Single requires exactly one
        // entry.
        object log = Assert.Single((UnityScript.Lang.Array)typeof(DiggererControl).GetField("diggLog", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control));
        GameObject dug = Engine.objects.Last(o => o.name == "dig object");
        Assert.Equal(control.meshesParent, dug.transform.parent);
        // (-1.3, 0.6, 3.0) lies on the rubble's near face at z 3, where the ray from the camera
        // meets it; the dig object is placed at the same point.
        Assert.Equal("(-1.3, 0.6, 3.0) (-1.3, 0.6, 3.0)", ((DiggInstructions)log).position + " " + dug.transform.position);
    }
}
