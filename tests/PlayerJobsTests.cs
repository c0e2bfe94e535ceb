using System.Collections.Generic;
using System.IO;
using System.Linq;
using TelsaVel;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayerJobsTests
{
    static PlayerController P => Game.Player;
    static Vector3 Pos => Game.Player.transform.position;
    static ushort At(float x, float y, float z) => Game.BlockAt(new Vector3(x, y, z));
    static ushort DirAt(float x, float y, float z) => Engine.PositionToVoxelInfo(new Vector3(x, y, z)).GetVoxel().dir;
    static bool Swimming => Game.Field<bool>(P, "bSwim");

    // Looks at a point on a face (or inside a block) and checks that block is the one looked at.
    static void Aim(float x, float y, float z)
    {
        Vector3 point = new Vector3(x, y, z);
        Game.Look(point);
        VoxelInfo look = P.cameraEventsSender.CurrentVoxelInfo;
        Assert.Equal(Engine.VectorToIndex(point + Game.Camera.transform.forward * 0.01f).ToVector3(), look.chunk.VoxelIndexToPosition(look.index));
    }

    static void Place(int id, float x, float y, float z)
    {
        Game.Choose(id);
        Aim(x, y, z);
        Game.Press("AddBlock");
    }

    static void Remove(float x, float y, float z)
    {
        Aim(x, y, z);
        Game.Press("RemoveBlock");
    }

    static int Count<T>(string name) where T : Component => Object.FindObjectsOfType<T>().Count(c => c.name == name);

    // 1: the world named in PlayerPrefs loads behind the loading screen; a new world is saved; the player comes back where saved.
    [Fact]
    public void Job01_StartLoadsTheWorldAndThePlayersPlace()
    {
        Game.Start();
        PlayerPrefs.SetString("WorldName", "Mine");
        Game.Restart();
        Assert.Equal("Mine", Engine.WorldName);
        Assert.True(File.Exists(Path.Combine(Game.Data, "Worlds", "Mine", "World.pix")));
        Assert.NotEmpty(Directory.GetFiles(Path.Combine(Game.Data, "Worlds", "Mine", "Chunks")));
        P.transform.position = new Vector3(3.5f, 9.4f, -2.5f);
        P.transform.eulerAngles = new Vector3(0, 90, 0);
        Game.Run("quit");

        Host.Start(Game.Data);
        Assert.True(Game.Until(() => Global.uiController != null && Global.uiController.loadingScreen.activeSelf, 100));
        Assert.False(P.GetComponent<CharacterController>().enabled);
        Assert.True(Game.Until(() => P.bLoaded, 1000));
        Assert.False(Global.uiController.loadingScreen.activeSelf);
        Assert.True(P.GetComponent<CharacterController>().enabled && P.GetComponent<ColliderEventsSender>().enabled);
        Assert.Equal(3.5, Pos.x, 2);
        Assert.Equal(-2.5, Pos.z, 2);
        Assert.Equal(90, P.transform.eulerAngles.y, 1);
        Assert.Equal(4, Game.Field<List<Transform>>(Global.cloudController, "cloudGroups").Count);
        Assert.Equal(3.5, Global.cloudController.transform.position.x, 2);
        Assert.Empty(Host.Errors);
    }

    // 2: W and the on-screen arrow walk, Space jumps, falling out of the world drops the player back on top.
    [Fact]
    public void Job02_WalkJumpAndFallBackIntoTheWorld()
    {
        Game.Start();
        Game.Run("hold W 25");
        Assert.True(Pos.z > 1.5f);
        Assert.Equal(9.4, Pos.y, 1);
        Game.Run("call UI_Controller.MoveArrowRight true");
        Game.Run("frames 10");
        Game.Run("call UI_Controller.MoveArrowRight false");
        Assert.True(Pos.x > 0.1f);

        Host.SetKey(KeyCode.Space, true);
        float top = 0;
        for (int i = 0; i < 30; i++, Host.Frame())
        {
            top = Mathf.Max(top, Pos.y);
        }
        Host.SetKey(KeyCode.Space, false);
        Assert.True(top > 10.2f);

        P.transform.position = new Vector3(0, Engine.lowLimit - 6, 0);
        Host.Frame();
        Assert.True(Pos.y > Engine.highLimit);
        Assert.True(Game.Until(() => P.GetComponent<CharacterController>().isGrounded, 400));
        Assert.Equal(9.4, Pos.y, 1);
        Assert.Empty(Host.Errors);
    }

    // 3: the Movement option set to flying; Space rises, the player hovers, looking up and forward climbs.
    [Fact]
    public void Job03_FlyRisesWithSpaceAndSteersWithTheView()
    {
        Game.Start();
        Game.Run("call UI_Controller.EnableOptions true");
        Game.Run("press Canvas/OptionsPanel/Btn_Movement");
        Game.Run("call UI_Controller.SaveOptions");
        Assert.True(P.bCanFly);
        Game.Run("hold Space 20");
        float y = Pos.y;
        Assert.True(y > 10.5f);
        Game.Run("frames 20");
        Assert.Equal(y, Pos.y, 2);
        Game.Look(Pos + new Vector3(0, 5, 5));
        Game.Run("hold W 10");
        Assert.True(Pos.y > y + 0.3f && Pos.z > 0.3f);
        Assert.Empty(Host.Errors);
    }

    // 4: entering water splashes and swims, the effect shows below the surface, Space swims up, leaving ends it.
    [Fact]
    public void Job04_SwimInAWaterPit()
    {
        Game.Start();
        foreach (int y in new[] { 7, 8 })
        {
            Voxel.ChangeBlock(Engine.PositionToVoxelInfo(new Vector3(0, y, 2)), 19, 0);
        }
        Game.Settle();
        P.transform.position = new Vector3(0, 9.4f, 2);
        Assert.True(Game.Until(() => Swimming, 50));
        Assert.Equal(1, Count<Particle_Controller>("WaterSplash(Clone)"));
        Assert.True(Game.Until(() => Global.uiController.waterEffect.activeSelf, 100));
        Game.Run("frames 40");
        float bottom = Pos.y;
        Game.Run("hold Space 10");
        Assert.True(Pos.y > bottom + 0.5f);

        P.transform.position = new Vector3(3, 9.4f, 0);
        Game.Run("frames 25");
        Assert.False(Swimming);
        Assert.False(Global.uiController.waterEffect.activeSelf);
        Assert.Empty(Host.Errors);
    }

    // 5: a ladder on a wall's side face: forward climbs up, backward climbs down.
    [Fact]
    public void Job05_ClimbALadder()
    {
        Game.Start();
        Place(1, 0, 8.5f, 2);
        Place(12, 0, 9.2f, 1.5f);
        Assert.Equal(12, At(0, 9, 1));
        Game.Run("hold W 10");
        float y = Pos.y;
        Assert.True(y > 9.6f);
        Game.Run("hold S 2");
        Assert.True(Pos.y < y);
        Assert.True(Game.Field<int>(P, "ladderCount") > 0);
        Assert.Empty(Host.Errors);
    }

    // 6: the mouse turns player and camera by 3 x the sensitivity option; third person moves the orbit camera.
    [Fact]
    public void Job06_LookAroundWithSensitivityAndThirdPerson()
    {
        Game.Start();
        Game.Run("mouse 10 0");
        Assert.Equal(37.5, P.transform.eulerAngles.y, 1);
        Game.Run("mouse 0 4");
        Assert.Equal(345, P.firstPerson.camera.transform.localEulerAngles.x, 1);
        Game.Run("slide Canvas/OptionsPanel/SliderSensitivity 2");
        Game.Run("call UI_Controller.SaveOptions");
        Game.Run("mouse 10 0");
        Assert.Equal(97.5, P.transform.eulerAngles.y, 1);

        P.SetCameraMode(PlayerController.CameraMode.ThirdPerson);
        Assert.True(P.thirdPerson.camera.activeSelf && P.thirdPerson.character.activeSelf);
        Assert.False(P.firstPerson.camera.activeSelf);
        Game.Run("mouse 10 0");
        Assert.Equal(97.5, P.transform.eulerAngles.y, 1);
        Assert.Equal(60, P.thirdPerson.camera.transform.localEulerAngles.y, 1);

        // A player whose inspector already holds first person is set up by its Start all the same.
        Game.Run("quit");
        Host.Start(Game.Data);
        Game.Until(() => P != null, 100);
        P.cameraMode = PlayerController.CameraMode.FirstPerson;
        Game.Until(() => P.bLoaded, 1000);
        Assert.False(P.thirdPerson.camera.activeSelf || P.thirdPerson.character.activeSelf);
        Assert.Empty(Host.Errors);
    }

    // 7: menu, tabs, scrolling, and choosing a block: held, in hand, marked, menu closed.
    [Fact]
    public void Job07_ChooseABlockFromTheMenu()
    {
        Game.Start();
        UI_Controller ui = Global.uiController;
        Game.Run("call UI_Controller.EnableMenu true");
        Assert.True(ui.menuPanel.activeSelf);
        Assert.False(ui.mainPanel.activeSelf);
        Game.Run("call UI_Controller.SelectBlockType 2");
        Assert.True(ui.m_BlocksScroll[2].activeSelf);
        Assert.False(ui.m_BlocksScroll[0].activeSelf);
        Game.Run("call UI_Controller.SelectBlockType 0");
        Scrollbar bar = ui.m_BlocksScroll[0].transform.Find("ScrollView").GetComponent<ScrollRect>().verticalScrollbar;
        Game.Run("call UI_Controller.MoveUp true");
        Game.Run("frames 10");
        Game.Run("call UI_Controller.MoveUp false");
        float up = bar.value;
        Assert.True(up > 0.05f);
        Game.Run("frames 5");
        Assert.Equal(up, bar.value);
        Game.Run("call UI_Controller.MoveDown true");
        Game.Run("frames 5");
        Game.Run("call UI_Controller.MoveDown false");
        Assert.True(bar.value < up);

        Game.Choose(6);
        Transform blocks = P.m_BlockInventory.transform.Find("Blocks");
        Assert.Equal(6, Inventory.HeldBlock);
        Assert.True(blocks.Find("Block_6").gameObject.activeSelf);
        Assert.False(blocks.Find("Block_1").gameObject.activeSelf);
        Assert.Equal("Btn_Block_6", ui.m_SelectIcon.transform.parent.name);
        Assert.False(ui.menuPanel.activeSelf);
        Assert.True(ui.mainPanel.activeSelf);
        Assert.Empty(Host.Errors);
    }

    // 8: the add button's animation event places the held block against the face looked at, turned to the player.
    [Fact]
    public void Job08_PlaceABlockAgainstTheFaceLookedAt()
    {
        Game.Start();
        Place(2, 2, 8.5f, 0);
        Assert.Equal(2, At(2, 9, 0));
        Assert.Equal((ushort)MeshRotation.North, DirAt(2, 9, 0));
        Place(3, 1.5f, 9.2f, 0);
        Assert.Equal(3, At(1, 9, 0));
        Assert.Empty(Host.Errors);
    }

    // 9: the remove button breaks the block with particles; the plant on top and the spawned ladder go; not below lowLimit.
    [Fact]
    public void Job09_RemoveABlock()
    {
        Game.Start();
        Place(1, 2, 8.5f, 0);
        Place(5, 2, 9.5f, 0);
        Place(12, 1.5f, 9.2f, 0);
        Assert.Equal(5, At(2, 10, 0));
        Assert.Single(Object.FindObjectsOfType<Ladder>());
        Remove(0.5f, 9.2f, 0);
        Assert.Equal(0, At(1, 9, 0));
        Assert.Empty(Object.FindObjectsOfType<Ladder>());
        Remove(1.5f, 9.2f, 0);
        Assert.Equal(0, At(2, 9, 0));
        Assert.Equal(0, At(2, 10, 0));
        Assert.True(Count<Particle_Controller>("DeleteBlockParticles(Clone)") > 0);

        Engine.lowLimit = 9;
        Remove(2, 8.5f, 0);
        Engine.lowLimit = Engine.EngineInstance.lLowLimit;
        Assert.Equal(1, At(2, 8, 0));
        Assert.Empty(Host.Errors);
    }

    // Placement refused above the height limit, outside the world, and too close to the camera.
    [Fact]
    public void Rule_PlacementLimits()
    {
        Game.Start();
        Engine.highLimit = 7;
        Place(1, 2, 8.5f, 0);
        Assert.Equal(0, At(2, 9, 0));
        Engine.highLimit = Engine.EngineInstance.lHighLimit;
        Engine.lengthLimit = 1;
        Place(1, 2, 8.5f, 0);
        Assert.Equal(0, At(2, 9, 0));
        Place(1, -1, 8.5f, 0);
        Assert.Equal(1, At(-1, 9, 0));
        Engine.lengthLimit = Engine.m_CurrentWorldSize / 2;
        Place(1, 2, 8.5f, 0);
        Assert.Equal(1, At(2, 9, 0));

        Place(1, -1, 9.5f, 0);
        Assert.Equal(1, At(-1, 10, 0));
        Place(1, -0.5f, 10.1f, 0);
        Assert.Equal(0, At(0, 10, 0));
    }

    // CanPlace: signs, ladders on side faces of opaque blocks; doors, fences, windows on top or for a plant; no plant on a plant.
    [Fact]
    public void Rule_CanPlaceByBlock()
    {
        Game.Start();
        Place(1, 2, 8.5f, 0);
        Place(14, 0, 8.5f, 2);
        Place(13, 0, 8.5f, -2);
        Assert.Equal(14, At(0, 9, 2));
        Assert.Equal(13, At(0, 9, -2));
        foreach (int id in new[] { 11, 12 })
        {
            Place(id, 2, 8.5f, 2);
        }
        Place(12, 0, 9.2f, 1.5f);
        foreach (int id in new[] { 6, 13, 14 })
        {
            Place(id, 1.5f, 9.2f, 0);
        }
        Assert.Equal(0, At(2, 9, 2));
        Assert.Equal(0, At(0, 9, 1));
        Assert.Equal(0, At(1, 9, 0));
        Place(11, 1.5f, 9.2f, 0);
        Assert.Equal(11, At(1, 9, 0));

        Place(5, -2, 8.5f, 0);
        Place(5, -2, 9, 0);
        Assert.Equal(5, At(-2, 9, 0));
        Assert.Equal(0, At(-1, 9, 0));
        Place(6, -2, 9, 0);
        Assert.Equal(6, At(-2, 9, 0));
        Assert.Equal(0, At(-1, 9, 0));
    }

    // Clicked face next to water (set directly: the camera's ray stops at the water): a Ground-only door is refused, a block displaces it.
    [Fact]
    public void Rule_WaterDisplacedButNotByGroundOnlyBlocks()
    {
        Game.Start();
        Place(19, 0, 8.5f, 2);
        Assert.True(Engine.GetVoxelGameObject(At(0, 9, 2)).GetComponent<VoxelWaterEvents>() != null);
        foreach (int id in new[] { 6, 1 })
        {
            Game.Choose(id);
            VoxelInfo info = Engine.PositionToVoxelInfo(new Vector3(0, 8, 2));
            info.adjacentIndex = new Index(info.index.x, info.index.y + 1, info.index.z);
            Engine.GetVoxelGameObject(info.GetVoxel().data).GetComponent<VoxelEvents>().OnButtonClick(ButtonTypes.add, info);
            Game.Settle();
            Assert.Equal(id == 6, Engine.GetVoxelGameObject(At(0, 9, 2)).GetComponent<VoxelWaterEvents>() != null);
        }
        Assert.Equal(1, At(0, 9, 2));
    }

    // GetDiraction: facing +z, +x, -z, -x turns a block North, West, South, East.
    [Fact]
    public void Rule_PlacedBlocksTurnToThePlayer()
    {
        Game.Start();
        Game.Choose(2);
        var turns = new (float yaw, float x, float z, MeshRotation dir)[]
        {
            (0, 0, 2, MeshRotation.North), (90, 2, 0, MeshRotation.West), (180, 0, -2, MeshRotation.South), (270, -2, 0, MeshRotation.East),
        };
        foreach (var t in turns)
        {
            P.transform.eulerAngles = new Vector3(0, t.yaw, 0);
            Aim(t.x, 8.5f, t.z);
            Game.Press("AddBlock");
            Assert.Equal(2, At(t.x, 9, t.z));
            Assert.Equal((ushort)t.dir, DirAt(t.x, 9, t.z));
        }
    }
}
