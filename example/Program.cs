// The start: plays the host's part - loads the scene, ticks frames and turns typed commands into
// touch events, then prints what the screen would show.
using System;
using Object = UnityEngine.Object;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Status names the first of these that is playing; Play stops every other state, so at most one
/// matches.
/// </summary>
public static class Program
{
    /// <summary>
    /// Also the answer Do gives to any command it does not take.
    /// </summary>
    const string Commands = "commands: tap, left, right, sound, wait S (seconds), quit";
    static readonly string[] playerClips = { "stand", "startRun2", "RunRight", "RunLeft", "JumpToLeft", "JumpToRight" };

    public static void Main()
    {
        Load();
        // One frame runs the scripts' Awake and Start, so the first status line shows what they
        // set up.
        Engine.Step();
        Console.WriteLine(Commands);
        Console.WriteLine(Status());
        for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
            Console.WriteLine(Do(line));
    }

    // Builds the scene as the editor would: its objects, prefabs, clips and the scripts' fields.
    public static void Load()
    {
        // Empties the old scene and clock and rereads PlayerPrefs, so a second Load, as the tests
        // make, leaves none of the first scene's objects live.
        Engine.Reset();
        var camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        // At z -10 the frustum keeps z from -9.7 to 990 (near 0.3, far 1000), so objects at z 0
        // and -1 pass the visibility test.
        camera.transform.position = new Vector3(0, 0, -10);
        // The player's box (y -3.6 to -2.4) overlaps the bridge's (y -4.5 to -3.5) by 0.1, so the
        // first frame already sends both of them OnCollisionEnter2D.
        var bridge = Obj("Bridge", 0, -4, 6, 1, sprite: false);
        var player = Obj("Player", 0, -3, 0.8f, 1.2f);
        // startRun2 slides x from 0 to 1.6 in 0.5 s, then sends StartGameAfterAnimation; each jump
        // crosses between 1.6 and -1.6 in 0.3 s; clips whose start and end x match get no curve.
        Anim(player, Clip("stand", 1, true), Clip("startRun2", 0.5f, false, 0, 1.6f, "StartGameAfterAnimation"),
            Clip("RunRight", 0.5f, true), Clip("RunLeft", 0.5f, true),
            Clip("JumpToLeft", 0.3f, false, 1.6f, -1.6f), Clip("JumpToRight", 0.3f, false, -1.6f, 1.6f));
        var audio = player.AddComponent<AudioSource>();
        audio.clip = new AudioClip("run");
        audio.loop = true;
        audio.pitch = 2; // the pitch that a crash resets to
        audio.Play();
        // Two 12-high tiles per side, centred at y 0 and 12, first cover y -6 to 18.
        var dirt = new[] { Obj("DirtRight1", 2.2f, 0, 1, 12), Obj("DirtRight2", 2.2f, 12, 1, 12), Obj("DirtLeft1", -2.2f, 0, 1, 12), Obj("DirtLeft2", -2.2f, 12, 1, 12) };
        var contr = Obj("contr", 0, 0, 0.2f, 10, sprite: false);
        contr.AddComponent<Controller>().ControllerLeft = contr;

        // Obstacle0 to Obstacle14, inactive, at x 1.6; a copy keeps the digits in its name, which
        // one test reads to tell which prefab it came from.
        var obstacles = Enumerable.Range(0, 15).Select(i => Prefab<ControllObstacle>(Obj("Obstacle" + i, 1.6f, 0, 1, 0.5f))).ToArray();
        var boom = new GameObject("Boom");
        boom.transform.position = new Vector3(0, 0, -1);
        var blast = new GameObject("Blast");
        blast.transform.parent = boom.transform;
        blast.AddComponent<DestroyBoom>();
        // As the default clip, Explode starts when a copy starts, and 0.5 s later its AnimDestroy
        // event reaches the Blast's scripts.
        blast.AddComponent<Animation>().clip = Clip("Explode", 0.5f, false, 0, 0, "AnimDestroy");
        // Inactive, Boom and its Blast are not live, so neither starts nor counts as an explosion
        // until copied.
        boom.SetActive(false);
        var ragdoll = Prefab<Rigidbody2D>(new GameObject("Ragdoll"));
        // No box collider on the body, so falling ragdoll copies never collide.
        Obj("RagdollBody", 0, 0, 1, 1, box: false).transform.parent = ragdoll.transform;
        new GameObject("RagdollLegs").transform.parent = ragdoll.transform;
        var cloud = Prefab<MoveCloud>(new GameObject("Cloud"));

        var score = Ui<Text>("Score", "TextAnimationDown");
        score.GetComponent<Text>().text = "Score 0";
        var best = Ui<Text>("BestScore", "TextAnimationDown");
        var sound = Ui<Image>("Sound", "SoundAnimation");
        var soundManager = sound.AddComponent<SoundManager>();
        (soundManager.on, soundManager.off) = (new Sprite("on"), new Sprite("off"));

        var box = new GameObject("ControllerBox").AddComponent<ControllerBox>();
        (box.player, box.score, box.soundJump) = (player, score, new AudioClip("jump"));
        new GameObject("MainSceneGame").AddComponent<MainSceneGame>().player = player;
        var dirtMover = new GameObject("MoveDirt2").AddComponent<MoveDirt2>();
        (dirtMover.dirtRight1, dirtMover.dirtRight2, dirtMover.dirtLeft1, dirtMover.dirtLeft2) = (dirt[0], dirt[1], dirt[2], dirt[3]);
        (dirtMover.player, dirtMover.ragdollPlayer) = (player, ragdoll);
        new GameObject("SpawnCloud").AddComponent<SpawnCloud>().cloud = cloud;
        var game = player.AddComponent<MoveDirt>();
        (game.TextShow, game.obstacle, game.bridge, game.Boom, game.GameCamera, game.dirt) = (score, obstacles, bridge, boom, camera, dirt);
        (game.ragdollPlayer, game.bestScore, game.contr, game.Texts) = (ragdoll, best, contr, new[] { score, best, sound });
        (game.soundBoom, game.soundRun) = (new AudioClip("boom"), new AudioClip("run"));
    }

