// The scenes and prefabs. They stand for the scene and prefab files of the game, which are not written
// out: the host builds them in code. Art is a blank placeholder (a plain cube mesh, empty materials
// and sprites); the objects, components, names and references are the ones the code looks up.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TelsaVel;

public static class Scenes
{
    public static void Register()
    {
        // The numbers are the scene indexes the host loads, and each builder creates that scene's
        // objects.
        Host.RegisterScene(0, BuildScene0);
        Host.RegisterScene(1, BuildScene1);
    }

    /// <summary>
    /// The start scene: the loader starts the store and loads the game scene.
    /// </summary>
    static void BuildScene0()
    {
        new GameObject("WorldLoader").AddComponent<WorldLoader>();
    }

    /// <summary>
    /// The game scene.
    /// </summary>
    static void BuildScene1()
    {
        // The Engine gets its block table, chunk prefab, banner info and character data before any
        // other object is built.
        Engine engine = new GameObject("Engine").AddComponent<Engine>();
        engine.Blocks = MakeBlocks();
        engine.ChunkObject = MakeChunk();
        engine.m_BannerInfo = new GameObject("BannerInfo").AddComponent<BannerInfo>();
        engine.m_CharacterData = new GameObject("CharacterData").AddComponent<CharacterData>();
        new GameObject("PluginController").AddComponent<PluginController>();
        new GameObject("AdsManager").AddComponent<AdsManager>();
        DayNightCycle sun = new GameObject("Sun").AddComponent<DayNightCycle>();

        Transform skyDome = new GameObject("SkyDome").transform;
        skyDome.gameObject.AddComponent<MeshFilter>().sharedMesh = CubeMesh();
        skyDome.gameObject.AddComponent<MeshRenderer>();
        // A unit cube scaled by 500 is the sky dome. It is handed to the player controller through
        // MakePlayer.
        skyDome.localScale = Vector3.one * 500;

        Transform clouds = new GameObject("Clouds").transform;
        clouds.position = new Vector3(0, 60, 0);
        clouds.gameObject.AddComponent<CloudController>();
        for (int i = 0; i < 4; i++)
        {
            // The four groups sit at the corners around the Clouds object, which is 60 units up: i
            // = 0 at (-100, 0, -100), 1 at (100, 0, -100), 2 at (-100, 0, 100) and 3 at (100, 0,
            // 100).
            Child(clouds, "CloudGroup_" + i).transform.localPosition = new Vector3(i % 2 == 0 ? -100 : 100, 0, i < 2 ? -100 : 100);
        }

        GameObject blockSelection = new GameObject("BlockSelection");
        blockSelection.AddComponent<MeshFilter>().sharedMesh = CubeMesh();
        // The selection cube starts with its renderer off. It goes to the player's
        // CameraEventsSender as its blockSelection.
        blockSelection.AddComponent<MeshRenderer>().enabled = false;

        PlayerController player = MakePlayer(skyDome, blockSelection);
        MakeUi(player, sun);
    }

