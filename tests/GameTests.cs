/*
 * Drives the game through a test host one frame at a time and checks scenes, movement, battery,
 * score, enemies, camera and audio by reading object state and counting lines written to the
 * console. The constructor captures console output, registers the program, runs one frame and
 * loads MainGame, so each test starts in that scene. Run feeds Host.Frame a set of held keys for a
 * number of frames, and Load reloads a scene mid-test. Parallel runs are turned off because the
 * tests share static state such as Player.score, Time.deltaTime, the console and the Program
 * references.
 */
using System;
using System.IO;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job, through the scenes that the start builds, then the rules that the jobs rest on.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Collects everything written to the console since this test began, so Printed can count sound
    /// and music lines such as "SE SE/Item".
    /// </summary>
    private readonly StringWriter output = new StringWriter();

    public GameTests()
    {
        // Redirected before Register and the first frame, so messages from startup are captured
        // too.
        Console.SetOut(output);
        Program.Register();
        Host.Frame();
        Load("MainGame");
    }

    /// <summary>
    /// The flashlight's outer radius is what the battery tests read, e.g. 10 - 60 * 0.003 after a
    /// second of play.
    /// </summary>
    private static float Light => Program.flashlight.pointLightOuterRadius;

    private static Vector3 At(Component component) => component.transform.position;

    private static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Host.Load();
    }

    /// <summary>
    /// The same keys are held on every frame. A call with no keys is a frame with nothing held,
    /// which the tests use to release a key.
    /// </summary>
    private static void Run(int frames, params string[] keys)
    {
        for (int i = 0; i < frames; i++)
        {
            Host.Frame(keys);
        }
    }

    private static void MovePlayer(float x, float y = -0.1f) => Program.player.transform.position = new Vector3(x, y, 0);

    /// <summary>
    /// Single throws when no object or more than one object has the name.
    /// </summary>
    private static GameObject Find(string name) => Host.objects.Single(obj => obj.name == name);

    /// <summary>
    /// Only whole lines count after trimming, which also drops a trailing '\r'. A line that merely
    /// contains the text is not counted.
    /// </summary>
    private int Printed(string line) => output.ToString().Split('\n').Count(printed => printed.Trim() == line);

    [Fact]
    public void JumpOnTheTitleStartsMainGameAndItsMusic()
    {
        Load("Title");
        Run(1, "space");
        Run(1);
        Assert.Equal("MainGame", Host.scene);
        Assert.Equal(1, Printed("BGM BGM/MainBGM"));
    }

    [Fact]
    public void WalkingMovesAndTurnsTillAGroundWallStopsIt()
    {
        var sprite = Find("Sprite").GetComponent<Animator>();
        Run(30, "right");
        // Expects movement on 29 of the 30 frames at 4 units per second with 1/60-second frames:
        // 29 * 4 / 60 ≈ 1.93.
        Assert.Equal(29 * 4 / 60f, At(Program.player).x, 2);
        Assert.Equal(0, sprite.transform.rotation.y);
        Assert.True(sprite.GetBool("Move"));
        Run(120, "left");
        Assert.InRange(At(Program.player).x, -2f, -1.8f);
        Assert.Equal(180, sprite.transform.rotation.y);
        Assert.False(sprite.GetBool("Move"));
        // After hitting the wall Move is false. One frame of left after moving right must set it
        // again.
        Run(10, "right");
        Run(1, "left");
        Assert.True(sprite.GetBool("Move"));
    }

    [Fact]
    public void UpTurnsTheFlashlightUp()
    {
        Run(1, "up");
        Assert.Equal(Quaternion.Euler(0, 0, 0), Program.flashlight.transform.localRotation);
        Run(1);
        // With up released the flashlight returns to -90 degrees.
        Assert.Equal(Quaternion.Euler(0, 0, -90), Program.flashlight.transform.localRotation);
    }

    [Fact]
    public void AJumpGoesHigherWhileSpaceIsHeld()
    {
        Run(1, "space");
        Run(29);
        float tapped = At(Program.player).y;
        Load("MainGame");
        // The reload resets the player, so the held jump starts from the same ground as the tapped
        // jump.
        Run(30, "space");
        Assert.InRange(tapped, 2f, 2.3f);
        Assert.InRange(At(Program.player).y, tapped + 0.4f, tapped + 0.5f);
    }

    [Fact]
    public void NoJumpInTheAirAndFallingStaysUnder15()
    {
        MovePlayer(0, 40);
        // One idle frame lets the player leave the ground before space is pressed, so the jump
        // must be refused.
        Run(1);
        Run(1, "space");
        Assert.True(Program.player.GetComponent<Rigidbody2D>().velocity.y < 0);
        Run(150);
        Assert.InRange(Program.player.GetComponent<Rigidbody2D>().velocity.y, -15.2f, -15);
    }

    [Fact]
    public void AnEmptyBatteryEndsTheGameOnceAndRStartsAgain()
    {
        Host.Set(Program.player, "battery", 0.01f);
        // Two frames of 1/120 s drain half as much as two frames of 1/60 s: 0.01 - 2 * 0.0015 =
        // 0.007. Drain therefore scales with deltaTime, and the value is restored for later
        // frames.
        Time.deltaTime = 1f / 120;
        Run(2);
        Time.deltaTime = 1f / 60;
        Assert.Equal(0.007f, Light, 4);
        // Set before game over so that "100" after the restart shows the 500 was not kept.
        Player.score = 500;
        Run(60);
        Assert.True(Program.gameoverImage.activeSelf);
        Assert.Equal(1, Printed("BGM BGM/Gameover once"));
        float x = At(Program.player).x;
        Run(30, "right");
        Assert.Equal(x, At(Program.player).x);
        Run(1, "r");
        Run(70, "right");
        Assert.False(Program.gameoverImage.activeSelf);
        Assert.Equal("100", Program.scoreText.text);
    }

    [Theory]
    [InlineData(10f, 3f)]
    [InlineData(11f, 0f)]
    public void ABatteryAddsScoreAndTopsUpOnlyUnder10(float battery, float added)
    {
        Host.Set(Program.player, "battery", battery);
        Run(60, "right");
        Assert.Equal("100", Program.scoreText.text);
        // At pickup the battery is already below its start value. 10 - 0.18 + 3 = 12.82, while 11
        // - 0.18 = 10.82 gets no top-up.
        Assert.Equal(battery - 60 * 0.003f + added, Light, 2);
        Assert.Equal(1, Printed("SE SE/Item"));
        Assert.DoesNotContain(Host.objects, obj => obj.name == "Battery");
    }

    [Fact]
    public void ADiamondAdds10000()
    {
        // 110 frames reach both the battery (100) and the diamond (10000), hence 10100 and two
        // item sounds.
        Run(110, "right");
        Assert.Equal("10100", Program.scoreText.text);
        Assert.Equal(2, Printed("SE SE/Item"));
        Assert.DoesNotContain(Host.objects, obj => obj.name == "Diamond");
    }

    [Fact]
    public void AnEnemyCostsBatteryAndScoreAndTheSpriteBlinks()
    {
        var sprite = Find("Sprite").GetComponent<SpriteRenderer>();
        MovePlayer(15);
        Run(30, "right");
        Assert.Equal("-200", Program.scoreText.text);
        Assert.Equal(1, Printed("SE SE/Damage"));
        // One enemy touch costs 2.5 battery on top of 30 frames of drain: 10 - 2.5 - 0.09 = 7.41.
        Assert.Equal(10 - 2.5f - 30 * 0.003f, Light, 3);
        Assert.True(sprite.color.a < 1);
        Run(60);
        Assert.Equal(1, sprite.color.a);
    }

    [Fact]
    public void NoHitWhileInvincibleOrAfterTheGameEnds()
    {
        var hit = new HitEnemy { damage = 1 };
        Run(1);
        MessageBroker.Default.Publish(hit);
        // 59 frames after the first hit the player is still invincible, so the second hit changes
        // nothing. Two frames later a hit counts again.
        Run(59);
        MessageBroker.Default.Publish(hit);
        Assert.Equal(-100, Player.score);
        Run(2);
        MessageBroker.Default.Publish(hit);
        Assert.Equal(-200, Player.score);
        Host.Set(Program.player, "battery", 0f);
        Run(70);
        MessageBroker.Default.Publish(hit);
        Assert.Equal(-200, Player.score);
        Load("MainGame");
        Run(1);
        // After the goal the score reads 100000 and a further hit leaves it unchanged.
        MessageBroker.Default.Publish(new GoalEvent());
        MessageBroker.Default.Publish(hit);
        Assert.Equal(100000, Player.score);
    }

    [Fact]
    public void EnemiesStartMovingOnceWhenTheyMeetTheMoveArea()
    {
        Enemy bat = Program.enemies[0], ghost = Program.enemies[1], medusa = Program.enemies[2], snake = Program.enemies[3];
        Run(60);
        Assert.Equal(new[] { 11f, 13f, 15f, 17f }, Program.enemies.Select(enemy => At(enemy).x));
        // Leaving the area for one frame and coming back must not restart the bat's movement. Its
        // height after 29 more frames matches uninterrupted movement.
        MovePlayer(14);
        Run(30);
        MovePlayer(0);
        Run(1);
        MovePlayer(14);
        Run(29);
        Assert.Equal(3.5f, At(bat).y, 2);
        Run(540);
        Assert.Equal(2.5f, At(bat).y, 2);
        // After 540 more frames the ghost, medusa and snake have moved to these x values and all
        // face 180.
        Assert.Equal(new[] { 16f, 12f, 19f }, new[] { ghost, medusa, snake }.Select(enemy => (float)Math.Round(At(enemy).x, 2)));
        Assert.Equal(new[] { 180f, 180f, 180f }, new[] { ghost, medusa, snake }.Select(enemy => enemy.transform.rotation.y));
    }

    [Fact]
    public void TheTreasureWinsAndRGoesBackToTitle()
    {
        MovePlayer(38.5f);
        // Walking right from 38.5 reaches the treasure within 30 frames.
        Run(30, "right");
        Assert.True(Program.clearImage.activeSelf);
        Assert.Equal("100000", Program.scoreText.text);
        float x = At(Program.player).x;
        Run(30, "right");
        Assert.Equal(x, At(Program.player).x);
        Assert.Equal(1, Printed("BGM BGM/GameClear once"));
        Run(1, "r");
        Assert.Equal("Title", Host.scene);
    }

    [Fact]
    public void TheScoreTextShowsTheScore()
    {
        // One frame runs before the score is set, so the following frame alone must refresh the
        // text.
        Run(1);
        Player.score = 42;
        Run(1);
        Assert.Equal("42", Program.scoreText.text);
    }

    [Fact]
    public void TheCameraFollowsWithLagAndStopsClimbingAtYMax()
    {
        Run(60, "right");
        Assert.InRange(At(Program.camera).x, 1f, At(Program.player).x - 0.5f);
        MovePlayer(At(Program.player).x, 10);
        // A player at y = 10 pulls the camera only to 0.9.
        Run(5);
        Assert.Equal(0.9f, At(Program.camera).y, 2);
    }

    [Fact]
    public void AStepPutsOneOfItsPlatformsUnderItself()
    {
        Run(1);
        var platform = Host.objects.Single(obj => obj.name.EndsWith("(Clone)"));
        Assert.Same(Find("Step").transform, platform.transform.parent);
        Assert.Contains(platform.name, new[] { "PlatformA(Clone)", "PlatformB(Clone)" });
    }

    private class Music : AudioAssistant
    {
        public int plays;

        /// <summary>
        /// Counts calls instead of playing, so the test can see whether Start played it.
        /// </summary>
        public override void Play() => plays++;
    }

    [Fact]
    public void AudioAssistantPlaysAtStartOnlyWhenAutoPlayIsSet()
    {
        var auto = new GameObject().AddComponent<Music>();
        auto.IsAutoPlay = true;
        var manual = new GameObject().AddComponent<Music>();
        // Two frames give both components time to start. Only the one with IsAutoPlay set plays,
        // and only once.
        Run(2);
        Assert.Equal(1, auto.plays);
        Assert.Equal(0, manual.plays);
    }
}
