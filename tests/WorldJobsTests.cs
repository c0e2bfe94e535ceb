/*
 * Drives the game through Game's host to check world features: doors, beds and sofas, dynamite,
 * signs, water, creatures, chunk loading and saving. Each test starts with Game.Start, which makes
 * a fresh data folder, places blocks by choosing one, looking at a face and pressing the add
 * button, then reads the world back through BlockAt. The save tests quit and call Restart on the
 * same folder, so what comes back can only have come from the saved files. Most tests end by
 * checking that Host.Errors is empty.
 */
using TelsaVel;
using UnityEngine;
using Xunit;

public class WorldJobsTests
{
    static Vector3 V(float x, float y, float z) { return new Vector3(x, y, z); }

    // Chooses a block and places it against the face looked at.
    static void Place(int id, Vector3 aim)
    {
        Game.Choose(id);
        Game.Look(aim);
        Game.Press("AddBlock");
    }

    static void Toggle()
    {
        // The tests use argument 2 for the action on the block looked at: a door, bed, sofa, sign
        // or dynamite. Settle then lets any rebuilt chunk meshes finish before the next check.
        Game.Run("call CameraEventsSender.OnClickButton 2");
        Game.Settle();
    }

    static string SignText()
    {
        // Reads the first TextMesh found, so a test that calls it must have placed only one sign.
        return Object.FindObjectOfType<TextMesh>().text;
    }

    static void EnterSign(string text)
    {
        // The banner panel has to be open already, which a Toggle on a sign does.
        Game.Run("type Canvas/BannerPanel/InputField_Banner " + text);
        Game.Run("call UI_Controller.EnterBannerText");
    }