    #region Blocks
    static GameObject[] MakeBlocks()
    {
        // The array is indexed by block id. It is 139 long so that the highest id, 138, fits, and
        // ids given no prefab stay null.
        GameObject[] blocks = new GameObject[139];
        // Block 0 gets only a Voxel, with no events component.
        Block(blocks, 0, Transparency.semiTransparent, false);
        for (int id = 1; id <= 4; id++)
        {
            // Blocks 1 to 4 are solid, and each uses its own id as particleBlockId.
            Block<DefaultVoxelEvents>(blocks, id, Transparency.solid, false).particleBlockId = id;
        }
        Block<VoxelGrass>(blocks, 5, Transparency.transparent, true).GetComponent<Voxel>().VPlant = true;
        for (int i = 0; i < 2; i++)
        {
            // Blocks 6 and 7 are a pair whose ToggleBlockIndex points at each other: i = 0 makes
            // block 6, which toggles to 7; i = 1 makes block 7, which toggles to 6. Only block 7
            // is passable.
            VoxelDoorEvents door = Block<VoxelDoorEvents>(blocks, 6 + i, Transparency.semiTransparent, i == 1);
            door.ToggleBlockIndex = 7 - i;
            door.m_SpawnType = SpawnType.Ground;
        }
        Block<VoxelBedEvents>(blocks, 8, Transparency.semiTransparent, false);
        Block<VoxelSofaEvents>(blocks, 9, Transparency.semiTransparent, false);

        GameObject charge = Prefab("DynamiteCharge");
        charge.AddComponent<Dynamite>();
        // The dynamite block carries the DynamiteCharge prefab as its SpawnableItem.
        Block<VoxelDynamiteEvents>(blocks, 10, Transparency.solid, false).SpawnableItem = charge;

        GameObject sign = Prefab("Sign");
        // The sign prefab's TextMesh sits on a child named "Text", not on the root.
        Child(sign.transform, "Text").AddComponent<TextMesh>();
        Block<VoxelBannerEvents>(blocks, 11, Transparency.semiTransparent, false).SpawnableItem = sign;

        // The ladder block is solid; its trigger reaches a little past the block, so a player
        // pressing against the ladder is inside it.
        GameObject ladder = Prefab("Ladder");
        BoxCollider ladderBox = ladder.AddComponent<BoxCollider>();
        ladderBox.isTrigger = true;
        // At 1.2 units wide and deep against a 1-unit block, the trigger extends 0.1 past each
        // side.
        ladderBox.size = new Vector3(1.2f, 1, 1.2f);
        ladder.AddComponent<Ladder>();
        Block<VoxelLadderEvents>(blocks, 12, Transparency.semiTransparent, false).SpawnableItem = ladder;

        Block<VoxelFenceEvents>(blocks, 13, Transparency.semiTransparent, false);
        Block<VoxelWindowEvents>(blocks, 14, Transparency.transparent, false);

        GameObject coin = Prefab("Coin");
        coin.AddComponent<MeshFilter>().sharedMesh = CubeMesh();
        coin.AddComponent<MeshRenderer>();
        Animal_Enemy_AI enemy = Creature<Animal_Enemy_AI>("Enemy");
        // One coin prefab is shared by the enemy and the animal creatures.
        enemy.pf_Coin = coin;
        Animal_AI animal = Creature<Animal_AI>("Animal");
        animal.pf_Coin = coin;
        Fish_AI fish = Creature<Fish_AI>("Fish");
        // The fish's rotation curve goes from -10 at 0 to 10 at 0.5 and back to -10 at 1.
        fish.swimRotationCurve = new AnimationCurve(new Keyframe(0, -10), new Keyframe(0.5f, 10), new Keyframe(1, -10));
        Character_AI[] creatures = { enemy, animal, Creature<Bird_AI>("Bird"), fish };
        for (int i = 0; i < 4; i++)
        {
            // Ids 15 to 18 follow the array order: 15 enemy, 16 animal, 17 bird, 18 fish. All four
            // blocks are passable.
            Block<VoxelCharacterEvents>(blocks, 15 + i, Transparency.semiTransparent, true).SpawnableItem = creatures[i].gameObject;
        }

        // The ids of the Engine's water lists: sources 19-30, middles 31-38, ends 39-42.
        for (int id = 19; id <= 42; id++)
        {
            VoxelWaterEvents water = Block<VoxelWaterEvents>(blocks, id, Transparency.semiTransparent, true);
            // Submesh 1 draws with the chunk renderer's second material, which MakeChunk sets up
            // as one of exactly two.
            water.GetComponent<Voxel>().VSubmeshIndex = 1;
            // Ids are split by range; for example, id 35 is past 30 but not past 38, so it becomes
            // Middle.
            water.m_type = id <= 30 ? VoxelWaterEvents.Type.Source : id <= 38 ? VoxelWaterEvents.Type.Middle : VoxelWaterEvents.Type.End;
        }

        foreach (int id in new int[] { 128, 138 })
        {
            // The premium blocks 128 and 138 are built like blocks 1 to 4: solid, with their own
            // id as particleBlockId.
            Block<DefaultVoxelEvents>(blocks, id, Transparency.solid, false).particleBlockId = id;
        }
        return blocks;
    }

    static Voxel Block(GameObject[] blocks, int id, Transparency transparency, bool passable)
    {
        // Each prefab is named "Block_" plus its id, and the Voxel settings are filled in before
        // any events component is added.
        blocks[id] = Prefab("Block_" + id);
        Voxel voxel = blocks[id].AddComponent<Voxel>();
        voxel.VTransparency = transparency;
        voxel.VPassable = passable;
        return voxel;
    }

