/*
 * Drives the game from standard input. Main registers scene builders with Host, builds the Title
 * scene at once, then reads lines of "KEYS FRAMES". For each valid line it runs Host.Frame that
 * many times with those keys held and prints a status line. MainGame lays out the level in code
 * through Box, Ground and Spawn, sets serialized fields by name with Host.Set, and keeps the
 * player, camera, light, UI objects and enemies in static fields. Status reads those fields only
 * while the scene is MainGame.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Experimental.Rendering.Universal;

/// <summary>
/// The start, doing the host's part: builds the Title and MainGame scenes in code, then plays a line
/// of standard input at a time, "KEYS FRAMES", and prints what the screen shows.
/// </summary>
public static class Program
{
    /// <summary>
    /// These are the only key names accepted; a line naming any other key is rejected.
    /// </summary>
    private static readonly string[] keyNames = { "left", "right", "up", "down", "space", "r" };
    public static Player player;
    public static Camera camera;
    public static Light2D flashlight;
    public static Text scoreText;
    public static GameObject clearImage;
    public static GameObject gameoverImage;
    public static Enemy[] enemies;

    public static void Main()
    {
        Register();
        SceneManager.LoadScene("Title");
        // LoadScene only records the scene as pending, and Load builds it now, so the first status
        // line already shows frame 0 with Title built.
        Host.Load();
        Console.WriteLine(Status());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // "-" means no keys held, and "left+space 30" holds left and space for 30 frames. With
            // the wrong word count keys is empty, but the next check rejects that line anyway.
            var keys = words.Length == 2 && words[0] != "-" ? words[0].Split('+') : new string[0];
            // A rejected line is echoed after "? " and runs no frames; a count of 0 is valid and
            // just prints the status again.
            if (words.Length != 2 || !int.TryParse(words[1], out int frames) || frames < 0 || keys.Except(keyNames).Any())
            {
                Console.WriteLine("? " + line);
                continue;
            }
            for (int i = 0; i < frames; i++)
            {
                Host.Frame(keys);
            }
            Console.WriteLine(Status());
        }
    }

    /// <summary>Gives the host a builder for each scene that src/ loads by name.</summary>
    public static void Register()
    {
        Host.scenes["Title"] = () => new GameObject("Title").AddComponent<Title>();
        Host.scenes["MainGame"] = MainGame;
    }

    private static void MainGame()
    {
        // The floor is centred at x 20 and is 60 wide, so it spans x -10 to 50 with its top at y
        // -0.5.
        Ground("Floor", 20, -1, 60, 1);
        Ground("Wall", -3, 1, 1, 4);

        // The player's 0.8-high box is centred at y -0.1, so its bottom sits at -0.5 on the
        // floor's top. It is solid, so Physics pushes the body out of ground boxes.
        var body = Box("Player", 0, -0.1f, 0.8f, 0.8f, false);
        body.tag = "Player";
        body.AddComponent<Rigidbody2D>();
        var sprite = Box("Sprite", 0, 0, 0, 0, true, body.transform);
        sprite.AddComponent<Animator>();
        sprite.AddComponent<SpriteRenderer>();
        var light = Box("Flashlight", 0, 0, 0, 0, true, body.transform);
        flashlight = light.AddComponent<Light2D>();
        Box("EnemyMoveArea", 0, 0, 12, 8, true, body.transform).tag = "EnemyMoveArea";
        player = body.AddComponent<Player>();
        Host.Set(player, "speed", 4f, "jumpPower", 7f, "flashlightObject", light, "player", sprite, "battery", 10f,
            "pointLight", Box("PointLight", 0, 0, 0, 0, true, body.transform).AddComponent<Light2D>(),
            "rightCollider", Box("RightCollider", 0.55f, 0.1f, 0.2f, 0.5f, true, body.transform),
            "leftCollider", Box("LeftCollider", -0.55f, 0.1f, 0.2f, 0.5f, true, body.transform));

        Box("Battery", 3, -0.25f, 0.5f, 0.5f, true).AddComponent<Battery>();
        Box("Diamond", 6, -0.25f, 0.5f, 0.5f, true).AddComponent<Diamond>();
        enemies = new Enemy[]
        {
            Spawn<Bat>(11, 2.5f, "moveY", 1f, "time", 1f, "damage", 1f),
            Spawn<Ghost>(13, 2, "moveX", 3f, "time", 2f, "damage", 2f),
            Spawn<Medusa>(15, 3, "moveX", -3f, "damage", 3f),
            Spawn<Snake>(17, -0.2f, "moveX", 2f, "time", 2f, "damage", 2.5f)
        };
        var platforms = new[] { Ground("PlatformA", 0, 1.5f, 2, 0.3f), Ground("PlatformB", 0, 2.5f, 2, 0.3f) };
        // Taking the platforms out of Host.objects hides them from physics, OverlapArea and the
        // frame loop, while Step still holds them in its steps field.
        Host.objects.RemoveAll(platforms.Contains);
        Host.Set(Box("Step", 28, 0, 0, 0, true).AddComponent<Step>(), "steps", platforms);
        Box("Tresure", 40, -0.1f, 0.8f, 0.8f, true).AddComponent<Tresure>();

        camera = Box("Camera", 0, 0.9f, 0, 0, true).AddComponent<Camera>();
        Host.Set(camera, "obj", body, "yMax", 4f, "cameraVec", new Vector3(0, 1, -10), "cameraSpeed", 3f);
        clearImage = new GameObject("GameClear");
        clearImage.SetActive(false);
        gameoverImage = new GameObject("Gameover");
        gameoverImage.SetActive(false);
        scoreText = new GameObject("Score").AddComponent<Text>();
        Host.Set(new GameObject("GameManager").AddComponent<GameManager>(), "gameClearImage", clearImage, "gameoverImage", gameoverImage, "scoreText", scoreText);
    }

    /// <summary>An object with a box; a width of 0 makes none.</summary>
    private static GameObject Box(string name, float x, float y, float width, float height, bool trigger, Transform parent = null)
    {
        var obj = new GameObject(name);
        // The parent is set before localPosition, so x and y are offsets from the parent;
        // RightCollider sits 0.55 to the right of the player's centre.
        obj.transform.SetParent(parent);
        obj.transform.localPosition = new Vector3(x, y, 0);
        if (width > 0)
        {
            var box = obj.AddComponent<BoxCollider2D>();
            box.size = new Vector2(width, height);
            box.isTrigger = trigger;
        }
        return obj;
    }

    private static GameObject Ground(string name, float x, float y, float width, float height)
    {
        var obj = Box(name, x, y, width, height, false);
        obj.tag = "Ground";
        // Ground resolves to index 8 in LayerMask.names, the bit that OverlapArea tests against a
        // layer mask.
        obj.layer = LayerMask.NameToLayer("Ground");
        return obj;
    }

    private static T Spawn<T>(float x, float y, params object[] fields) where T : Enemy, new()
    {
        // The object takes the type's name, so Status prints, for example, "Bat 11.00,2.50" before
        // the bat moves.
        var enemy = Box(typeof(T).Name, x, y, 0.6f, 0.6f, true).AddComponent<T>();
        Host.Set(enemy, fields);
        return enemy;
    }

    private static string Status()
    {
        var status = $"frame {Host.frame} scene {Host.scene}";
        // Other scenes print only the frame and scene, such as "frame 0 scene Title", because the
        // static fields refer to MainGame's objects.
        if (Host.scene == "MainGame")
        {
            status += $" player {At(player)} camera {At(camera)} score {scoreText.text} light {flashlight.pointLightOuterRadius:F2}"
                + $" clear {(clearImage.activeSelf ? "on" : "off")} over {(gameoverImage.activeSelf ? "on" : "off")}";
            status += string.Concat(enemies.Select(enemy => $" {enemy.gameObject.name} {At(enemy)}"));
        }
        return status;
    }

    private static string At(Component component)
    {
        // Positions are world positions, parents included, rounded to two decimals.
        return $"{component.transform.position.x:F2},{component.transform.position.y:F2}";
    }
}
