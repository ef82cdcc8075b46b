/*
 * Plays the example through the same path as the console. Load registers the scenes, queues one
 * with SceneManager.LoadScene and runs a frame so it is built and woken; then each command goes
 * through Host.Play, which advances the frames. Assertions read components found by name, the
 * score texts and the console text captured per test. Engine and Time are static, so each load
 * replaces the objects and coroutines but Time.time keeps growing across tests; checks involving
 * the clock read Time.time rather than a fixed value.
 */
using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// One class, as the engine's state is static: the tests load the example's scenes and play its
// commands through the stand-in's frames.
public class GameTests
{
    readonly StringWriter output = new();

    /// <summary>
    /// xUnit builds a new instance per test, so each test redirects the console into its own writer
    /// and output holds only that test's lines.
    /// </summary>
    public GameTests() => Console.SetOut(output);

    /// <summary>
    /// This frame still runs the outgoing scene's scripts before swapping; the new scene's Start
    /// runs in the frame of the first command.
    /// </summary>
    static void Load(string scene, params string[] commands)
    {
        Host.Register();
        SceneManager.LoadScene(scene);
        Engine.Frame();
        Play(commands);
    }

    static void Play(params string[] commands) => Array.ForEach(commands, Host.Play);

    /// <summary>
    /// A missing object makes Find return null, and this then throws.
    /// </summary>
    static T Get<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();

    static Vector2 Position(string name) => GameObject.Find(name).transform.position;

    /// <summary>
    /// In the order left score, right score, volley count.
    /// </summary>
    static (string, string, string) Texts() => (Get<TMP_Text>("ScoreL").text, Get<TMP_Text>("ScoreR").text, Get<TMP_Text>("Volleys").text);

    [Fact]
    public void ButtonLoadsGameFromTheMenuAndTheMenuFromAWinScreen()
    {
        Load("MainMenu", "press");
        Assert.Equal("Game", Engine.sceneName);
        Load("P2Win", "press");
        Assert.Equal("MainMenu", Engine.sceneName);
    }

    [Fact]
    public void FishSwimsUpToMagClampSlowsToAStopAndHoldsStillWhileMoveIsOff()
    {
        // wait 12 runs 600 frames with the stick held right.
        Load("Game", "move R 1 0", "wait 12");
        var rb = Get<Rigidbody2D>("FishR");
        Assert.True(Position("FishR").x > 5);
        // clamped to magClamp 100, then pushed for one more step
        Assert.InRange(rb.velocity.magnitude, 100f, 100.3f);
        // wait 11 is 550 frames with the stick released, after which the velocity must be exactly
        // zero, not merely small.
        Play("move R 0 0", "wait 11");
        Assert.Equal(Vector2.zero, rb.velocity);

        var fish = Get<FishController>("FishR");
        // Called directly, as no command reaches it. While off, a held stick leaves the fish
        // still; once on, a stick held up gives a rising velocity within 0.1 s (5 frames).
        fish.EnableMove(false);
        Play("move R 0 1", "wait 0.1");
        Assert.Equal(Vector2.zero, rb.velocity);
        fish.EnableMove();
        Play("wait 0.1");
        Assert.True(rb.velocity.y > 0);
    }

    [Fact]
    public void HitSwingsForAFifthOfASecondAndIgnoresPressesMeanwhile()
    {
        // The first command's frame runs Start and then the hit, so the swing is already visible:
        // hitbox open and sprite scale 0.3.
        Load("Game", "hit L");
        var hitbox = Get<FishController>("FishL").hitbox;
        var sprite = Get<SpriteRenderer>("FishLSprite");
        Assert.True(hitbox.enabled);
        Assert.Equal(("fishSmackUnderwater", 0.3f), (sprite.sprite.name, sprite.transform.localScale.x));
        // the volley closes the hitbox; a press during the swing does not open it again
        Play("enter Bubble HitboxL", "hit L");
        Assert.False(hitbox.enabled);
        // wait 0.2 is 10 frames; after them the default sprite and scale 0.25 are back, and a new
        // hit reopens the hitbox.
        Play("wait 0.2");
        Assert.Equal(("fish", 0.25f), (sprite.sprite.name, sprite.transform.localScale.x));
        Play("hit L");
        Assert.True(hitbox.enabled);
    }