    // One typed command as a host event; returns the status line, or the command list.
    public static string Do(string command)
    {
        var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var box = Object.FindObjectsOfType<ControllerBox>()[0];
        // A blank line gives null here and so the command list.
        switch (words.FirstOrDefault())
        {
            case "tap":
                box.OnPointerDown(new PointerEventData());
                break;
            case "left":
            case "right":
                box.OnBeginDrag(new PointerEventData { delta = new Vector2(words[0] == "left" ? -50 : 50, 0) });
                break;
            case "sound":
                Object.FindObjectsOfType<SoundManager>()[0].soundSwitch();
                break;
            // Needs exactly one invariant-format number; otherwise the default case answers.
            case "wait" when words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds):
                // Frames are seconds over the 0.02 s step, rounded: wait 0.52 runs 26 frames,
                // while wait 0.01 gives 0.5, which rounds to even, 0.
                for (int i = 0; i < Math.Round(seconds / Time.deltaTime); i++)
                    Engine.Step();
                break;
            default:
                return Commands;
        }
        return Status();
    }

    public static string Status()
    {
        var playerObject = GameObject.Find("Player");
        var player = playerObject.transform.position;
        // Only obstacles above the player, nearest first, as side and height above: one at x -1.6,
        // y 7 with the player at y -3 reads left 10.00.
        var ahead = Object.FindObjectsOfType<ControllObstacle>().Select(o => o.transform.position).Where(p => p.y > player.y)
            .OrderBy(p => p.y).Select(p => (p.x < 0 ? "left " : "right ") + F(p.y - player.y));
        string clip = playerClips.FirstOrDefault(playerObject.GetComponent<Animation>().IsPlaying) ?? "none";
        return $"t {F(Time.time)} | {Text("Score")} | {Text("BestScore")} | sound {(SoundManager.soundOn ? "on" : "off")}"
            + $" | player {clip} x {F(player.x)} {(ControllerBox.DirectionLeft ? "left" : "right")} | camera y {F(Camera.main.transform.position.y)}"
            + $" | obstacles ahead [{string.Join(", ", ahead)}] | clouds {Count<MoveCloud>()} explosions {Count<DestroyBoom>()} ragdolls {Count<Rigidbody2D>()}";
    }

    static string F(float value) => value.ToString("0.00", CultureInfo.InvariantCulture);
    static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;
    static int Count<T>() => Object.FindObjectsOfType<T>().Length;

    static GameObject Obj(string name, float x, float y, float width, float height, bool sprite = true, bool box = true)
    {
        var obj = new GameObject(name);
        obj.transform.position = new Vector3(x, y);
        if (sprite)
            obj.AddComponent<SpriteRenderer>().size = new Vector2(width, height);
        if (box)
            obj.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
        return obj;
    }

    /// <summary>
    /// Inactive, the object stays out of Live() until Instantiate makes an active copy.
    /// </summary>
    static GameObject Prefab<T>(GameObject obj) where T : Component, new()
    {
        obj.AddComponent<T>();
        obj.SetActive(false);
        return obj;
    }

    static GameObject Ui<T>(string name, string clip) where T : Component, new()
    {
        var obj = new GameObject(name);
        obj.AddComponent<T>();
        Anim(obj, Clip(clip, 0.5f));
        return obj;
    }

    /// <summary>
    /// Tick clamps time to the length at the end and fires events with old &lt; time &lt;= new, so
    /// an event at the length is sent on the clip's last frame.
    /// </summary>
    static AnimationClip Clip(string name, float length, bool loop = false, float x0 = 0, float x1 = 0, string evt = null)
    {
        var clip = new AnimationClip { name = name, length = length, wrapMode = loop ? WrapMode.Loop : WrapMode.Once };
        if (x0 != x1)
            clip.SetCurve("", typeof(Transform), "localPosition.x", AnimationCurve.Linear(0, x0, length, x1));
        if (evt != null)
            clip.AddEvent(new AnimationEvent { functionName = evt, time = length });
        return clip;
    }

    /// <summary>
    /// Animation.clip stays unset, so Begin plays nothing and each clip waits for a Play call.
    /// </summary>
    static void Anim(GameObject obj, params AnimationClip[] clips)
    {
        var animation = obj.AddComponent<Animation>();
        foreach (var clip in clips)
            animation.AddClip(clip, clip.name);
    }
}
