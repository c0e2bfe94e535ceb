using UnityEngine;
using TelsaVel;

/// <summary>
/// The lit charge of a dynamite block: after explosionTime it breaks the blocks within radius
/// and sets off other dynamite at once.
/// </summary>
public class Dynamite : MonoBehaviour
{
    public VoxelInfo voxelInfo;
    public float explosionTime = 3f;
    public float radius = 2f;

    void Start()
    {
        // Started here, not in Awake, so a Detonate(instantly) after Instantiate is counted.
        Invoke("Explode", explosionTime);
    }

    void Explode()
    {
        int range = (int)radius;
        for (int x = -range; x <= range; x++)
        {
            for (int y = -range; y <= range; y++)
            {
                for (int z = -range; z <= range; z++)
                {
                    if (x * x + y * y + z * z > radius * radius)
                    {
                        continue;
                    }

                    Index index = new Index(voxelInfo.index.x + x, voxelInfo.index.y + y, voxelInfo.index.z + z);
                    VoxelInfo info = new VoxelInfo(index, voxelInfo.chunk);
                    ushort data = info.GetVoxel().data;
                    if (data == 0 || info.chunk.VoxelIndexToPosition(info.index).y < Engine.lowLimit)
                    {
                        continue;
                    }

                    VoxelDynamiteEvents dynamite = Engine.GetVoxelGameObject(data).GetComponent<VoxelDynamiteEvents>();
                    if (dynamite != null)
                    {
                        dynamite.Detonate(info, true);
                    }
                    else
                    {
                        Voxel.DestroyBlock(info);
                    }
                }
            }
        }

        Destroy(gameObject);
    }
}