    static T Block<T>(GameObject[] blocks, int id, Transparency transparency, bool passable) where T : DefaultVoxelEvents
    {
        // The events component is added to the same object as the Voxel, so both are found
        // together on the prefab.
        return Block(blocks, id, transparency, passable).gameObject.AddComponent<T>();
    }

    /// <summary>
    /// A creature prefab: controller, animator, body (first child), block events sender and its AI.
    /// </summary>
    static T Creature<T>(string name) where T : Character_AI
    {
        GameObject go = Prefab(name);
        // The creature controller is 0.3 in radius and 0.9 high, half the player's height.
        CharacterController controller = go.AddComponent<CharacterController>();
        controller.radius = 0.3f;
        controller.height = 0.9f;
        go.AddComponent<Animator>();
        Child(go.transform, "Body").AddComponent<MeshRenderer>();
        go.AddComponent<ColliderEventsSender>();
        return go.AddComponent<T>();
    }
    #endregion //Blocks

    #region Chunk
    static GameObject MakeChunk()
    {
        GameObject passThrough = Prefab("ChunkCollider");
        // The pass-through collider is a trigger MeshCollider with a ChunkExtension. The chunk
        // prefab refers to it as ChunkCollider.
        passThrough.AddComponent<MeshCollider>().isTrigger = true;
        passThrough.AddComponent<ChunkExtension>();

        GameObject chunk = Prefab("Chunk");
        // The chunk prefab is tagged "Chunk".
        chunk.tag = "Chunk";
        chunk.AddComponent<Chunk>().ChunkCollider = passThrough;
        ChunkMeshCreator creator = chunk.AddComponent<ChunkMeshCreator>();
        creator.Cube = CubeMesh();
        // The mesh creator and the renderer start disabled. The ObjectEnabler trigger under the
        // player switches on renderers near it.
        creator.enabled = false;
        chunk.AddComponent<MeshFilter>();
        MeshRenderer renderer = chunk.AddComponent<MeshRenderer>();
        // The two materials give the chunk mesh two submeshes: index 0 for most blocks and index 1
        // for water.
        renderer.materials = new Material[] { new Material(), new Material() };
        renderer.enabled = false;
        chunk.AddComponent<MeshCollider>();
        return chunk;
    }

    /// <summary>
    /// A unit cube: one quad (two triangles, clockwise seen from outside) per face, in the order
    /// up, down, right, left, forward, back.
    /// </summary>
    static Mesh CubeMesh()
    {
        Vector3[] normals = { Vector3.up, Vector3.down, Vector3.right, Vector3.left, Vector3.forward, Vector3.back };
        Vector3[] vertices = new Vector3[24];
        int[] triangles = new int[36];
        for (int f = 0; f < 6; f++)
        {
            Vector3 n = normals[f] * 0.5f;
            // a must not be parallel to the face normal, or the cross product would be zero. Up
            // and down faces therefore span along x, and the side faces along y.
            Vector3 a = f < 2 ? new Vector3(0.5f, 0, 0) : new Vector3(0, 0.5f, 0);
            // For the up face, a = (0.5, 0, 0), and b = Cross(a, up) = (0, 0, 0.5). The four
            // corners are then (-0.5, 0.5, -0.5), (-0.5, 0.5, 0.5), (0.5, 0.5, 0.5) and (0.5, 0.5,
            // -0.5).
            Vector3 b = Vector3.Cross(a, normals[f]);
            vertices[f * 4] = n - a - b;
            vertices[f * 4 + 1] = n - a + b;
            vertices[f * 4 + 2] = n + a + b;
            vertices[f * 4 + 3] = n + a - b;
            // Each quad becomes triangles 0-1-2 and 0-2-3. Face f uses vertices 4f to 4f+3 and
            // triangle slots 6f to 6f+5; for example, f = 2 uses vertices 8 to 11 and slots 12 to
            // 17.
            int[] quad = { 0, 1, 2, 0, 2, 3 };
            for (int i = 0; i < 6; i++)
            {
                triangles[f * 6 + i] = f * 4 + quad[i];
            }
        }
        Mesh mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        return mesh;
    }
    #endregion //Chunk

