/*
 * Places a CalriTra/VelvovanRoomController with solids and a falling block at room-relative
 * pixels, then checks the session flags. A matching layout should set valderen_solved within one
 * frame and valderen-unionize 3.5 seconds later, and nothing should be set when one piece is out
 * of place or a collidable refill is present.
 */
using System.Linq;
using Celeste;
using Xunit;

public class VelvovanRoomControllerTests {
    // Solids at tiles (22,7), (25,7), (25,10), counted as (32,7), (35,7), (35,10); a falling block on row 12.
    private static readonly string[] SolvedRoom = [
        "CalriTra/VelvovanRoomController@0,0", "solid@176,56,24,24", "solid@200,56,24,24", "solid@200,80,24,24", "fallingBlock@80,96,16,16",
    ];

    [Fact]
    public void TheSolvedRoomSetsSolvedAtOnceAndUnionize3Point5SecondsLater() {
        // "wait:0.02" is one frame, the same update that adds the placed entities.
        Host.Play([.. SolvedRoom, "wait:0.02"]);
        Session session = Host.Level.Session;
        Assert.True(session.GetFlag("valderen_solved"));
        Assert.False(session.GetFlag("valderen-unionize"));

        // The flag must not be set after 3.42 seconds but must be set by 3.62.
        Host.Step("wait:3.4");
        Assert.False(session.GetFlag("valderen-unionize"));
        Host.Step("wait:0.2");
        Assert.True(session.GetFlag("valderen-unionize"));
    }

    [Theory]
    [InlineData("solid@176,56,24,24", "solid@256,56,24,24")] // tile 32 itself: right of tile 30 never counts
    [InlineData("fallingBlock@80,96,16,16", "fallingBlock@80,88,16,16")] // row 11
    public void ASolidRightOfTile30OrAFallingBlockOffRow12LeavesTheRoomUnsolved(string solved, string unsolved) {
        // Exactly one step of the solved room is swapped, matched by its exact text.
        Host.Play([.. SolvedRoom.Select(step => step == solved ? unsolved : step), "wait:0.5"]);
        Assert.Empty(Host.Level.Session.Flags);
    }

    [Fact]
    public void OnlyACollidableRefillBlocksTheWin() {
        Host.Play([.. SolvedRoom, "refill@40,40", "wait:0.5"]);
        Session session = Host.Level.Session;
        Assert.Empty(session.Flags);

        // With nothing else changed, clearing Collidable alone must let the next frame solve the
        // room.
        Host.Level.Entities.OfType<Refill>().Single().Collidable = false;
        Host.Step("wait:0.02");
        Assert.True(session.GetFlag("valderen_solved"));
    }
}