    [Fact]
    public void TopTurnsOnTheFallNudgesAStoppedFishFromTheNetAndSplashesOnLeaving()
    {
        Load("Game", "enter FishL Top");
        var rb = Get<Rigidbody2D>("FishL");
        var gravForce = Get<ConstantForce2D>("FishL");
        Assert.True(gravForce.enabled);
        // One frame after entering Top, the fish moves down and to the left.
        Play("wait 0.02");
        Assert.True(rb.velocity.x < 0 && rb.velocity.y < 0);

        Play("exit FishL Top");
        Assert.False(gravForce.enabled);
        Assert.InRange(Get<AudioSource>("FishL").pitch, 0.7f, 1.5f);
        Assert.Contains("FishL plays splash", output.ToString());
        // Leaving Top sets drag 5 at once; 10 frames later it is 0 again.
        Assert.Equal(5, rb.drag);
        Play("wait 0.2");
        Assert.Equal(0, rb.drag);
    }

    [Fact]
    public void ResetSendsTheFishBackStillAndLeavesAWhirlpoolForAThirdOfASecond()
    {
        // After 50 frames of moving up-right, the reset contact puts the fish at (-5, -2), the
        // position BuildGame gave it, with zero velocity.
        Load("Game", "move L 1 1", "wait 1", "enter FishL Reset");
        Assert.Equal(new Vector2(-5, -2), Position("FishL"));
        Assert.Equal(Vector2.zero, Get<Rigidbody2D>("FishL").velocity);
        // 14 frames after the contact's frame the whirlpool clone remains; one more frame removes
        // it.
        Play("wait 0.28");
        Assert.NotNull(GameObject.Find("Whirlpool(Clone)"));
        Play("wait 0.02");
        Assert.Null(GameObject.Find("Whirlpool(Clone)"));
    }

    [Fact]
    public void WhirlpoolTurnsAtRotSpeedWhileTheBubblePopDoesNot()
    {
        // -20 degrees after 0.2 s
        Load("Game", "enter FishL Reset", "wait 0.2");
        // eulerAngles maps angles to 0..360, so -20 degrees reads as 340.
        Assert.InRange(GameObject.Find("Whirlpool(Clone)").transform.eulerAngles.z, 339f, 341f);
        Play("enter Bubble Net", "wait 0.02");
        Assert.Equal(0, GameObject.Find("BubblePop(Clone)").transform.eulerAngles.z);
    }

    [Fact]
    public void BubbleFloatsStillAtItsStartUntilTheFirstVolley()
    {
        // wait 2 is 100 frames; with gravity scale 0 and no volley, the bubble stays at the (3, 1)
        // BuildGame gave it.
        Load("Game", "wait 2");
        Assert.Equal(new Vector2(3, 1), Position("Bubble"));
        Assert.Equal(0, Get<Rigidbody2D>("Bubble").gravityScale);
    }

    [Fact]
    public void VolleyCountsFliesFromItsZoneShowsTheHitAndClosesTheHitbox()
    {
        // The stay in Back sets the zone before the volley, which gives (20, -10) for the left
        // fish.
        Load("Game", "hit L", "stay Bubble Back", "enter Bubble HitboxL");
        var rb = Get<Rigidbody2D>("Bubble");
        var sprite = Get<SpriteRenderer>("Bubble");
        Assert.Equal(new Vector2(20, -10), rb.velocity);
        Assert.Equal(1, rb.gravityScale);
        Assert.Equal(("0", "0", "1"), Texts());
        Assert.Equal("bubbleHitFromL", sprite.sprite.name);
        Assert.False(Get<FishController>("FishL").hitbox.enabled);
        Assert.Contains("Bubble plays underwaterHit", output.ToString());
        Play("wait 0.1");
        Assert.Equal("bubble", sprite.sprite.name);
    }

