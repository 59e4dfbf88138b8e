/*
 * Drives the example's scene through Program.Do and direct Engine.Step calls, then checks texts,
 * animation states, positions, file contents and live object counts. Until steps frames until a
 * condition holds, failing if it never does, and Dodge swipes away from nearby obstacles so runs
 * can last. The scene, PlayerPrefs, the console and the game's static flags are shared by the
 * whole process, so parallel test runs are switched off.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the example's scene from a start with no saved values.
public class GameTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so this runs before each one.
    /// </summary>
    public GameTests()
    {
        File.Delete("PlayerPrefs.txt");
        Launch();
    }

    /// <summary>
    /// Called again mid-test after writing the save file, since Engine.Reset rereads PlayerPrefs.
    /// </summary>
    static void Launch()
    {
        Program.Load();
        Engine.Step();
    }

    static GameObject Get(string name) => GameObject.Find(name);
    static Animation Anim(string name) => Get(name).GetComponent<Animation>();
    static string Text(string name) => Get(name).GetComponent<Text>().text;
    static float CameraY => Camera.main.transform.position.y;
    static Vector3 Player => Get("Player").transform.position;
    static ControllObstacle[] Obstacles => Object.FindObjectsOfType<ControllObstacle>();
    static int Count<T>() => Object.FindObjectsOfType<T>().Length;

    static void Until(Func<bool> done)
    {
        // At most 20000 frames, 400 s of game time, before the final assertion decides.
        for (int i = 0; i < 20000 && !done(); i++)
            Engine.Step();
        Assert.True(done());
    }

    /// <summary>
    /// Takes about the 0.5 s of the startRun2 clip, as TapStartsOneRun shows.
    /// </summary>
    static void Run()
    {
        Program.Do("tap");
        Until(() => MoveDirt.startGame);
    }

    // Plays on, swiping away from each obstacle that comes near on the player's side.
    static void Dodge(float seconds)
    {
        // One pass per 0.02 s frame: Dodge(3) steps 150 frames and Dodge(Time.deltaTime) one.
        for (int i = 0; i < seconds / Time.deltaTime; i++)
        {
            // An obstacle 0 to 4 above the player on the player's current side, with x < 0
            // standing for left, triggers a swipe to the other side.
            if (Obstacles.Any(o => o.transform.position.y - Player.y is > 0 and < 4 && o.transform.position.x < 0 == ControllerBox.DirectionLeft))
                Program.Do(ControllerBox.DirectionLeft ? "right" : "left");
            Engine.Step();
        }
    }

    // On each side one of the two dirt tiles covers the view.
    static void GroundCovered()
    {
        foreach (var side in new[] { "Right", "Left" })
        {
            var ys = new[] { Get("Dirt" + side + "1"), Get("Dirt" + side + "2") }.Select(d => d.transform.position.y);
            // The camera's y must lie within one unit of the span between the side's two tile
            // centres.
            Assert.InRange(CameraY, ys.Min() - 1, ys.Max() + 1);
        }
    }

    [Fact]
    public void StartShowsSavedBestAndSoundChoice()
    {
        Assert.True(Anim("Player").IsPlaying("stand"));
        Assert.Equal("Best Score 0", Text("BestScore"));
        Assert.Equal(1, Count<MoveCloud>());
        // Launch rereads this file, so the new best and the sound choice show at once.
        File.WriteAllLines("PlayerPrefs.txt", new[] { "SaveRecord=7", "soundOn=0" });
        Launch();
        Assert.Equal("Best Score 7", Text("BestScore"));
        Assert.False(SoundManager.soundOn);
        Assert.Equal("off", Get("Sound").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void TapStartsOneRun()
    {
        Program.Do("tap");
        Assert.Equal("Score 0", Text("Score"));
        Assert.True(Anim("Player").IsPlaying("startRun2"));
        // 26 frames, enough for the 0.5 s clip to end and send its event.
        Program.Do("wait 0.52");
        Assert.True(MoveDirt.startGame);
        Assert.True(Anim("Player").IsPlaying("RunRight"));
        // A tap during the run leaves the running clip in place.
        Program.Do("tap");
        Assert.True(Anim("Player").IsPlaying("RunRight"));
    }

    [Fact]
    public void RunClimbsScoresAndKeepsTheGround()
    {
        Program.Do("tap");
        Dodge(3);
        Assert.True(MoveDirt.startGame);
        Assert.Equal("Score 1", Text("Score"));
        Assert.InRange(CameraY, 12.4f, 12.7f);
        Assert.Equal(CameraY - 3, Player.y, 3);
        Assert.Equal(CameraY, Get("contr").transform.position.y);
        GroundCovered();
    }

    [Fact]
    public void ObstaclesComeEveryThreeSecondsAndGoBelow()
    {
        Run();
        var first = Obstacles.Single();
        Assert.Equal(CameraY + 10, first.transform.position.y, 3);
        Assert.Equal(1.6f, Math.Abs(first.transform.position.x), 3);
        // 2.9 s later there is still one; 0.2 s more brings the second, so they arrive about every
        // 3 s.
        Dodge(2.9f);
        Assert.Single(Obstacles);
        Dodge(0.2f);
        Assert.Equal(2, Obstacles.Length);
        Dodge(3);
        Assert.DoesNotContain(first, Obstacles);
        Assert.All(Obstacles, o => Assert.True(o.transform.position.y >= CameraY - 7));
    }

    [Fact]
    public void SwipeJumpsToTheOtherSide()
    {
        Run();
        var audio = Get("Player").GetComponent<AudioSource>();
        Program.Do("left");
        Assert.True(Anim("Player").IsPlaying("JumpToLeft"));
        Program.Do("wait 0.32");
        Assert.Equal(-1.6f, Player.x, 3);
        Assert.Equal(("jump", false, true), (audio.clip.name, audio.loop, audio.isPlaying));
        Program.Do("right");
        Program.Do("wait 0.32");
        Assert.Equal(1.6f, Player.x, 3);
    }

    [Fact]
    public void SwipeTowardTheCurrentSideDoesNothingAndZeroCountsAsLeft()
    {
        Program.Do("left");
        Assert.False(Anim("Player").IsPlaying("JumpToLeft"));
        Run();
        Program.Do("right");
        Assert.True(Anim("Player").IsPlaying("RunRight"));
        Object.FindObjectsOfType<ControllerBox>()[0].OnBeginDrag(new PointerEventData());
        Assert.True(Anim("Player").IsPlaying("JumpToLeft"));
    }

    [Fact]
    public void CrashEndsTheRunAndSavesTheBest()
    {
        Run();
        // Plays without dodging, so the run ends in a crash.
        Until(() => !MoveDirt.startGame);
        var score = Text("Score").Split(' ')[1];
        Assert.Equal("Best Score " + score, Text("BestScore"));
        Assert.Contains("SaveRecord=" + score, File.ReadAllText("PlayerPrefs.txt"));
        var audio = Get("Player").GetComponent<AudioSource>();
        Assert.Equal(("boom", 2f), (audio.clip.name, audio.pitch));
        Assert.Equal(1, Anim("Player")["RunRight"].speed);
        Assert.True(Anim("Player").IsPlaying("stand"));
        Assert.Equal((0f, Get("Bridge").transform.position.y + 1), (Player.x, Player.y));
        Assert.Equal((1, 1), (Count<Rigidbody2D>(), Count<DestroyBoom>()));
        // The 0.5 s Explode clip has ended and destroyed the explosion.
        Program.Do("wait 0.52");
        Assert.Equal(0, Count<DestroyBoom>());
    }

    [Fact]
    public void BestScoreIsOnlySavedWhenBeaten()
    {
        // 50 stays the best after an undodged run, so the file is not rewritten with a lower
        // score.
        File.WriteAllText("PlayerPrefs.txt", "SaveRecord=50");
        Launch();
        Run();
        Until(() => !MoveDirt.startGame);
        Assert.Equal("Best Score 50", Text("BestScore"));
        Assert.Equal("SaveRecord=50", File.ReadAllText("PlayerPrefs.txt"));
    }

    [Fact]
    public void ReturnScrollsBackToTheBridge()
    {
        Run();
        Until(() => !MoveDirt.startGame);
        Program.Do("tap");
        Assert.False(Anim("Player").IsPlaying("startRun2"));
        Until(() => Count<Rigidbody2D>() == 0);
        Assert.True(Anim("Score").IsPlaying("TextAnimationDown") && Anim("Sound").IsPlaying("SoundAnimation"));
        Until(() => MoveDirt.cameraToStart);
        Assert.InRange(CameraY - Get("Bridge").transform.position.y, 3.9f, 4);
        GroundCovered();
        Assert.Empty(Obstacles);
        Program.Do("tap");
        Assert.True(Anim("Player").IsPlaying("startRun2"));
    }

    [Theory]
    [InlineData(false, "ad: video\n")]
    [InlineData(true, "ad: videoNoSound\n")]
    public void EveryFifthReturnShowsAnAd(bool soundOff, string ad)
    {
        // Captures the console, where Advertisement.Show writes its line.
        var output = new StringWriter();
        Console.SetOut(output);
        if (soundOff)
            Program.Do("sound");
        for (int i = 0; i < 5; i++)
        {
            // No ad through the first four returns; the fifth prints exactly one line, its
            // placement chosen by the sound switch.
            Assert.Empty(output.ToString());
            Run();
            Until(() => !MoveDirt.startGame);
            Until(() => MoveDirt.cameraToStart);
        }
        Assert.Equal(ad, output.ToString());
    }

    [Fact]
    public void SoundSwitchIsSavedAndSilencesTheRun()
    {
        Program.Do("sound");
        Launch();
        Assert.False(SoundManager.soundOn);
        Assert.Equal("off", Get("Sound").GetComponent<Image>().sprite.name);
        Run();
        Program.Do("left");
        Until(() => !MoveDirt.startGame);
        // With sound off neither the jump nor the crash swaps the player's clip, which stays run.
        Assert.Equal("run", Get("Player").GetComponent<AudioSource>().clip.name);
        Program.Do("sound");
        Assert.True(SoundManager.soundOn);
        // Switching back is saved at once, as soundOn=1.
        Assert.Contains("soundOn=1", File.ReadAllText("PlayerPrefs.txt"));
    }

    [Fact]
    public void CloudsDriftAcrossEveryTenSeconds()
    {
        Run();
        Program.Do("wait 0.1");
        var cloud = Object.FindObjectsOfType<MoveCloud>().Single().transform;
        float offset = cloud.position.y - CameraY;
        Assert.InRange(offset, -3.5f, 3.8f);
        Program.Do("wait 1");
        // Same offset a second later: the cloud moves up with the camera.
        Assert.Equal(offset, cloud.position.y - CameraY, 3);
        Program.Do("wait 1");
        Assert.Equal(0, Count<MoveCloud>());
        Program.Do("wait 7.4");
        Assert.InRange(Object.FindObjectsOfType<MoveCloud>().Single().transform.position.x, -5, -4.7f);
    }

    [Fact]
    public void ScoreTierPicksObstaclesFromItsRange()
    {
        Run();
        var seen = new System.Collections.Generic.HashSet<ControllObstacle>();
        // Runs until a score of 65 or a crash; the final assertion fails on a crash.
        while (MoveDirt.startGame && Text("Score") != "Score 65")
        {
            Dodge(Time.deltaTime);
            int score = int.Parse(Text("Score").Split(' ')[1]);
            // seen.Add is true only for an obstacle not met before, so each copy is checked once,
            // against the tier of the score when it first appears.
            foreach (var o in Obstacles.Where(seen.Add))
            {
                var (low, high) = score < 20 ? (0, 3) : score < 40 ? (0, 7) : score < 50 ? (4, 8) : score < 60 ? (4, 14) : (9, 14);
                // The prefab index is the digits of the copy's name: Obstacle12(Clone) gives 12.
                Assert.InRange(int.Parse(new string(o.gameObject.name.Where(char.IsDigit).ToArray())), low, high);
            }
        }
        Assert.True(MoveDirt.startGame);
    }
}
