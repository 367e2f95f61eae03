using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Through the example's cell and commands, as a player would play.
public class CellTests
{
    static Plate Load()
    {
        Application.levels = new Action[] { Cell.Build };
        Engine.Load(0);
        DiggererCubes.canDigg = false;
        return Engine.Find("plate structure").GetComponent<Plate>();
    }

    static List<string> Run(params string[] commands) => commands.SelectMany(Cell.Run).ToList();

    static GameObject Player => Engine.Find("player");

    static Behaviour[] Controls() => new Behaviour[] { Player.GetComponent<MouseLook>(), Player.GetComponent<FPSInputController>(), Player.GetComponent<CharacterMotor>(), Camera.main.gameObject.GetComponent<MouseLook>() };

    [Fact]
    public void StartButtonStopsTheMusicTurnsTheControlsOnAndPlaysTheIntro()
    {
        Plate plate = Load();
        Run("click 0 0");
        Assert.True(plate.audioSourceDig.isPlaying && plate.audioSourceDig.loop);
        Assert.NotNull(Engine.Find("start button"));
        Assert.All(Controls(), c => Assert.False(c.enabled));
        Run("click");
        Assert.False(plate.audioSourceDig.isPlaying);
        Assert.Null(Engine.Find("start button"));
        Assert.All(Controls(), c => Assert.True(c.enabled));
        List<string> said = Run("wait 10");
        Assert.Contains("plate structure plays soundBuzzer", said);
        Assert.Contains("plate structure plays soundSlideOpen", said);
        Assert.Equal(-2, plate.plate.transform.localPosition.z);
        Assert.True(plate.plate.collider.enabled);
        Assert.Null(Engine.Find("hatch"));
        Assert.True(plate.stepsWalkerAudio.isPlaying);
    }

    [Fact]
    public void MouseTurnsAndKeysWalkThePlayerOnlyOnceStarted()
    {
        Load();
        Run("axis Mouse X 6", "axis Vertical 1 1");
        Assert.Equal("(0.0, 1.0, 0.0) (0.0, 0.0, 0.0)", Player.transform.position + " " + Player.transform.localEulerAngles);
        Run("click", "axis Mouse X 6", "axis Vertical 1 1");
        Assert.Equal("(6.0, 1.0, 0.0) (0.0, 90.0, 0.0)", Player.transform.position + " " + Player.transform.localEulerAngles);
    }

    [Fact]
    public void SettingsButtonsStepSensitivitiesAndVolumeWithinTheirBounds()
    {
        Load();
        Run("axis mouseSens 1 1");
        MouseLook[] looks = { Player.GetComponent<MouseLook>(), Camera.main.gameObject.GetComponent<MouseLook>() };
        Assert.All(looks, look => Assert.Equal("15.1 15.1", look.sensitivityX.ToString("F3").TrimEnd('0') + " " + look.sensitivityY.ToString("F3").TrimEnd('0')));
        looks[0].sensitivityX = 19.95f;
        AudioListener.volume = 0.02f;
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
        for (int i = 0; i < 500 && (walker.position - plate.waypoints[1].position).magnitude > 0.06f; i++)
            Engine.Frame();
        Assert.InRange((walker.position - plate.waypoints[1].position).magnitude, 0, 0.06f);
        Run("wait 1");
        Assert.InRange(walker.position.z, 0.9f, 1.1f);
    }
}
