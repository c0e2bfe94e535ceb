namespace TelsaVel
{
    /// <summary>
    /// Neighbour sides: up y+1, down y-1, right x+1, left x-1, forward z+1, back z-1.
    /// </summary>
    public enum Direction
    {
        up, down, right, left, forward, back
    }

    public enum Transparency
    {
        solid, semiTransparent, transparent
    }

    /// <summary>
    /// A block's turn about the vertical axis; South is unturned.
    /// </summary>
    public enum MeshRotation
    {
        South, North, East, West
    }

    public enum ButtonTypes
    {
        add, delete, toggle
    }

    public enum SpawnType
    {
        Ground, GroundAndWater
    }
}