    #region Player
    static PlayerController MakePlayer(Transform skyDome, GameObject blockSelection)
    {
        GameObject go = new GameObject("Player");
        go.transform.position = new Vector3(0, 20, 0);
        CharacterController controller = go.AddComponent<CharacterController>();
        controller.center = Vector3.zero;
        controller.radius = 0.3f;
        // The centre is at zero and the height is 1.8, so the feet are 0.9 below the player's
        // position. The third-person body is offset to match.
        controller.height = 1.8f;
        PlayerController player = go.AddComponent<PlayerController>();
        // The rotator on the player object turns about the mouse's X axis. The first-person
        // camera's rotator uses Y, and the third-person camera's uses both.
        go.AddComponent<SimpleMouseRotator>().axes = SimpleMouseRotator.RotationAxes.MouseX;
        go.AddComponent<SoundController>();
        go.AddComponent<ColliderEventsSender>();
        player.cameraEventsSender = go.AddComponent<CameraEventsSender>();
        // Blocks are picked within 5 units.
        player.cameraEventsSender.Range = 5;
        player.cameraEventsSender.blockSelection = blockSelection;
        // The camera mode starts as None, so neither camera is chosen here.
        player.cameraMode = PlayerController.CameraMode.None;
        // The default jump speed is below the gravity the controller adds every frame; as in the
        // player prefab's inspector, a higher one lifts the player over a block.
        player.jumpSpeed = 15;
        player.skyDome = skyDome;

        player.audioSrc_AddBlock = Effect("AddBlockSound", false);
        player.ps_DeleteBlock = Effect("DeleteBlockParticles", true);
        player.ps_WaterSplash = Effect("WaterSplash", true);
        // The player gets two character materials.
        player.charMaterials = new Material[] { new Material(), new Material() };

        // First person: the camera with the hands, which hold the inventory.
        GameObject fpsCamera = Child(go.transform, "FirstPersonCamera");
        // The camera is 0.7 above the centre, which puts it 1.6 above the feet.
        fpsCamera.transform.localPosition = new Vector3(0, 0.7f, 0);
        player.firstPerson = Person(fpsCamera, Child(fpsCamera.transform, "Hands"), SimpleMouseRotator.RotationAxes.MouseY);

        // Third person: the camera behind and above, and the body.
        GameObject tpsCamera = Child(go.transform, "ThirdPersonCamera");
        // The third-person camera sits 1.5 up and 4 behind the player.
        tpsCamera.transform.localPosition = new Vector3(0, 1.5f, -4);
        GameObject body = Child(go.transform, "ThirdPersonCharacter");
        body.transform.localPosition = new Vector3(0, -0.9f, 0);
        player.thirdPerson = Person(tpsCamera, body, SimpleMouseRotator.RotationAxes.MouseXAndY);
        // The body sits 0.9 below the player and this point sits 0.9 up the body. That puts held
        // items at the player's centre height, 0.3 to the right and 0.3 forward.
        player.thirdPerson.inventoryPoint.localPosition = new Vector3(0.3f, 0.9f, 0.3f);

        // The held items, one per placeable block and creature.
        GameObject inventory = Child(player.firstPerson.inventoryPoint, "BlockInventory");
        inventory.AddComponent<Inventory>();
        player.m_BlockInventory = inventory;
        Transform items = Child(inventory.transform, "Blocks").transform;
        // These are the ids of placeable blocks: block 0, door 7 and every water id after 19 are
        // left out. Each item starts inactive.
        foreach (int id in new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 19, 128, 138 })
        {
            Child(items, "Block_" + id, false);
        }
        items = Child(inventory.transform, "Characters").transform;
        for (int id = 15; id <= 18; id++)
        {
            Child(items, "Char_" + id, false);
        }

