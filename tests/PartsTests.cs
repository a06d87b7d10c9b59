/*
 * Builds single components with Make in an otherwise empty world, runs frames or seconds, and
 * checks their visible results. Sync views are checked for registration, lookup, reflective calls
 * and removal on destroy. Handler raising, rotation, maze generation and respawn countdown are
 * checked as well.
 */
using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;

/// <summary>The library parts and the small components.</summary>
public class PartsTests : Fresh
{
    /// <summary>
    /// Target for ExecuteNearScript: it records its two arguments joined as text, so a by-name call
    /// can be observed.
    /// </summary>
    class Probe : MonoBehaviour
    {
        public string Got;
        void Take(string a, int b) { Got = a + b; }
    }

    [Fact]
    public void SyncViewRegistersOnceFindsByTextAndCallsNearScripts()
    {
        CydevioSyncView view = Make<CydevioSyncView>(v => v.gameObject.AddComponent<Probe>());
        // The second SetOther does not change the identity set by the first or register the view
        // again. The identity text puts the second argument before the first.
        view.SetOther(7, 42, false);
        view.SetOther(8, 43, false);
        Assert.Equal("42 7", view.UnicalViewValue);
        Assert.Single(CydevioSyncView.SyncViewList, view);
        Assert.Same(view, CydevioSyncView.FindView("42 7", out bool found));
        Assert.True(found);
        Assert.Null(CydevioSyncView.FindView(""));
        // The values of the ignored second call find nothing.
        Assert.Null(CydevioSyncView.FindView(43, 8, out found));

        // The method is found by name on the component whose assembly-qualified type name is
        // given, even though Take is private.
        view.ExecuteNearScript("Take", new object[] { "x", 5 }, typeof(Probe).AssemblyQualifiedName);
        Assert.Equal("x5", view.GetComponent<Probe>().Got);

        // Destroying the view removes it from lookup once the frame has run.
        UnityEngine.Object.Destroy(view.gameObject);
        EngineLoop.Frame();
        Assert.Null(CydevioSyncView.FindView("42 7"));
    }

    [Fact]
    public void RaiseReachesEveryHandlerOffTheCallingThread()
    {
        // Each handler counts a call only when it runs on a thread other than the caller's. The
        // countdown waits up to five seconds for both handlers.
        int caller = Thread.CurrentThread.ManagedThreadId, calls = 0;
        var done = new CountdownEvent(2);
        EventHandler handlers = null;
        for (int i = 0; i < 2; i++)
            handlers += (s, e) => { if (Thread.CurrentThread.ManagedThreadId != caller) Interlocked.Increment(ref calls); done.Signal(); };
        handlers.Raise(this, EventArgs.Empty);
        Assert.True(done.Wait(5000));
        Assert.Equal(2, calls);
    }

    [Fact]
    public void RotatorsSpin()
    {
        // At 90 degrees per second, half a second turns the rotator 45 degrees.
        Rotator rotator = Make<Rotator>(r => { r.Rotate = new Vector3(0, 90, 0); r.rotate = r.transform; });
        DayGiftRotate gift = Make<DayGiftRotate>(d => { d.Rotation = new Vector3(0, 0, 1); d.MyImage = d.gameObject.AddComponent<Image>(); });
        RunSeconds(0.5f);
        Assert.Equal(45f, rotator.transform.localRotation.eulerAngles.y, 1);
        Assert.Equal(25f, gift.transform.localRotation.eulerAngles.z, 1);
        // Once its image is disabled, the gift stops turning, so ten more frames leave it at 25
        // degrees.
        gift.MyImage.enabled = false;
        EngineLoop.Run(10);
        Assert.Equal(25f, gift.transform.localRotation.eulerAngles.z, 1);
    }

    [Fact]
    public void GeneratorBuildsTheSameWalledMazeForASize()
    {
        // Builds a 4 by 3 maze, checks its corner cubes, and returns the cube positions as sorted
        // text. The loop is reset afterwards so the second build starts empty.
        string Build()
        {
            GameObject cube = Resources.NewPrefab("Cube");
            Make<Generator>(g => { g.Cube = cube; g.Width = 4; g.High = 3; });
            EngineLoop.Frame();
            var cubes = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == "Cube(Clone)").Select(t => t.position).ToList();
            Assert.Contains(new Vector3(0, 0, 0), cubes);
            Assert.Contains(new Vector3(4, 0, 0), cubes);
            string key = string.Join(";", cubes.OrderBy(p => p.x).ThenBy(p => p.y));
            EngineLoop.Reset();
            return key;
        }
        // Two builds of the same size must produce identical positions.
        Assert.Equal(Build(), Build());
    }

    [Fact]
    public void LabyrinthWallsMatchTheirObstaclesAndTheRespawnCountsDown()
    {
        GameObject cubeX = Resources.NewPrefab("CubeX"), cubeY = Resources.NewPrefab("CubeY");
        LGenerator lab = Make<LGenerator>(l =>
        {
            l.CubeX = cubeX; l.CubeY = cubeY; l.Width = 3; l.High = 2;
            l.Parrent = new GameObject("Maze").transform;
            l.NavigationX = Enumerable.Range(0, 12).Select(i => new GameObject().AddComponent<NavMeshObstacle>()).ToArray();
            l.NavigationY = Enumerable.Range(0, 10).Select(i => new GameObject().AddComponent<NavMeshObstacle>()).ToArray();
            l.Respawn = new GameObject("Respawn").AddComponent<Respawner>();
            l.Respawn.RespawnTime = l.Respawn.gameObject.AddComponent<Text>();
        });
        EngineLoop.Frame();
        // Each non-empty X wall spawns exactly one cube. Each Y obstacle carves only where its
        // wall exists.
        Assert.Equal(lab.WallX.SelectMany(r => r).Count(w => !w.Empty), lab.Parrent.GetComponentsInChildren<Transform>().Count(t => t.name == "CubeX(Clone)"));
        Assert.Equal(lab.WallY.SelectMany(r => r).Select(w => !w.Empty), lab.NavigationY.Select(o => o.carving));
        // The maze parent ends rotated 90 degrees about x, and spawn points lie at height 0.
        Assert.Equal(90f, lab.Parrent.eulerAngles.x, 1);
        Assert.Equal(0f, lab.FindSpawnPoint().y);
        Assert.Equal("5", lab.Respawn.RespawnTime.text);
        // The respawn countdown starts at 5, and about two seconds later reads 3.
        RunSeconds(2.05f);
        Assert.Equal("3", lab.Respawn.RespawnTime.text);
    }
}
