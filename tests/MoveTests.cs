using UnityEngine;
using Xunit;

public class MoveTests
{
    [Fact]
    public void SpawnFallLandsOnTheFloor()
    {
        GameObject player = Play.Level(2);
        Assert.Equal(1.38f, player.transform.position.y, 2);
        Assert.False(sceneData.playerIsFalling);
    }
}
