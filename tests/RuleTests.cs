/*
 * Checks, one rule at a time, the rules the jobs rest on, each through its branches: best scores,
 * score array growth, bad saves, locked levels, paddle angles, pools, muted prefs, pickups, brick
 * strength and colour, movers and speed timers. Most tests call game methods directly or place
 * objects by hand, then step time with Play commands. State such as selectedLevel, a ball's
 * position and velocity, or a pickup's type is set before the method under test runs, because
 * those methods read that state rather than take it as arguments.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The rules that the jobs rest on, each with its branches.</summary>
public class RuleTests
{
    [Fact]
    public void WonKeepsBestScoresAndUnlocksOnlyFromTheHighestLevel()
    {
        using Play p = new Play();
        p.ToMenu();
        GameController gc = p.Gc;
        // Won scores whatever level selectedLevel holds, so that must be set first. It returns
        // true only for a new best and unlocks the next level only when the won level is the
        // highest reached.
        gc.selectedLevel = gc.GetLevel(1);
        Assert.True(gc.Won(30, 3, 0, 0));
        Assert.Equal(2, gc.Level);
        // A replay records its score but unlocks nothing; a tie is not a new best.
        Assert.False(gc.Won(30, 3, 0, 0));
        Assert.True(gc.Won(31, 3, 0, 0));
        Assert.Equal(2, gc.Level);
        gc.selectedLevel = gc.GetLevel(2);
        Assert.True(gc.Won(50, 13, 0, 0));
        Assert.Equal(3, gc.Level);
        // Growing the scores for level 2 kept level 1's best.
        Assert.Equal(31, gc.GetScore(1));
        // GetMyScore sums the bests: 31 for level 1 plus 50 for level 2 gives 81.
        Assert.Equal(81, gc.GetMyScore());
    }

    [Fact]
    public void ScoreResizeKeepsTheEntriesBelowTheOldLength()
    {
        using Play p = new Play();
        int[] scores = { 0, 5, 6, 7 };
        // Making room for index 5 grows the array from 4 to 6 entries. Entries 0 to 3 are kept and
        // the two new slots are 0.
        p.Gc.ScoreResize(5, ref scores);
        Assert.Equal(new[] { 0, 5, 6, 7, 0, 0 }, scores);
    }

    [Fact]
    public void ASaveThatIsNotJsonIsReplacedByAFreshOne()
    {
        using Play p = new Play("{ not json");
        // A save that is not JSON is overwritten with a fresh one at level 1 and a new player ID,
        // and that ID must not be the text null.
        p.ToMenu();
        JObject save = JObject.Parse(File.ReadAllText(Path.Combine(p.Data, "settings.dat")));
        Assert.Equal(1, (int)save["level"]);
        Assert.Equal(p.Gc.PlayerID, (string)save["playerID"]);
        Assert.NotEqual("null", p.Gc.PlayerID);
    }

    [Fact]
    public void ALockedLevelDoesNotStart()
    {
        using Play p = new Play();
        // Only level 1 is open on a first start, so asking for level 2 leaves the game in Main
        // with no level started, even after five seconds.
        p.Do("wait 3", "level 2", "wait 5");
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
        Assert.False(p.Gc.HasLevelStarted);
    }

    [Fact]
    public void ThePaddleSendsTheBallOffAtAnAngleSetByWhereItHits()
    {
        using Play p = new Play();
        p.StartLevel(1);
        Ball ball = p.Gm.balls.Single();
        Rigidbody rb = ball.GetComponent<Rigidbody>();
        // The paddle is 2 wide: an offset of 1, its edge, gives x = 1 / (2 * 2), sent along (2x, 1).
        ball.transform.position = p.Gm.paddle.transform.position + new Vector3(1f, 0.35f, 0f);
        ball.PaddleShot();
        Assert.Equal(new Vector3(0.5f, 1f, 0f).normalized * p.Gm.ballSpeed, rb.velocity);
        // An offset of -0.5 gives x = -0.5 / 4 = -0.125, so the ball goes along (-0.25, 1),
        // normalised and scaled to ballSpeed.
        ball.transform.position = p.Gm.paddle.transform.position + new Vector3(-0.5f, 0.35f, 0f);
        ball.PaddleShot();
        Assert.Equal(new Vector3(-0.25f, 1f, 0f).normalized * p.Gm.ballSpeed, rb.velocity);
    }

    [Fact]
    public void APoolReusesItsCopiesAndDestroysForeignOnes()
    {
        using Play p = new Play();
        p.StartLevel(1);
        // A returned object is deactivated, and the next GetObject hands out the same one again.
        // Returning it to the powerup pool, which did not create it, destroys it, and Unity's ==
        // null holds once a frame has passed.
        GameObject ball = p.Gm.ballBool.GetObject();
        p.Gm.ballBool.ReturnObject(ball);
        Assert.False(ball.activeSelf);
        Assert.Same(ball, p.Gm.ballBool.GetObject());
        p.Gm.powerupBool.ReturnObject(ball);
        p.Do("wait 0.1");
        Assert.True(ball == null);
    }

    [Fact]
    public void MutedPrefsSilenceMusicAndEffects()
    {
        using Play p = new Play(prefs: "{\"SoundSettings\":0,\"SoundSFX\":0}");
        p.ToMenu();
        Assert.Null(SoundManager.instance.musicSource.clip);
        p.Do("music off");
        Assert.False(SoundManager.instance.efxSource.isPlaying);
    }

    [Fact]
    public void ACaughtSplitPickupGoesBackToItsPool()
    {
        using Play p = new Play();
        p.StartLevel(1);
        p.Do("tap", "wait 0.2");
        // A pooled pickup becomes a Split once myType is set and Setup is called. Placed on the
        // paddle, it is caught within the next frames, goes back to its pool and leaves three
        // balls in play.
        GameObject pickup = p.Gm.powerupBool.GetObject();
        PowerupController pc = pickup.GetComponent<PowerupController>();
        pc.myType = PowerupType.Split;
        pc.Setup();
        pickup.transform.position = p.Gm.paddle.transform.position;
        p.Do("wait 0.1");
        Assert.False(pickup.activeSelf);
        Assert.Equal(3, p.Gm.balls.Count(b => b.ballInPlay));
    }

    [Fact]
    public void ARoundedBrickTakesThreeHitsAndBrightensFromItsOwnColour()
    {
        using Play p = new Play("{\"level\":3}");
        p.StartLevel(3);
        Bricks rounded = p.Gm.bricks.First(b => b.rounded);
        Ball ball = p.Gm.balls.Single();
        // Dropped on the brick from above, the ball bounces between it and the top wall.
        ball.Shot(Vector2.zero);
        ball.transform.position = rounded.transform.position + new Vector3(0f, 0.5f, 0f);
        ball.GetComponent<Rigidbody>().velocity = new Vector3(0f, -6f, 0f);
        p.Do("wait 0.1");
        // One hit takes strength 3 to 2. The new colour is worked out from the brick's own colour,
        // here (0.7, 1.3, 0.7, 1), with green above 1.
        Assert.Equal(2, rounded.strength);
        Color c = rounded.GetComponent<Renderer>().material.color;
        Assert.Equal((0.7f, 1.3f, 0.7f, 1f), (c.r, c.g, c.b, c.a));
        p.Do("wait 1");
        // Within another second the bounces land the last two hits, so the brick is gone and the
        // score reads 4.
        Assert.DoesNotContain(rounded, p.Gm.bricks);
        Assert.Equal("4", p.Ui.scoreText[0].text);
    }

    [Fact]
    public void AVerticalMoverGoesDownAndBackWithinTheField()
    {
        using Play p = new Play("{\"level\":4}");
        p.StartLevel(4);
        Transform mover = p.Gm.bricks.First(b => b.mover && b.MoverAxies == Axies.Y).transform;
        float low = 9f, high = -9f;
        // Sampling every half second for 20 seconds records the lowest and highest y the mover
        // reaches.
        for (int i = 0; i < 40; i++)
        {
            p.Do("wait 0.5");
            low = System.Math.Min(low, mover.position.y);
            high = System.Math.Max(high, mover.position.y);
        }
        // It turns just below y = -3 and again at its own row, 4.5, so a ball can still reach it.
        Assert.InRange(low, -3.1f, -2.5f);
        Assert.InRange(high, 4f, 4.6f);
    }

    [Fact]
    public void ARepeatSpeedPickupRestartsItsTimer()
    {
        using Play p = new Play();
        p.StartLevel(1);
        float normal = p.Gm.ballSpeed;
        // SpeedUp(true) multiplies ballSpeed by speedUpFactor. Six seconds later SpeedUp(false)
        // switches to slowDownFactor and restarts the timer, so the slow speed still holds six
        // seconds after that, and normal speed returns by 10.5 seconds after the second pickup.
        p.Gm.SpeedUp(true);
        Assert.Equal(normal * p.Gm.speedUpFactor, p.Gm.ballSpeed);
        p.Do("wait 6");
        p.Gm.SpeedUp(false);
        p.Do("wait 6");
        Assert.Equal(normal * p.Gm.slowDownFactor, p.Gm.ballSpeed);
        p.Do("wait 4.5");
        Assert.Equal(normal, p.Gm.ballSpeed);
    }
}