    // a stay in another zone clears the one before; the right fish's volley is the left's mirrored
    [Theory]
    [InlineData("Back", 20, -10, "underwaterHit")]
    [InlineData("Bottom", 10, -3, "underwaterHit")]
    [InlineData("TopMid", 32, -10, "airHit")]
    [InlineData("TopBack", 20, -15, "airHit")]
    [InlineData("BelowNet", 3.33f, -2, "underwaterHit")]
    [InlineData("Top", 10, -10, "underwaterHit")]
    public void EachZoneGivesItsVolley(string zone, float x, float y, string clip)
    {
        foreach (var (side, mirror) in new[] { ("L", 1), ("R", -1) })
        {
            // Each pass reloads Game, so the right fish's pass starts from fresh scores and zones;
            // for Back the two stays are the same.
            Load("Game", "stay Bubble Back", "stay Bubble " + zone, "hit " + side, "enter Bubble Hitbox" + side);
            var velocity = Get<Rigidbody2D>("Bubble").velocity;
            // The tolerance covers inexact values such as 3.33.
            Assert.Equal(x * mirror, velocity.x, 0.01f);
            Assert.Equal(y, velocity.y, 0.01f);
            Assert.Equal(clip, Get<AudioSource>("Bubble").clip.name);
        }
    }

    [Fact]
    public void NetGivesThePointToTheOtherSideWithAPopAndServesAgain()
    {
        Load("Game", "hit L", "enter Bubble HitboxL", "enter Bubble Net");
        Assert.Equal(("0", "1", "0"), Texts());
        Assert.Contains("Bubble plays pop", output.ToString());
        // 4 frames after the pop the bubble is back at its start; one more frame removes the pop
        // clone.
        Play("wait 0.08");
        Assert.Equal(new Vector2(3, 1), Position("Bubble"));
        Assert.NotNull(GameObject.Find("BubblePop(Clone)"));
        Play("wait 0.02");
        Assert.Null(GameObject.Find("BubblePop(Clone)"));
    }

    [Theory]
    [InlineData("L", "Score", "1", "0", -3)]
    [InlineData("L", "Net", "0", "1", 3)]
    [InlineData("R", "Score", "0", "1", 3)]
    [InlineData("R", "Net", "1", "0", -3)]
    public void ScoreGoesToTheLastHitterNetToTheOtherAndTheServeToTheirSide(string side, string zone, string left, string right, float serveX)
    {
        // A Score after a hit counts for the hitter and a Net for the other side; the serve then
        // starts at x -3 when the left gets the point and 3 when the right does.
        Load("Game", "hit " + side, "enter Bubble Hitbox" + side, "enter Bubble " + zone);
        Assert.Equal((left, right, "0"), Texts());
        Assert.Equal(new Vector2(serveX, 1), Position("Bubble"));
    }

    [Theory]
    [InlineData("11", "9", "P1Win")]
    [InlineData("9", "11", "P2Win")]
    [InlineData("11", "10", "Game")]
    [InlineData("10", "8", "Game")]
    public void MatchEndsAtElevenWithALeadOfTwo(string left, string right, string scene)
    {
        // One frame runs the new scene's Start methods before the texts are overwritten;
        // CheckScore then reads them directly.
        Load("Game", "wait 0.02");
        Get<TMP_Text>("ScoreL").text = left;
        Get<TMP_Text>("ScoreR").text = right;
        Get<ScoreTrack>("ScoreTrack").CheckScore();
        Assert.Contains("ScoreTrack plays score", output.ToString());
        // A win's LoadScene takes effect only in the next frame, hence this extra frame; 11 to 10
        // and 10 to 8 stay in Game.
        Play("wait 0.02");
        Assert.Equal(scene, Engine.sceneName);
    }

    [Fact]
    public void MenuFishBobsOnASineOfTime()
    {
        Load("MainMenu", "wait 1");
        // Time.time keeps counting from earlier tests, so the bob height is checked against the
        // clock rather than a fixed number.
        Assert.Equal(Mathf.Sin(Time.time) / 15, Position("Fish").y, 0.0001f);
    }
}
