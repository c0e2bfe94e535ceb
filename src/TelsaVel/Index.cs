using UnityEngine;

namespace TelsaVel
{
    /// <summary>
    /// A voxel or chunk position on the integer grid.
    /// </summary>
    public class Index
    {
        public int x, y, z;

        public Index(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public bool IsEqual(Index to)
        {
            return to != null && x == to.x && y == to.y && z == to.z;
        }

        public Vector3 ToVector3()
        {
            return new Vector3(x, y, z);
        }
    }
}