    [Fact]
    public void Job10_ToggleOpensAndClosesADoor()
    {
        Game.Start();
        Place(6, V(2, 8.5f, 0));
        // Looking again updates the looked-at block, so the toggle button shows for the placed
        // door.
        Game.Look(V(2, 9, 0));
        Assert.True(Global.uiController.btn_Toggle.activeSelf);
        Toggle();
        Assert.Equal(7, Game.BlockAt(V(2, 9, 0)));
        Game.Look(V(2, 9, 0));
        Toggle();
        Assert.Equal(6, Game.BlockAt(V(2, 9, 0)));
        // A point in empty sky leaves no block looked at, and the toggle button is hidden.
        Game.Look(V(0, 20, 5));
        Assert.False(Global.uiController.btn_Toggle.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void Job11_LieOnABedSitOnASofaAndStandUp()
    {
        Game.Start();
        Place(8, V(2, 8.5f, 0));
        Place(9, V(0, 8.5f, 2));
        // Taken before lying down, so the test can check that standing up puts the player back
        // exactly here.
        Vector3 stood = Game.Player.transform.position;
        Game.Look(V(2, 9, 0));
        Toggle();
        Assert.Equal(PlayerController.Condition.Lie, Game.Player.currentCondition);
        // Lying on the bed at (2, 9, 0) sets the player 0.5 above the block; sitting on the sofa
        // sets it 0.2 above.
        Assert.Equal(V(2, 9.5f, 0), Game.Player.transform.position);
        Toggle();
        Assert.Equal(PlayerController.Condition.Stand, Game.Player.currentCondition);
        Assert.Equal(stood, Game.Player.transform.position);
        Game.Look(V(0, 9, 2));
        Toggle();
        Assert.Equal(PlayerController.Condition.Sit, Game.Player.currentCondition);
        Assert.Equal(V(0, 9.2f, 2), Game.Player.transform.position);
        Toggle();
        Assert.Equal(stood, Game.Player.transform.position);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void Job12_DynamiteExplodesAndSetsOffOtherDynamite()
    {
        Game.Start();
        // There are two dynamite blocks, 2 apart, so the blast of the first can reach the second.
        Place(10, V(4, 8.5f, 0));
        Place(10, V(2, 8.5f, 0));
        Game.Look(V(2, 9, 0));
        // Lighting removes the block at once and leaves a single Dynamite object, whose timing the
        // later frames measure against Time.time.
        Game.Run("call CameraEventsSender.OnClickButton 2");
        float lit = Time.time;
        Assert.Equal(0, Game.BlockAt(V(2, 9, 0)));
        Assert.Single(Object.FindObjectsOfType<Dynamite>());
        // The frame cap bounds the wait. At 2.9 s the ground below is still intact, and by 3.2 s
        // it is gone.
        Game.Until(() => Time.time > lit + 2.9f, 200);
        Assert.Equal(1, Game.BlockAt(V(2, 8, 0)));
        Game.Until(() => Time.time > lit + 3.2f, 20);
        Assert.Equal(0, Game.BlockAt(V(2, 8, 0)));
        Assert.Equal(0, Game.BlockAt(V(2, 7, 0)));
        // The second dynamite is gone, and the ground at x 5 is cleared. The ground at x 6 is
        // still there.
        Assert.Equal(0, Game.BlockAt(V(4, 9, 0)));
        Assert.Equal(0, Game.BlockAt(V(5, 8, 0)));
        Assert.Equal(1, Game.BlockAt(V(6, 8, 0)));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void Job13_SignTextIsShownStoredAndBackAfterARestart()
    {
        Game.Start();
        Place(1, V(3, 8.5f, 0));
        Place(11, V(2.5f, 9.2f, 0));
        Game.Look(V(2, 9, 0));
        Toggle();
        Assert.True(Global.uiController.bannerPanel.activeSelf);
        EnterSign("Hello there friends");
        Assert.False(Global.uiController.bannerPanel.activeSelf);
        // The 19-character text is split after "Hello there", by the wrapping that the SignText
        // test checks.
        Assert.Equal("Hello there\nfriends", SignText());
        // Opening the sign again fills the input field with the stored text.
        Toggle();
        Assert.Equal("Hello there\nfriends", Global.uiController.inputField_Banner.text);
        Game.Run("quit");
        // The sign comes back only from what the quit saved in the same data folder.
        Game.Restart();
        Assert.Equal("Hello there\nfriends", SignText());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void Job14_WaterSpreadsFallsDownEdgesAndDrains()
    {
        Game.Start();
        Game.Look(V(4, 8.5f, 0));
        Game.Press("RemoveBlock"); // an edge in the stream's way
        Place(19, V(3, 8.5f, 0));
        Game.Run("wait 1");
        Game.Settle();
        // Cells next to the source hold ids 31–38, and the farther ends hold 39–42. The hole dug
        // at (4, 8) takes 19–30, and nothing flows past it to (5, 9).
        Assert.InRange(Game.BlockAt(V(2, 9, 0)), 31, 38);
        Assert.InRange(Game.BlockAt(V(3, 9, 1)), 31, 38);
        Assert.InRange(Game.BlockAt(V(1, 9, 0)), 39, 42);
        Assert.InRange(Game.BlockAt(V(3, 9, -2)), 39, 42);
        Assert.InRange(Game.BlockAt(V(4, 8, 0)), 19, 30);
        Assert.Equal(0, Game.BlockAt(V(5, 9, 0)));
        // Removing the source has to drain every piece that fed from it within a second.
        Game.Look(V(3, 9.5f, 0));
        Game.Press("RemoveBlock");
        Game.Run("wait 1");
        Game.Settle();
        foreach (Vector3 p in new[] { V(3, 9, 0), V(2, 9, 0), V(1, 9, 0), V(4, 9, 0), V(3, 9, 2), V(3, 9, -1) })
        {
            Assert.Equal(0, Game.BlockAt(p));
        }
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void Job15_CreaturesSpawnWanderAttackDropACoinClimbAndSwim()
    {
        Game.Start();
        Place(15, V(2, 8.5f, 0));
        Animal_Enemy_AI enemy = Object.FindObjectOfType<Animal_Enemy_AI>();
        Animator animator = enemy.GetComponent<Animator>();
        Game.Run("frames 50");
        Assert.True(animator.GetBool("Attack"));
        // The exact position shows the creature landed on the ground at y 8 and stopped moving
        // while attacking.
        Assert.Equal(V(2, 8.95f, 0), enemy.transform.position); // landed, and stopped
        Assert.True(enemy.transform.GetChild(0).gameObject.activeSelf); // shown once grounded, also while attacking
        Game.Player.transform.position = V(0, 9.4f, 50); // out of its reach, 40
        Game.Run("frames 50");
        Assert.False(animator.GetBool("Attack"));
        Assert.True(Vector3.Distance(V(2, 8.95f, 0), enemy.transform.position) > 0.5f);
        Game.Player.transform.position = V(0, 9.4f, 0);
        Game.Look(enemy.transform.position);
        // Five hits destroy the creature. The == null check relies on Unity's comparison for
        // destroyed objects.
        for (int i = 0; i < 5; i++)
        {
            Game.Press("RemoveBlock");
        }
        Assert.True(enemy == null);
        Assert.NotNull(GameObject.Find("Coin(Clone)"));
        Game.Run("mouse 24 0"); // the player turns to +x, so the bird starts turned 240 to 310
        Place(17, V(0, 8.5f, 2));
        Game.Run("mouse -24 0");
        // Digs out the ground at (-1, 8), so the fish placed next goes into that hole.
        Game.Look(V(-1, 8.5f, 0));
        Game.Press("RemoveBlock");
        Place(18, V(-1, 7.5f, 0));
        Transform bird = Object.FindObjectOfType<Bird_AI>().transform, fish = Object.FindObjectOfType<Fish_AI>().transform;
        // The fish must rise above Engine.SeaLevel within 1000 frames, and the bird must be higher
        // than 12.
        Assert.InRange(bird.localEulerAngles.y, 240, 310); // and keeps that heading
        Assert.True(Game.Until(() => fish.position.y > Engine.SeaLevel, 1000));
        Assert.True(bird.position.y > 12);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void Job16_ChunksAroundThePlayerAreMeshedShownAndSpawnedOnTheWay()
    {
        Game.Start();
        Chunk home = Engine.GetChunk(new Index(0, 0, 0));
        // Chunks out to index 4 around the start are loaded, and index 5 is not yet.
        Assert.NotNull(Engine.GetChunk(new Index(4, 2, -4)));
        Assert.Null(Engine.GetChunk(new Index(5, 0, 0)));
        Assert.Null(Engine.GetChunk(new Index(0, 0, 5)));
        RaycastHit hit;
        Assert.True(Physics.Raycast(V(5, 20, 5), Vector3.down, out hit, 30));
        Assert.Equal(home, hit.collider.GetComponent<Chunk>());
        // The ray from above hits the home chunk's collider at 8.5, the top of the ground, so its
        // mesh collider is built.
        Assert.Equal(8.5f, hit.point.y, 3);
        Assert.NotEqual(0, home.GetComponent<MeshCollider>().sharedMesh.vertexCount);
        Assert.True(home.GetComponent<MeshRenderer>().enabled);
        // A chunk at the corner (4, 0, 4) exists but is not drawn.
        Assert.False(Engine.GetChunk(new Index(4, 0, 4)).GetComponent<MeshRenderer>().enabled);
        Place(5, V(2, 8.5f, 0));
        Assert.True(Physics.Raycast(V(2, 20, 0), Vector3.down, out hit, 30));
        // The plant gets its own trigger collider, a ChunkExtension whose m_Parent is the chunk
        // that holds it.
        Assert.True(hit.collider.isTrigger);
        Assert.Equal(home.transform, hit.collider.GetComponent<ChunkExtension>().m_Parent);
        Assert.NotEqual(0, ((MeshCollider)hit.collider).sharedMesh.vertexCount);
        Host.SetKey(KeyCode.W, true);
        // Walking past z 16 makes chunk (0, 0, 5) spawn, which the ray at z 85 then hits.
        Game.Until(() => Game.Player.transform.position.z > 16, 400);
        Host.SetKey(KeyCode.W, false);
        Game.Settle();
        Assert.True(Physics.Raycast(V(0, 20, 85), Vector3.down, out hit, 30));
        Assert.Equal(Engine.GetChunk(new Index(0, 0, 5)), hit.collider.GetComponent<Chunk>());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void Job17_BlocksSignsPlayerAndCreaturesAreSavedOnQuitAndLoaded()
    {
        Game.Start();
        Place(3, V(-2, 8.5f, 0));
        Place(11, V(-1.5f, 9.2f, 0));
        Place(15, V(2, 8.5f, 0));
        Host.SetKey(KeyCode.W, true);
        Game.Run("frames 10");
        Host.SetKey(KeyCode.W, false);
        Vector3 player = Game.Player.transform.position;
        Game.Run("quit");
        Game.Restart();
        // The creature is spawned some frames after the load, so the test waits for it before
        // checking its position.
        Game.Until(() => Object.FindObjectOfType<Animal_Enemy_AI>() != null, 100);
        Assert.Equal(3, Game.BlockAt(V(-2, 9, 0)));
        Assert.Equal(11, Game.BlockAt(V(-1, 9, 0)));
        Assert.NotNull(Object.FindObjectOfType<TextMesh>());
        // The 0.15 tolerance allows for the saved position being cut to a tenth, as
        // SaveFormat_PlayerPlaceIsCutToATenth checks.
        Assert.True(Vector3.Distance(player, Game.Player.transform.position) < 0.15f);
        Assert.True(Vector3.Distance(V(2, 9, 0), Object.FindObjectOfType<Animal_Enemy_AI>().transform.position) < 0.1f);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SignText_WrapsLongLinesNear15CharactersAndCutsLongWords()
    {
        Game.Start();
        Place(1, V(3, 8.5f, 0));
        Place(11, V(2.5f, 9.2f, 0));
        Game.Look(V(2, 9, 0));
        // Pairs of text entered and text expected; the loop steps by 2 through them.
        string[] cases =
        {
            "Short line", "Short line",
            "the quick brown fox jumps", "the quick brown\nfox jumps",
            "abcdefghijklmnopqrstuvwxyz", "abcdefghijklmno\npqrstuvwxyz",
            "Hi\nto all the people here", "Hi\nto all the\npeople here",
        };
        for (int i = 0; i < cases.Length; i += 2)
        {
            // Each entry needs the banner panel reopened on the sign.
            Toggle();
            EnterSign(cases[i]);
            Assert.Equal(cases[i + 1], SignText());
        }
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void Water_ShapesFollowOpenSidesChainsAndOrphansDrain()
    {
        // A fence (semi-transparent: closed) forward of the source, a grass block (solid: open) beside a middle.
        Game.Start();
        Place(13, V(3, 8.5f, 1));
        Place(1, V(2, 8.5f, 1));
        Place(19, V(3, 8.5f, 0));
        Game.Run("wait 1");
        Game.Settle();
        (int x, int z, int id, int dir)[] expected = { (3, 0, 23, 0), (2, 0, 37, 2), (1, 0, 39, 2), (4, 0, 32, 3), (5, 0, 39, 3), (3, -1, 32, 1), (3, -2, 39, 1) };
        foreach (var e in expected)
        {
            CustomVoxelData voxel = Engine.PositionToVoxelInfo(V(e.x, 9, e.z)).GetVoxel();
            Assert.Equal((e.id, e.dir), ((int)voxel.data, (int)voxel.dir));
        }
        // A flowing piece with no source nearby has to drain within half a second.
        Voxel.PlaceBlock(Engine.PositionToVoxelInfo(V(-3, 9, -3)), 31, 0);
        Game.Run("wait 0.5");
        Assert.Equal(0, Game.BlockAt(V(-3, 9, -3)));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void Water_ARaisedSourceClosesOnceItsSidesAreFilled()
    {
        Game.Start();
        Place(1, V(0, 8.5f, 3));
        // The source sits on the grass block placed at (0, 9, 3), so it is at (0, 10, 3), raised
        // above the ground.
        Place(19, V(0, 9.5f, 3));
        Game.Run("wait 3");
        Game.Settle();
        Assert.Equal(24, Game.BlockAt(V(0, 10, 3)));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SaveFormat_PlayerPlaceIsCutToATenth()
    {
        Game.Start();
        PlayerController player = Game.Player;
        player.transform.position = V(-12.25f, 9.5f, 20.5f);
        player.transform.localEulerAngles = V(0, 270, 0);
        string saved = player.CompressData();
        // The saved form is a fixed 12 characters. -12.25 comes back as -12.2, while tenths and
        // the 270 turn are kept exactly.
        Assert.Equal(12, saved.Length);
        Vector3 pos, rot;
        player.DecompressData(saved, out pos, out rot);
        Assert.Equal(V(-12.2f, 9.5f, 20.5f), pos);
        Assert.Equal(V(0, 270, 0), rot);
    }

    [Fact]
    public void BannerInfo_UpsertsPerChunkAndVoxelAndIsEmptyForUnknownSigns()
    {
        Game.Start();
        BannerInfo banners = Engine.EngineInstance.m_BannerInfo;
        VoxelInfo a = Engine.PositionToVoxelInfo(V(2, 9, 0)), b = Engine.PositionToVoxelInfo(V(3, 9, 0)), c = Engine.PositionToVoxelInfo(V(-2, 9, 0));
        // Adding twice for the same voxel keeps one entry with the later text. b shares a's chunk,
        // which is why that chunk holds two entries.
        banners.AddBannerToInfo(a, "one");
        banners.AddBannerToInfo(a, "two");
        banners.AddBannerToInfo(b, "three");
        banners.AddBannerToInfo(c, "four");
        Assert.Equal(2, banners.ChunkOfBanners.Count);
        Assert.Equal(2, banners.ChunkOfBanners[0].listBannerData.Count);
        Assert.Equal("two", banners.GetBannerText(a.chunk.ChunkIndex, a.index));
        Assert.Equal("four", banners.GetBannerText(c.chunk.ChunkIndex, c.index));
        // An unknown voxel in a known chunk, or a chunk with no signs, gives an empty string.
        Assert.Equal("", banners.GetBannerText(a.chunk.ChunkIndex, new Index(5, 5, 5)));
        Assert.Equal("", banners.GetBannerText(new Index(3, 0, 3), a.index));
    }
}
