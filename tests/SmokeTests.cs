using UnityEngine;
using Xunit;

public class SmokeTests
{
    [Fact]
    public void PlaceADoor()
    {
        Game.Start();
        Assert.Equal(new Vector3(0, 9.4f, 0), Game.Player.transform.position);
        Game.Choose(6);
        Game.Look(new Vector3(2, 8.5f, 0));
        Game.Press("AddBlock");
        Assert.Equal(6, Game.BlockAt(new Vector3(2, 9, 0)));
        Assert.Empty(Host.Errors);
    }
}
