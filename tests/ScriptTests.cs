using System;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test in a small scene of its own, made with the engine stand-in.
public class ScriptTests
{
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
        Vector3 facing = cloud.transform.TransformDirection(new Vector3(0, 0, 1));
        Assert.Equal(0, cloud.transform.localEulerAngles.x);
        Assert.Equal(-0.707f, facing.x, 0.01f);
        Assert.Equal(-0.707f, facing.z, 0.01f);
    }

    [Fact]
    public void SelfDestructRemovesItsObjectOnceItsTimeHasPassed()
    {
        Scene();
        GameObject cloud = new GameObject("cloud");
        cloud.AddComponent<selfDestruct>();
        for (int i = 0; i < 140; i++)
            Engine.Frame();
        Assert.Contains(cloud, Engine.objects);
        for (int i = 0; i < 20; i++)
            Engine.Frame();
        Assert.DoesNotContain(cloud, Engine.objects);
    }

    [Fact]
    public void CubifyFillsTheBlockWithUnitCubesAsItsChildren()
    {
        Scene();
        DiggererCubes diggerer = new GameObject("player").AddComponent<DiggererCubes>();
        diggerer.littleCube = GameObject.CreateCube("little cube", new Vector3(1, 1, 1));
        diggerer.littleCube.SetActive(false);
        GameObject block = GameObject.CreateCube("block", new Vector3(2, 1, 3));
        block.transform.position = new Vector3(10, 0, 0);
        diggerer.Cubify(block);
        var cells = Engine.objects.Where(o => o.transform.parent == block.transform).Select(o => o.transform.position.ToString());
        Assert.Equal(new[] { "(9.5, 0.0, -1.0)", "(9.5, 0.0, 0.0)", "(9.5, 0.0, 1.0)", "(10.5, 0.0, -1.0)", "(10.5, 0.0, 0.0)", "(10.5, 0.0, 1.0)" }, cells);
        Assert.Null(block.renderer);
        Assert.Null(block.collider);
    }

    [Fact]
    public void TestDrawsTheHitTriangleInWorldSpaceAndNothingOverNothing()
    {
        GameObject camera = Scene();
        camera.AddComponent<test>();
        GameObject.CreateCube("cube", new Vector3(1, 1, 1)).transform.position = new Vector3(0, 0, 5);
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