        // Switches on the renderers of the chunks near the player.
        GameObject enabler = Child(go.transform, "ObjectEnabler");
        BoxCollider box = enabler.AddComponent<BoxCollider>();
        box.isTrigger = true;
        // The trigger is a 64-unit cube centred on the player, reaching 32 units in each
        // direction.
        box.size = new Vector3(64, 64, 64);
        enabler.AddComponent<ObjectEnabler>();
        return player;
    }

    static PlayerController.CustomPerson Person(GameObject camera, GameObject character, SimpleMouseRotator.RotationAxes axes)
    {
        PlayerController.CustomPerson person = new PlayerController.CustomPerson();
        person.camera = camera;
        person.cameraRotator = camera.AddComponent<SimpleMouseRotator>();
        person.cameraRotator.axes = axes;
        person.character = character;
        // Each person's character gets its own Animator, with the state events AddBlock and
        // RemoveBlock added.
        person.animator = character.AddComponent<Animator>();
        person.animator.AddStateEvent("AddBlock", "AddBlock");
        person.animator.AddStateEvent("RemoveBlock", "RemoveBlock");
        character.AddComponent<PlayerAnimationController>();
        // The skinned mesh and the inventory point are separate children of the character.
        person.skinnedMesh = Child(character.transform, "Mesh").AddComponent<SkinnedMeshRenderer>();
        person.inventoryPoint = Child(character.transform, "InventoryPoint").transform;
        return person;
    }

    /// <summary>
    /// A short-lived effect prefab (sound or particles) that removes itself.
    /// </summary>
    static GameObject Effect(string name, bool particles)
    {
        GameObject go = Prefab(name);
        if (particles)
        {
            // Only particle effects get a ParticleSystem and its renderer; the sound effect gets
            // just the controller.
            go.AddComponent<ParticleSystem>();
            go.AddComponent<ParticleSystemRenderer>();
        }
        Particle_Controller controller = go.AddComponent<Particle_Controller>();
        controller.destoryAfterEndPlay = true;
        // Each effect lasts 1 second and is set to destroy itself after it plays.
        controller.m_LifeTime = 1;
        return go;
    }
    #endregion //Player

    #region UI
    static void MakeUi(PlayerController player, DayNightCycle sun)
    {
        Transform canvas = new GameObject("Canvas").transform;
        UI_Controller ui = canvas.gameObject.AddComponent<UI_Controller>();
        FrameRateDisplay fps = Ui<FrameRateDisplay>(canvas, "FPS");
        // A null name puts the Text on the FPS object itself.
        fps.text_FPS = Label(fps.transform, null, "");
        ui.touchIndicator = Ui<TouchIndicator>(canvas, "TouchIndicator");

        ui.mainPanel = Child(canvas, "MainPanel");
        // MainPanel is active at start; the panels and dialogs created after it start inactive.
        ui.btn_Toggle = Label(ui.mainPanel.transform, "Btn_Toggle", "Toggle", false).gameObject;
        ui.btn_Toggle.AddComponent<Button>();
        ui.loadingScreen = Label(canvas, "LoadingScreen", "Loading...", false).gameObject;
        ui.waterEffect = Ui<Image>(canvas, "WaterEffect", false).gameObject;
        ui.quitPanel = Child(canvas, "QuitPanel", false);
        ui.m_ExitPanel = Label(canvas, "ExitPanel", "Quit the game?", false).gameObject;

        // Menu: block tabs, their scroll lists (0 blocks, 1 premium, 2 creatures).
        ui.menuPanel = Child(canvas, "MenuPanel", false);
        Transform menu = ui.menuPanel.transform;
        string[] tabs = { "Blocks", "Premium", "Creatures" };
        ui.m_BlockTypeButtons = new Button[3];
        ui.m_BlocksScroll = new GameObject[3];
        Transform[] lists = new Transform[3];
        for (int i = 0; i < 3; i++)
        {
            ui.m_BlockTypeButtons[i] = Ui<Button>(menu, "Tab_" + tabs[i]);
            Label(ui.m_BlockTypeButtons[i].transform, "Label", tabs[i]);
            ui.m_BlocksScroll[i] = Child(menu, "Scroll_" + tabs[i], false);
            ScrollRect scroll = Ui<ScrollRect>(ui.m_BlocksScroll[i].transform, "ScrollView");
            // The view is 400 high and its list is 1200, so each list is three views tall and can
            // scroll.
            scroll.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(0, 400);
            scroll.verticalScrollbar = Ui<Scrollbar>(scroll.transform, "Scrollbar");
            lists[i] = Child(scroll.transform, "ScrollableList").transform;
            lists[i].gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(0, 1200);
        }
        // The block buttons cover the same ids as the inventory items, except 128 and 138. Those
        // two, together with Btn_BuyAll, go to the premium list and call ChoosePremiumBlock.
        foreach (int id in new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 19 })
        {
            BlockButton(lists[0], "Btn_Block_" + id, ui.ChooseBlock);
        }
        for (int id = 15; id <= 18; id++)
        {
            BlockButton(lists[2], "Btn_Block_" + id, ui.ChooseBlock);
        }
        foreach (string name in new string[] { "Btn_Block_128", "Btn_Block_138", "Btn_BuyAll" })
        {
            // Each premium button gets a "USD" image child.
            Ui<Image>(BlockButton(lists[1], name, ui.ChoosePremiumBlock), "USD");
        }
        ui.m_GreenUSD = Sprite("GreenUSD");
        ui.m_GreyUSD = Sprite("GreyUSD");
        // The premium entries are added in this order: 128 with Pack_1, then 138 with no pack.
        ui.m_PremiumBlocks.Add(PremiumBlock(128, UI_Controller.PremiumBlockProps.PackType.Pack_1, "Fridge"));
        ui.m_PremiumBlocks.Add(PremiumBlock(138, UI_Controller.PremiumBlockProps.PackType.None, "Lamp"));
        // Btn_Block_1 in the blocks list is the default button.
        ui.defaultBtn_Block = lists[0].Find("Btn_Block_1").gameObject;
        ui.m_SelectIcon = Ui<Image>(menu, "SelectIcon").gameObject;
        ui.inventory = player.m_BlockInventory.GetComponent<Inventory>();
        ui.scrollSpeed = 1;
        ui.btn_RemoveAds = Ui<Button>(menu, "Btn_RemoveAds").gameObject;

        // Purchase dialogs.
        ui.msgBox_BuyBlock = Child(canvas, "MsgBox_BuyBlock", false);
        Label(Ui<Image>(ui.msgBox_BuyBlock.transform, "Icon").transform, "Name", "");
        Label(ui.msgBox_BuyBlock.transform, "Price", "");
        ui.msgBox_BuyBlockAndPack = Child(canvas, "MsgBox_BuyBlockAndPack", false);
        Transform box = ui.msgBox_BuyBlockAndPack.transform;
        Label(Ui<Image>(box, "Block_Icon").transform, "Name", "");
        Label(box, "Block_Price", "");
        Transform packIcons = Child(box, "Pack_Icons").transform;
        for (int i = 1; i <= 15; i++)
        {
            // The purchase dialog gets fifteen pack icons, Icon_1 to Icon_15, each starting
            // hidden.
            Ui<Image>(packIcons, "Icon_" + i, false);
        }
        Label(box, "Pack_Price", "");
        ui.msgBox_BuyAllBlocks = Child(canvas, "MsgBox_BuyAllBlocks", false);
        Label(ui.msgBox_BuyAllBlocks.transform, "Price", "");
        ui.msgBox_RemoveAds = Child(canvas, "MsgBox_RemoveAds", false);
        Label(ui.msgBox_RemoveAds.transform, "Price", "");

        // Sign text.
        ui.bannerPanel = Child(canvas, "BannerPanel", false);
        ui.inputField_Banner = Ui<InputField>(ui.bannerPanel.transform, "InputField_Banner");

        // Options.
        ui.optionsPanel = Child(canvas, "OptionsPanel", false);
        Transform options = ui.optionsPanel.transform;
        ui.sliderSensitivity = Ui<Slider>(options, "SliderSensitivity");
        ui.sliderSensitivity.minValue = 0.5f;
        ui.sliderSensitivity.maxValue = 2;
        Text sensitivityText = Label(options, "SensitivityText", "");
        // The listener ignores the new value and passes the label next to the slider. The time
        // slider does the same with its own label.
        ui.sliderSensitivity.onValueChanged.AddListener(v => ui.OnSensitivityChange(sensitivityText));
        ui.sliderTime = Ui<Slider>(options, "SliderTime");
        ui.sliderTime.minValue = 0;
        ui.sliderTime.maxValue = 1;
        Text timeText = Label(options, "TimeText", "");
        ui.sliderTime.onValueChanged.AddListener(v => ui.OnTimeChange(timeText));
        // The second argument is the index of the choice that starts active. Most buttons start at
        // 0; world size starts at 1, Medium.
        ui.btn_Movement = Choice(ui, options, "Btn_Movement", 0, "Walk", "Fly");
        ui.btn_Sound = Choice(ui, options, "Btn_Sound", 0, "On", "Off");
        ui.btn_Clouds = Choice(ui, options, "Btn_Clouds", 0, "On", "Off");
        ui.btn_Notifications = Choice(ui, options, "Btn_Notifications", 0, "On", "Off");
        ui.btn_DrawDistance = Choice(ui, options, "Btn_DrawDistance", 0, "4", "6", "8");
        ui.m_DayNightCycle = sun;

        // New world.
        ui.newTerrainPanel = Child(canvas, "NewTerrainPanel", false);
        Transform newTerrain = ui.newTerrainPanel.transform;
        ui.hint_TerrainName = Label(newTerrain, "Hint_TerrainName", "Enter a name", false).gameObject;
        ui.inputField_TerrainName = Ui<InputField>(newTerrain, "InputField_TerrainName");
        ui.btn_TerrainType = Choice(ui, newTerrain, "Btn_TerrainType", 0, "Flat", "Hills");
        ui.btn_WorldSize = Choice(ui, newTerrain, "Btn_WorldSize", 1, "Small", "Medium", "Large");

        // Select world.
        ui.selectTerrainPanel = Child(canvas, "SelectTerrainPanel", false);
        Transform select = ui.selectTerrainPanel.transform;
        ui.hint_TerrainDelete = Label(select, "Hint_TerrainDelete", "The current world can't be deleted", false).gameObject;
        for (int i = 0; i < 3; i++)
        {
            // Slots 0 to 2 of text_WorldNames are filled, so the array needs at least three
            // entries.
            ui.text_WorldNames[i] = Label(select, "WorldName_" + i, "");
        }
        ui.m_DeleteWorld = Label(select, "DeleteWorld", "Delete this world?", false).gameObject;
    }

    /// <summary>
    /// A block button, wired to the handler that takes the button itself.
    /// </summary>
    static Transform BlockButton(Transform list, string name, UnityAction<GameObject> choose)
    {
        GameObject button = Child(list, name);
        button.AddComponent<Image>();
        // The lambda captures this button, so the handler receives the button's own GameObject.
        button.AddComponent<Button>().onClick.AddListener(() => choose(button));
        return button.transform;
    }

    static UI_Controller.PremiumBlockProps PremiumBlock(int id, UI_Controller.PremiumBlockProps.PackType pack, string name)
    {
        UI_Controller.PremiumBlockProps props = new UI_Controller.PremiumBlockProps();
        props.blockSprite = Sprite("block_" + id);
        props.packType = pack;
        props.blockName = name;
        return props;
    }

    /// <summary>
    /// A button that cycles through its children, one of them active, wired to NextTypeofButton.
    /// </summary>
    static Transform Choice(UI_Controller ui, Transform parent, string name, int active, params string[] choices)
    {
        Button tap = Ui<Button>(parent, name);
        Transform button = tap.transform;
        // The button's transform is captured, so NextTypeofButton receives the button whose
        // children it cycles.
        tap.onClick.AddListener(() => ui.NextTypeofButton(button));
        for (int i = 0; i < choices.Length; i++)
        {
            // Dropping the first four characters removes "Btn_" from the name: "Btn_Movement" with
            // "Walk" gives the text "Movement: Walk". Only index active starts active.
            Label(button, choices[i], name.Substring(4) + ": " + choices[i], i == active);
        }
        return button;
    }

    static Sprite Sprite(string name)
    {
        Sprite sprite = new Sprite();
        sprite.name = name;
        return sprite;
    }
    #endregion //UI

    #region Helpers
    static GameObject Prefab(string name)
    {
        // Whatever Host.Prefab returns is what the builders store and configure.
        return Host.Prefab(new GameObject(name));
    }

    static GameObject Child(Transform parent, string name, bool active = true)
    {
        GameObject go = new GameObject(name);
        // Passing false to SetParent keeps local values, so later localPosition settings are
        // relative to the parent. The active state is set after parenting.
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    static T Ui<T>(Transform parent, string name, bool active = true) where T : Component
    {
        return Child(parent, name, active).AddComponent<T>();
    }

    /// <summary>
    /// A Text on a new child, or on the parent itself when name is null.
    /// </summary>
    static Text Label(Transform parent, string name, string text, bool active = true)
    {
        // When a name is given, the Text goes on a new child with the given active state.
        // Otherwise it goes on the parent, and active is ignored.
        Text label = name == null ? parent.gameObject.AddComponent<Text>() : Ui<Text>(parent, name, active);
        label.text = text;
        return label;
    }
    #endregion //Helpers
}
