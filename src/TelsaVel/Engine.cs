/*
 * Keeps a static registry of loaded chunks keyed by chunk index and fills it as the player moves.
 * Update turns the player position into a chunk column; when that column changes, SpawnChunks
 * creates the missing chunks, loading each from its save file or generating it, and only then asks
 * them to build meshes. Static helpers turn world positions and ray hits into chunk-relative
 * VoxelInfo, using floor division so negative coordinates land in the right chunk. Awake must run
 * first, since it caches the block types, side length, limits and world info the rest reads.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace TelsaVel
{
    /// <summary>
    /// The scene's voxel world: block list, chunk spawning around the player, terrain generation,
    /// water updates and saving/loading of the current world.
    /// </summary>
    public class Engine : MonoBehaviour
    {
        #region Variables

        /// <summary>
        /// Set in Awake; SaveWorldInstant does nothing while it is null.
        /// </summary>
        public static Engine EngineInstance;
        public static string WorldName, DataPath, WorldPath;
        /// <summary>
        /// Static copies of the inspector values, set in Awake. lengthLimit is half the world size,
        /// so chunk columns are spawned from FloorDiv(-lengthLimit) to FloorDiv(lengthLimit).
        /// </summary>
        public static int highLimit, lowLimit, lengthLimit, SeaLevel, DefaultWorldSize, m_CurrentWorldSize, TerrainType, ChunkSpawnDistance;
        public static bool GenerateColliders = true;
        public static bool m_CanSendPush;

        public int lHighLimit = 32;
        public int lLowLimit = 1;
        public int lSeaLevel = 10;
        public int lDefaultWorldSize = 256;
        public int lChunkSpawnDistance = 4;

        public GameObject[] Blocks;
        public GameObject ChunkObject;
        public BannerInfo m_BannerInfo;
        public CharacterData m_CharacterData;

        /// <summary>
        /// Water block ids; Generate fills its seas with the first entry of m_SourceTopWaters.
        /// </summary>
        public ushort[] m_SourceTopWaters = { 19, 20, 21, 22, 23, 24 };
        public ushort[] m_SourceBottomWaters = { 25, 26, 27, 28, 29, 30 };
        public ushort[] m_MiddleWaters = { 31, 32, 33, 34, 35, 36, 37, 38 };
        public ushort[] m_EndWaters = { 39, 40, 41, 42 };

        /// <summary>
        /// Block ids used by Generate; they index Blocks.
        /// </summary>
        private const ushort Grass = 1, Dirt = 2, Stone = 3, Sand = 4;

        /// <summary>
        /// A concurrent dictionary, so lookups from mesh threads can run while the main thread adds
        /// chunks.
        /// </summary>
        private static ConcurrentDictionary<(int, int, int), Chunk> s_Chunks = new ConcurrentDictionary<(int, int, int), Chunk>();
        private static GameObject[] s_Blocks = new GameObject[0];
        private static Voxel[] s_Voxels = new Voxel[0];
        /// <summary>
        /// Stays 16 until Awake reads it from ChunkObject; FloorDiv and ToLocal use it, so every
        /// chunk must share ChunkObject's SideLength.
        /// </summary>
        private static int s_SideLength = 16;

        /// <summary>
        /// m_Spawned forces the first SpawnChunks; the m_Last fields remember the column and
        /// distance that were last spawned for.
        /// </summary>
        private bool m_Spawned;
        private int m_LastX, m_LastZ, m_LastDistance;
        private bool m_CharactersLoaded;

        #endregion

        #region Start

        private void Awake()
        {
            EngineInstance = this;
            // Static fields outlive the scene, so chunks from an earlier scene are dropped before
            // any new ones are registered.
            s_Chunks.Clear();
            s_Blocks = Blocks ?? new GameObject[0];
            // Block types are cached so mesh threads read them without touching engine objects.
            s_Voxels = new Voxel[s_Blocks.Length];
            for (int i = 0; i < s_Blocks.Length; i++)
            {
                s_Voxels[i] = s_Blocks[i] != null ? s_Blocks[i].GetComponent<Voxel>() : null;
            }
            if (ChunkObject != null)
            {
                s_SideLength = ChunkObject.GetComponent<Chunk>().SideLength;
            }

            highLimit = lHighLimit;
            lowLimit = lLowLimit;
            SeaLevel = lSeaLevel;
            DefaultWorldSize = lDefaultWorldSize;
            ChunkSpawnDistance = lChunkSpawnDistance;

            WorldName = PlayerPrefs.GetString("WorldName", "World");
            DataPath = Application.persistentDataPath + "/Worlds";
            WorldPath = DataPath + "/" + WorldName + "/";

            // A world without its info file is new and takes the size and terrain the UI chose.
            if (File.Exists(WorldPath + "World.pix"))
            {
                // World.pix holds the size on its first line and the terrain type on its second,
                // as SaveWorld writes them.
                string[] info = Global.ReadFile(WorldPath + "World.pix").Split('\n');
                m_CurrentWorldSize = int.Parse(info[0]);
                TerrainType = int.Parse(info[1]);
                Global.loadType = Global.LoadType.Existed;
            }
            else
            {
                Global.loadType = Global.LoadType.New;
            }
            // A zero or negative size falls back to DefaultWorldSize.
            if (m_CurrentWorldSize <= 0)
            {
                m_CurrentWorldSize = DefaultWorldSize;
            }
            // For example, a size of 256 gives 128.
            lengthLimit = m_CurrentWorldSize / 2;

            // Sign texts are read before any chunk spawns, so RestoreBlockObjects can fill them
            // in.
            LoadBanners();
        }

        private void Start()
        {
            StartCoroutine(LoadCharacters());
        }

        /// <summary>
        /// Creatures come back once the player has loaded and no chunk mesh is being built, so
        /// they land on built ground.
        /// </summary>
        IEnumerator LoadCharacters()
        {
            // Checked once per frame; IsBuilding looks at every registered chunk.
            while (Global.playerController == null || !Global.playerController.bLoaded || IsBuilding())
            {
                yield return null;
            }
            if (m_CharacterData != null)
            {
                m_CharacterData.LoadData();
            }
            // SaveWorld only saves creatures once this is set.
            m_CharactersLoaded = true;
        }

        private bool IsBuilding()
        {
            foreach (Chunk chunk in s_Chunks.Values)
            {
                if (chunk != null && chunk.IsBuilding)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Chunks

        private void Update()
        {
            if (Global.playerController == null)
            {
                return;
            }
            Vector3 position = Global.playerController.transform.position;
            // The position is rounded to a world index, then floor-divided: with side 16, x = -1
            // gives column -1, x = 15 gives 0 and x = 16 gives 1.
            int x = FloorDiv(Mathf.RoundToInt(position.x));
            int z = FloorDiv(Mathf.RoundToInt(position.z));
            // Spawning runs only when the player enters another column or the spawn distance
            // changes, not every frame.
            if (!m_Spawned || x != m_LastX || z != m_LastZ || ChunkSpawnDistance != m_LastDistance)
            {
                m_Spawned = true;
                m_LastX = x;
                m_LastZ = z;
                m_LastDistance = ChunkSpawnDistance;
                SpawnChunks(x, z);
            }
        }

        /// <summary>
        /// Spawns the missing chunks within ChunkSpawnDistance of the given chunk column, inside
        /// the world's bounds, from y index 0 to just above highLimit; then meshes them.
        /// </summary>
        private void SpawnChunks(int centerX, int centerZ)
        {
            // For example, with lengthLimit 128 and side 16, min = (-127)/16 - 1 = -8 and max = 8;
            // with highLimit 32, top = 33/16 = 2, so three layers of chunks.
            int min = FloorDiv(-lengthLimit), max = FloorDiv(lengthLimit), top = (highLimit + 1) / s_SideLength;
            List<Chunk> created = new List<Chunk>();
            for (int x = Math.Max(min, centerX - ChunkSpawnDistance); x <= Math.Min(max, centerX + ChunkSpawnDistance); x++)
            {
                for (int z = Math.Max(min, centerZ - ChunkSpawnDistance); z <= Math.Min(max, centerZ + ChunkSpawnDistance); z++)
                {
                    for (int y = 0; y <= top; y++)
                    {
                        if (GetChunk(new Index(x, y, z)) == null)
                        {
                            // Every chunk is created and filled before any mesh is built, so faces
                            // along the borders see their new neighbours' data.
                            created.Add(SpawnChunk(new Index(x, y, z)));
                        }
                    }
                }
            }
            foreach (Chunk chunk in created)
            {
                chunk.RebuildMesh();
            }
        }

        private Chunk SpawnChunk(Index chunkIndex)
        {
            // The chunk is placed at its index times the side length; for example, index (-1, 0,
            // 2) with side 16 sits at (-16, 0, 32).
            GameObject obj = Instantiate(ChunkObject, chunkIndex.ToVector3() * s_SideLength, Quaternion.identity);
            Chunk chunk = obj.GetComponent<Chunk>();
            chunk.ChunkIndex = chunkIndex;
            // Registered before its data is filled, so GetChunk already finds it while it is
            // restored or generated.
            s_Chunks[(chunkIndex.x, chunkIndex.y, chunkIndex.z)] = chunk;

            string path = ChunkPath(chunkIndex);
            if (File.Exists(path))
            {
                // A saved chunk is taken as it is and is never regenerated.
                chunk.DecompressData(Global.ReadFile(path));
                RestoreBlockObjects(chunk);
            }
            else
            {
                Generate(chunk);
            }
            return chunk;
        }

        /// <summary>
        /// Gives doors, beds, signs and the like their spawned objects back, and signs their text.
        /// </summary>
        private void RestoreBlockObjects(Chunk chunk)
        {
            int side = chunk.SideLength;
            for (int x = 0; x < side; x++)
            {
                for (int y = 0; y < side; y++)
                {
                    for (int z = 0; z < side; z++)
                    {
                        Index index = new Index(x, y, z);
                        CustomVoxelData voxel = chunk.GetVoxel(index);
                        VoxelEvents events = Voxel.GetEvents(voxel.data);
                        if (events == null)
                        {
                            continue;
                        }
                        // Each block with events is set again with its stored dir, which is what
                        // creates its spawned object before that object is looked up below.
                        events.OnBlockSetSimple(chunk, index, voxel.dir);
                        GameObject spawned = chunk.GetSpawnedObject(index);
                        // The text is applied only when the spawned object's first child carries a
                        // TextMesh.
                        if (events is VoxelBannerEvents && m_BannerInfo != null && spawned != null && spawned.transform.childCount > 0)
                        {
                            TextMesh textMesh = spawned.transform.GetChild(0).GetComponent<TextMesh>();
                            if (textMesh != null)
                            {
                                textMesh.text = m_BannerInfo.GetBannerText(chunk.ChunkIndex, index);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Terrain type 0: flat land, grass at y 8. Any other: sine hills, sand shores and water
        /// up to SeaLevel in the hollows. y 0 is always stone.
        /// </summary>
        private void Generate(Chunk chunk)
        {
            int side = chunk.SideLength;
            Vector3 origin = chunk.ChunkIndex.ToVector3() * side;
            for (int x = 0; x < side; x++)
            {
                for (int z = 0; z < side; z++)
                {
                    float wx = origin.x + x, wz = origin.z + z;
                    // Both sine terms lie in [-3, 3], so hill heights run from 5 to 17; at world
                    // (0, 0) the height is 11.
                    int height = TerrainType == 0 ? 8 : 11 + (int)Math.Round(3 * Math.Sin(wx / 7.0) + 3 * Math.Sin(wz / 9.0));
                    for (int y = 0; y < side; y++)
                    {
                        int wy = (int)origin.y + y;
                        ushort data = 0;
                        // Below the surface: stone up to height - 3, then two layers of dirt, then
                        // the top block. Stone at y 0 closes off the bottom of the world even
                        // where the height is low.
                        if (wy == 0 || wy < height - 2)
                        {
                            data = Stone;
                        }
                        else if (wy < height)
                        {
                            data = Dirt;
                        }
                        else if (wy == height)
                        {
                            // On hilly terrain a surface at or below SeaLevel becomes sand: with
                            // SeaLevel 10, a height of 9 gives sand and 11 gives grass.
                            data = TerrainType != 0 && height <= SeaLevel ? Sand : Grass;
                        }
                        else if (TerrainType != 0 && wy <= SeaLevel)
                        {
                            // Air between the surface and SeaLevel is filled with water, which
                            // makes lakes in the hollows.
                            data = m_SourceTopWaters[0];
                        }
                        // Air is left unwritten, since new chunk arrays start at zero.
                        if (data != 0)
                        {
                            // Uses the overload without a mesh update; SpawnChunks rebuilds the
                            // meshes later, and generated blocks get dir 0.
                            chunk.SetVoxel(new Index(x, y, z), data, 0);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Thread-safe: mesh threads call it.
        /// </summary>
        public static Chunk GetChunk(Index chunkIndex)
        {
            Chunk chunk;
            return s_Chunks.TryGetValue((chunkIndex.x, chunkIndex.y, chunkIndex.z), out chunk) ? chunk : null;
        }

        /// <summary>
        /// Null where no chunk is loaded.
        /// </summary>
        public static VoxelInfo PositionToVoxelInfo(Vector3 position)
        {
            return WorldIndexToVoxelInfo(VectorToIndex(position), null);
        }

        /// <summary>
        /// index: the block hit; adjacentIndex: the voxel in front of the hit face. Both are
        /// relative to the chunk holding the block hit.
        /// </summary>
        public static VoxelInfo RaycastHitToVoxelInfo(RaycastHit hit)
        {
            // Half a unit back along the normal lands inside the block hit, half a unit forward
            // lands in the cell in front of it. For example, a hit at (3.5, 2.2, 4.1) with normal
            // (1, 0, 0) gives index (3, 2, 4) and adjacent (4, 2, 4).
            return WorldIndexToVoxelInfo(VectorToIndex(hit.point - hit.normal * 0.5f), VectorToIndex(hit.point + hit.normal * 0.5f));
        }

        /// <summary>
        /// World indexes made relative to the chunk holding `index`; null where no chunk is loaded.
        /// </summary>
        private static VoxelInfo WorldIndexToVoxelInfo(Index index, Index adjacent)
        {
            Chunk chunk = GetChunk(new Index(FloorDiv(index.x), FloorDiv(index.y), FloorDiv(index.z)));
            if (chunk == null)
            {
                return null;
            }
            // The adjacent index is made relative to the chunk of the block hit, so it may fall
            // outside 0 to side - 1; Chunk.LocateVoxel resolves such indexes into the neighbour.
            return new VoxelInfo(ToLocal(index, chunk), adjacent == null ? null : ToLocal(adjacent, chunk), chunk);
        }

        private static Index ToLocal(Index index, Chunk chunk)
        {
            // For example, world x -3 in chunk -1 with side 16 gives local 13.
            return new Index(index.x - chunk.ChunkIndex.x * s_SideLength, index.y - chunk.ChunkIndex.y * s_SideLength, index.z - chunk.ChunkIndex.z * s_SideLength);
        }

        private static int FloorDiv(int value)
        {
            // Plain integer division rounds toward zero, so negatives are shifted: -1 gives 0/16 -
            // 1 = -1, -16 gives -1, and -17 gives -2.
            return value >= 0 ? value / s_SideLength : (value + 1) / s_SideLength - 1;
        }

        #endregion

        #region Blocks

        public static GameObject GetVoxelGameObject(ushort id)
        {
            // Ids past the end of the list give null; a ushort id is never negative.
            return id < s_Blocks.Length ? s_Blocks[id] : null;
        }

        /// <summary>
        /// Thread-safe: reads the block types cached at Awake.
        /// </summary>
        public static Voxel GetVoxelType(ushort id)
        {
            return id < s_Voxels.Length ? s_Voxels[id] : null;
        }

        public static Index VectorToIndex(Vector3 v)
        {
            // Blocks sit on whole coordinates, so each axis is rounded to the nearest integer.
            return new Index(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y), Mathf.RoundToInt(v.z));
        }

        public static Vector3 GetRotatioAngle(MeshRotation rotation)
        {
            switch (rotation)
            {
                case MeshRotation.North: return new Vector3(0, 180, 0);
                case MeshRotation.West: return new Vector3(0, 270, 0);
                case MeshRotation.East: return new Vector3(0, 90, 0);
                // South, and any other value, gives no turn.
                default: return Vector3.zero;
            }
        }

        #endregion

        #region Water

        /// <summary>
        /// Queues an update for each of the six neighbours that holds water.
        /// </summary>
        public void AddAdjacentWatersToUpdate(Chunk chunk, Index index)
        {
            // Casts 0 to 5 to Direction; GetAdjacentIndex maps any value other than up, down,
            // right, left or forward to z - 1.
            for (int i = 0; i < 6; i++)
            {
                Index adjacent = chunk.GetAdjacentIndex(index, (Direction)i);
                GameObject block = GetVoxelGameObject(chunk.GetVoxel(adjacent).data);
                if (block != null && block.GetComponent<VoxelWaterEvents>() != null)
                {
                    // The neighbour index may lie outside this chunk; it stays relative to this
                    // chunk and is resolved when the voxel is read.
                    StartCoroutine(IEAddWaterVoxelToUpdate(chunk.GetVoxelInfo(adjacent)));
                }
            }
        }

        /// <summary>
        /// After a short step, updates the voxel if it still holds water, on a fresh copy of its
        /// block (UpdateWater destroys it), then rebuilds the chunk's mesh.
        /// </summary>
        public IEnumerator IEAddWaterVoxelToUpdate(VoxelInfo info)
        {
            // The block may change during this wait, so everything is checked again afterwards.
            yield return new WaitForSeconds(0.1f);
            // A chunk that was destroyed in the meantime also compares equal to null here.
            if (info.chunk == null)
            {
                yield break;
            }
            GameObject block = GetVoxelGameObject(info.GetVoxel().data);
            if (block == null || block.GetComponent<VoxelWaterEvents>() == null)
            {
                yield break;
            }
            GameObject water = Instantiate(block);
            water.GetComponent<VoxelWaterEvents>().UpdateWater(info.chunk, info.index);
            info.chunk.RebuildMesh();
        }

        #endregion

        #region Save

        private static string ChunkPath(Index chunkIndex)
        {
            // For example, chunk (-1, 0, 2) is saved as Chunks/-1_0_2.pix.
            return WorldPath + "Chunks/" + chunkIndex.x + "_" + chunkIndex.y + "_" + chunkIndex.z + ".pix";
        }

        /// <summary>
        /// Saves chunks, world info, sign texts, the player and the creatures under WorldPath.
        /// </summary>
        public static void SaveWorldInstant()
        {
            if (EngineInstance == null)
            {
                return;
            }
            EngineInstance.SaveWorld();
        }

        private void SaveWorld()
        {
            // Also creates WorldPath when it is missing, and does nothing when the folder already
            // exists.
            Directory.CreateDirectory(WorldPath + "Chunks");
            foreach (Chunk chunk in s_Chunks.Values)
            {
                if (chunk != null)
                {
                    // Every registered chunk is written, whether it changed or not.
                    Global.WriteFile(ChunkPath(chunk.ChunkIndex), chunk.CompressData());
                }
            }
            // The same two-line format that Awake reads back.
            Global.WriteFile(WorldPath + "World.pix", m_CurrentWorldSize + "\n" + TerrainType);
            SaveBanners();

            // Before loading is done the player and creatures are not back yet; saving them
            // would overwrite their saved state.
            if (Global.playerController != null && Global.playerController.bLoaded)
            {
                Global.playerController.SavePlayerData();
            }
            if (m_CharacterData != null && m_CharactersLoaded)
            {
                // The list is refilled with every Character_AI in the scene before it is saved.
                m_CharacterData.m_Data.Clear();
                m_CharacterData.m_Data.AddRange(FindObjectsOfType<Character_AI>());
                m_CharacterData.SaveData();
            }
        }

        /// <summary>
        /// Per chunk: 3 chunk index chars, a count, then per sign 3 voxel index chars, the text
        /// length and the text. Numbers are stored as chars offset by 32768.
        /// </summary>
        private void SaveBanners()
        {
            if (m_BannerInfo == null)
            {
                return;
            }
            StringBuilder builder = new StringBuilder();
            foreach (BannerInfo.ChunkData chunkData in m_BannerInfo.ChunkOfBanners)
            {
                AppendIndex(builder, chunkData.GetChunkIndex());
                // The sign count and each text length are written as raw chars, with no offset.
                builder.Append((char)chunkData.listBannerData.Count);
                foreach (BannerInfo.BannerData banner in chunkData.listBannerData)
                {
                    AppendIndex(builder, banner.GetVoxelIndex());
                    builder.Append((char)banner.text.Length).Append(banner.text);
                }
            }
            Global.WriteFile(WorldPath + "Banners.pix", builder.ToString());
        }

        private static void AppendIndex(StringBuilder builder, Index index)
        {
            // The offset lets negative indexes fit in an unsigned char; for example, -1 is stored
            // as 32767.
            builder.Append((char)(index.x + 32768)).Append((char)(index.y + 32768)).Append((char)(index.z + 32768));
        }

        private void LoadBanners()
        {
            string path = WorldPath + "Banners.pix";
            if (m_BannerInfo == null || !File.Exists(path))
            {
                return;
            }
            string text = Global.ReadFile(path);
            int i = 0;
            // A chunk record needs four chars (index and count); reading stops when fewer remain.
            while (i + 3 < text.Length)
            {
                BannerInfo.ChunkData chunkData = new BannerInfo.ChunkData();
                chunkData.chunkIndex = new Vector3(text[i] - 32768, text[i + 1] - 32768, text[i + 2] - 32768);
                int count = text[i + 3];
                i += 4;
                // Sign records are read only while a full four-char header remains.
                for (int n = 0; n < count && i + 3 < text.Length; n++)
                {
                    BannerInfo.BannerData banner = new BannerInfo.BannerData();
                    banner.voxelIndex = new Vector3(text[i] - 32768, text[i + 1] - 32768, text[i + 2] - 32768);
                    // The length is clipped to the chars left, so a cut-off file gives a shorter
                    // text instead of throwing.
                    int length = Math.Min(text[i + 3], text.Length - i - 4);
                    banner.text = text.Substring(i + 4, length);
                    i += 4 + length;
                    chunkData.listBannerData.Add(banner);
                }
                m_BannerInfo.ChunkOfBanners.Add(chunkData);
            }
        }

        private void OnApplicationQuit()
        {
            // The world is saved whenever the application quits.
            SaveWorldInstant();
        }

        #endregion
    }
}
