/*
 * Builds one small scene per test and drives single game components directly: camera fitting, edge
 * scrolling while dragging, the staggered merge animation, and the bundled puzzle-data loaders.
 * Each test starts a fresh engine, builds the objects it needs, posts an event through
 * EventManager, then advances frames with Runtime.Frame and checks the resulting state. Only the
 * data-loader test talks to the server fixture, whose address it passes to the engine through
 * ENGINE_WEB_BASE.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests;

public class ComponentRulesTests : IClassFixture<ServerFixture>
{
    readonly string url;
    public ComponentRulesTests(ServerFixture server) => url = server.Url;

    /// <summary>A board scene: event manager, board controller, and one tile group holding tiles at the cells.</summary>
    static TileGroup Group(params (float x, float y)[] cells)
    {
        // Starting the engine first gives each test its own scene and PlayerPrefs folder, so
        // BoardController.Instance below is this scene's controller and holds no tiles from an
        // earlier test.
        Engine.Start(() => { Engine.Add<EventManager>("EventManager"); Engine.Add<BoardController>("BoardController"); });
        var group = Engine.Add<TileGroup>("Group");
        foreach (var (x, y) in cells)
        {
            var tile = Engine.Add<Tile>("Tile");
            tile.transform.SetParent(group.transform);
            tile.transform.position = new Vector3(x, y, 0);
            tile.TileGroup = group;
            // Tiles and groups are registered on the controller by hand, because components read
            // the board from Tiles and TileGroups.
            BoardController.Instance.Tiles.Add(tile);
        }
        BoardController.Instance.TileGroups.Add(group);
        return group;
    }

    static Camera Camera(float size, float aspect)
    {
        var cam = Engine.Add<UnityEngine.Camera>("Camera");
        (cam.orthographicSize, cam.aspect) = (size, aspect);
        // The camera sits at z -10, in front of the tiles placed at z 0.
        cam.transform.position = new Vector3(0, 0, -10);
        return cam;
    }

    [Fact]
    public void TheCameraSettlesWhereTheBoardAndItsMarginsFit()
    {
        // The tile centres span x from -6.5 to 8.5 and y from 2.5 to -2.5, so their middle is (1,
        // 0), which is where the camera is expected to settle; with aspect 0.5 the expected size
        // 20 shows 2 * 20 * 0.5 = 20 units across, enough for the 15-unit span plus margins.
        Group((-6.5f, 2.5f), (8.5f, -2.5f));
        var cam = Camera(10, 0.5f);
        cam.gameObject.AddComponent<CameraBoardFitter>();
        EventManager.Instance.Invoke(new BoardReadyEvent());
        // 1200 frames give the camera time to settle before the checks, which compare to 2 and 3
        // decimals.
        for (int i = 0; i < 1200; i++) Runtime.Frame();
        Assert.Equal(20f, cam.orthographicSize, 2);
        Assert.Equal((1f, 0f, -10f), (MathF.Round(cam.transform.position.x, 3), MathF.Round(cam.transform.position.y, 3), cam.transform.position.z));
    }

    [Fact]
    public void TheCameraScrollsOnlyWhileDraggingInTheEdgeBands()
    {
        var group = Group((0, 0));
        var cam = Camera(10, 0.5f);
        cam.gameObject.AddComponent<CameraEdgeScroller>();
        EventManager.Instance.Invoke(new BoardReadyEvent());
        Input.mousePosition = new Vector3(50, 1900, 0);
        // The pointer is already in an edge band, but no drag has started, so the camera must not
        // move.
        for (int i = 0; i < 60; i++) Runtime.Frame();
        Assert.True(cam.transform.position == new Vector3(0, 0, -10));

        EventManager.Instance.Invoke(new DragStartedEvent(group));
        for (int i = 0; i < 60; i++) Runtime.Frame();
        // Once a drag starts, 60 frames move the camera toward negative x and positive y,
        // following the pointer's band.
        Assert.Equal(-5f, cam.transform.position.x, 1);
        Assert.Equal(5f, cam.transform.position.y, 1);
        // Moving the pointer out of the bands while the drag is still going must stop the scroll.
        Input.mousePosition = new Vector3(540, 960, 0);
        var at = cam.transform.position;
        for (int i = 0; i < 60; i++) Runtime.Frame();
        Assert.True(at == cam.transform.position);
    }

    [Fact]
    public void MergeAnimationsRippleFromTheTopLeftOfTheGroup()
    {
        // The top-left tile (0, 1) comes first, then (0, 0), then (1, 0); the checks below expect
        // each later tile to start its Merge animation 6 frames after the one before.
        var group = Group((0, 1), (0, 0), (1, 0));
        BoardController.Instance.TileGroups.Add(Engine.Add<TileGroup>("Other"));
        var animators = group.Tiles.Select(t =>
        {
            var letter = new GameObject("Letter");
            letter.transform.SetParent(t.transform);
            var animator = letter.AddComponent<Animator>();
            letter.AddComponent<TileMergeRamp>();
            return animator;
        }).ToList();
        EventManager.Instance.Invoke(new TileGroupMergedEvent(group));
        bool[] Merging() => animators.Select(a => a.GetBool("Merge")).ToArray();
        Runtime.Frame();
        Assert.Equal(new[] { true, false, false }, Merging());
        for (int i = 0; i < 6; i++) Runtime.Frame();
        Assert.Equal(new[] { true, true, false }, Merging());
        for (int i = 0; i < 6; i++) Runtime.Frame();
        Assert.Equal(new[] { true, true, true }, Merging());
    }

    [Fact]
    public void TheBundledDataToolsFetchTheirIdsLevelByLevelAndSortThem()
    {
        Environment.SetEnvironmentVariable("ENGINE_WEB_BASE", url);
        Environment.SetEnvironmentVariable("ENGINE_DEVICE_ID", Guid.NewGuid().ToString("N"));
        Engine.Start(() => { Engine.Add<GlobalController>("GlobalController"); Engine.Add<ServerAPI>("ServerAPI"); });
        PlayerData.Reset();
        var offline = ScriptableObject.CreateInstance<OfflineCrozzleData>();
        offline.CrozzleIDs = new List<string> { "1010", "1002", "1003", "1001" };
        offline.LoadValvirex();
        // The loaded boards keep the order of CrozzleIDs, not id order.
        Assert.Equal(new long[] { 1010, 1002, 1003, 1001 }, offline.valvirex.Select(b => b.crozzle_id));
        Assert.Equal(new[] { "01-01-01", "01-01-01", "01-01-01", "01-01-02" }, offline.valvirex.Select(b => b.level_id));
        offline.valvirex.Reverse();
        // After the reverse the list is 1001 (01-01-02), 1003, 1002, 1010 (all 01-01-01); sorting
        // puts 01-01-01 first and keeps the three tied boards in their current order, giving 1003,
        // 1002, 1010, 1001.
        offline.Sort();
        Assert.Equal(new long[] { 1003, 1002, 1010, 1001 }, offline.valvirex.Select(b => b.crozzle_id));

        var reroll = ScriptableObject.CreateInstance<RerollValvirexData>();
        reroll.CrozzleIDs = new List<string> { "1055", "1058" };
        reroll.LoadValvirex();
        // Of the two reroll boards, 1055 is expected to load as not hard and 1058 as hard.
        Assert.Equal(new[] { false, true }, reroll.valvirex.Select(b => b.isHardCrozzle));
        // The web base is cleared so later tests in the process do not inherit this server
        // address.
        Environment.SetEnvironmentVariable("ENGINE_WEB_BASE", null);
    }
}
