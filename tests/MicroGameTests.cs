/*
 * These tests drive the mod entity placed as FenveTo/MicroGame through Host steps alone. Each one
 * plays a fresh level, then presses keys or waits, and then reads the flag sunsetquasar, the
 * player's state and whether the game's entities are still in the level. The tests expect the
 * pictures to appear between 1.9 and 2.5 seconds after the game is placed.
 */
using System.Linq;
using Celeste;
using Celeste.Mod.FenveTo;
using Microsoft.Xna.Framework;
using Xunit;

public class MicroGameTests {
    /// <summary>
    /// This is true while any of the game's entities remain, so false means the game has ended.
    /// </summary>
    private static bool GameLeft => Host.Level.Entities.Any(e => e is MicroGame or MicroGame.Jak or SeekerBarrier);

    [Fact]
    public void OfTheThreePicksExactlyOneSetsTheFlagAfterTheWipeAndTheOthersEndTheGame() {
        int wins = 0;
        // The three picks are a move left with jump, no move with confirm, and a move right with
        // grab; each is played in a fresh level.
        foreach ((string move, string button) in new[] { ("left", "jump"), ("wait:0", "confirm"), ("right", "grab") }) {
            Host.Play("FenveTo/MicroGame@160,92", "wait:2.5", move, button);
            // All three are false after the button's frame only if the game consumed the press.
            Assert.False(Input.Jump.Pressed || Input.MenuConfirm.Pressed || Input.Grab.Pressed);
            Host.Step("wait:2");
            Assert.False(Host.Level.Session.GetFlag("sunsetquasar"));
            // The result is read 2 seconds after the pick: a losing pick must already have ended
            // the game, while a winning one waits for the wipe before setting the flag.
            bool ended = !GameLeft;
            Host.Step("wait:1.5");
            if (Host.Level.Session.GetFlag("sunsetquasar")) {
                wins++;
                Assert.False(ended);
            }
            else {
                Assert.True(ended);
                Assert.Equal(Player.StNormal, Host.Player.StateMachine.State);
            }
        }
        Assert.Equal(1, wins);
    }

    [Fact]
    public void AStickHeldSlightlyTiltedMovesTheCursorOnce() {
        Host.Play("FenveTo/MicroGame@160,92", "wait:2.5");
        // This holds a small rightward tilt for three frames, then releases it; the test expects a
        // single cursor step, which the following left step undoes.
        foreach (float x in new[] { 0.3f, 0.31f, 0.32f, 0f })
            Host.Frame(new Vector2(x, 0f), null);
        Host.Step("left");
        Host.Step("dash");
        Host.Step("wait:3.5");
        // Back on the middle picture, the right one in this level (as in the README).
        Assert.True(Host.Level.Session.GetFlag("sunsetquasar"));
    }

    [Fact]
    public void APressBeforeThePicturesAreShownChangesNothingAndNoPickInFiveSecondsEndsTheGame() {
        // The dash comes at 1.9 seconds, before the pictures, and 3 seconds later the game must
        // still run with the player held.
        Host.Play("FenveTo/MicroGame@160,92", "wait:1.9", "dash", "wait:3");
        Assert.True(GameLeft);
        // 11 is the stub's Player.StFrozen.
        Assert.Equal(11, Host.Player.StateMachine.State);

        Host.Step("wait:3");
        Assert.False(GameLeft);
        Assert.Empty(Host.Level.Session.Flags);
        Assert.Equal(Player.StNormal, Host.Player.StateMachine.State);
    }
}
