// The start: plays the host's part. It registers the four scenes, built from the real classes as a scene
// file would (sprites and clips are named blanks), loads MainMenu, then plays typed commands.
using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// Printed once at start and again after any command that throws, whatever the cause.
    /// </summary>
    const string usage = "commands: press | move L|R x y | hit L|R | enter|stay|exit OBJECT TRIGGER | wait SECONDS";

    /// <summary>
    /// Register only stores builders, so MainMenu exists only after Engine.Frame. Frame swaps
    /// scenes at the end of a frame and sends Awake; Start waits for the next frame, which the
    /// first command runs.
    /// </summary>
    static void Main()
    {
        Register();
        SceneManager.LoadScene("MainMenu");
        Engine.Frame();
        Console.WriteLine(usage);
        Show();
        // Show is the loop's step, so the state is printed after every line, including one that
        // failed; end of input (null) ends the program.
        for (string line; (line = Console.ReadLine()) != null; Show())
        {
            try
            {
                Play(line);
            }
            catch (Exception)
            {
                // Any exception, from a missing word, an unparsable number, an unknown object name
                // or an unknown command, ends only that line.
                Console.WriteLine(usage);
            }
        }
    }

    /// <summary>
    /// Assigns by key, so calling it again, as each test load does, replaces the builders instead
    /// of failing.
    /// </summary>
    public static void Register()
    {
        Engine.scenes["MainMenu"] = () =>
        {
            var fish = new GameObject("Fish");
            fish.AddComponent<SpriteRenderer>().sprite = new Sprite { name = "fish" };
            fish.AddComponent<Bobber>();
            // The menu's button has toMainMenu false and the win screens' true; the tests expect a
            // press to load Game from MainMenu and MainMenu from P2Win.
            MenuButton("Play", false);
        };
        Engine.scenes["Game"] = BuildGame;
        Engine.scenes["P1Win"] = () => MenuButton("Left fish wins! Menu", true);
        Engine.scenes["P2Win"] = () => MenuButton("Right fish wins! Menu", true);
    }

    static void MenuButton(string label, bool toMainMenu)
    {
        // Every scene with a button names it Button, which is the name the press command looks up.
        var button = new GameObject("Button");
        button.AddComponent<TMP_Text>().text = label;
        // Set returns the StartGame it filled, so its TaskOnClick can be added to the click event
        // directly.
        var startGame = Set(button.AddComponent<StartGame>(), "toMainMenu", toMainMenu);
        button.AddComponent<Button>().onClick.AddListener(startGame.TaskOnClick);
    }

    static void BuildGame()
    {
        // One Effects transform is handed to both fish and the bubble as the parent of the clones
        // they make.
        var effects = new GameObject("Effects").transform;
        // One whirlpool prefab is shared by both fish; only the bubble pop prefab gets isBubblePop
        // true.
        var whirlpool = Prefab("Whirlpool", false);
        Fish("L", -5, whirlpool, effects);
        Fish("R", 5, whirlpool, effects);

        TMP_Text scoreL = Text("ScoreL"), scoreR = Text("ScoreR"), volleys = Text("Volleys");
        var scoreTrack = new GameObject("ScoreTrack");
        scoreTrack.AddComponent<AudioSource>().clip = new AudioClip { name = "score" };

        var bubble = new GameObject("Bubble");
        bubble.transform.position = new Vector2(3, 1);
        bubble.AddComponent<SpriteRenderer>().sprite = new Sprite { name = "bubble" };
        bubble.AddComponent<AudioSource>();
        var bubbleBall = bubble.AddComponent<BubbleBall>();
        bubbleBall.rb = bubble.AddComponent<Rigidbody2D>();
        // Names pair with values. The ScoreTrack built inline is wired to the same two score texts
        // the bubble holds, so both work on one pair of TMP_Text objects.
        Set(bubbleBall, "scoreL", scoreL, "scoreR", scoreR, "volleyC", volleys,
            "underwaterHit", new AudioClip { name = "underwaterHit" }, "airHit", new AudioClip { name = "airHit" },
            "pop", new AudioClip { name = "pop" }, "bubbleHitFromL", new Sprite { name = "bubbleHitFromL" },
            "bubbleHitFromR", new Sprite { name = "bubbleHitFromR" }, "bubblePopInstance", Prefab("BubblePop", true),
            "instanceParent", effects, "updateScore", Set(scoreTrack.AddComponent<ScoreTrack>(), "fishLScore", scoreL, "fishRScore", scoreR));

        // the trigger zones, each named after its tag
        foreach (var tag in new[] { "Net", "Score", "Bottom", "Back", "TopMid", "TopBack", "BelowNet", "Top", "Reset" })
        {
            // Each object's name equals its tag, so "enter Bubble Net" finds the Net object and
            // sends its collider; Engine passes a contact on only while that collider is enabled.
            new GameObject(tag) { tag = tag }.AddComponent<BoxCollider2D>();
        }
    }

    // FishL or FishR, with its sprite child FishLSprite and its closed hitbox HitboxL
    static void Fish(string side, float x, GameObject whirlpool, Transform effects)
    {
        var fish = new GameObject("Fish" + side);
        fish.transform.position = new Vector2(x, -2);
        // Gravity is off; the downward push comes from ConstantForce2D, which Engine adds only
        // while it is enabled.
        fish.AddComponent<Rigidbody2D>().gravityScale = 0;
        fish.AddComponent<ConstantForce2D>().force = new Vector2(0, -20);
        fish.AddComponent<AudioSource>().clip = new AudioClip { name = "splash" };

        var sprite = new GameObject("Fish" + side + "Sprite");
        sprite.transform.parent = fish.transform;
        sprite.transform.localScale = new Vector3(1, 1, 1) * 0.25f;
        var spriteRenderer = sprite.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = new Sprite { name = "fish" };

        // Both hitboxes carry the Volley tag and start disabled, so a contact with HitboxL or
        // HitboxR is dropped until the collider is enabled; the tests enable it with a hit.
        var hitbox = new GameObject("Hitbox" + side) { tag = "Volley" };
        hitbox.transform.parent = fish.transform;
        var fishController = fish.AddComponent<FishController>();
        // Only the exact side "L" makes the left fish.
        fishController.isLeftFish = side == "L";
        fishController.hitbox = hitbox.AddComponent<BoxCollider2D>();
        fishController.hitbox.enabled = false;
        Set(fishController, "defaultFish", spriteRenderer.sprite, "fishSmackUnderwater", new Sprite { name = "fishSmackUnderwater" },
            "spriteRenderer", spriteRenderer, "whirlpoolInstance", whirlpool, "instanceParent", effects);
    }

    static TMP_Text Text(string name)
    {
        var text = new GameObject(name).AddComponent<TMP_Text>();
        // Scores and the volley count start as the text "0".
        text.text = "0";
        return text;
    }

    // a prefab is an asset, not a scene object: it never runs itself
    static GameObject Prefab(string name, bool isBubblePop)
    {
        var prefab = new GameObject(name);
        Set(prefab.AddComponent<KillInstance>(), "isBubblePop", isBubblePop);
        // Out of Engine.objects, the prefab gets no Start, FixedUpdate or Update, Find cannot
        // return it and Show skips it. Object.Instantiate still copies its components into a
        // listed clone named with "(Clone)".
        Engine.objects.Remove(prefab);
        return prefab;
    }

    // sets serialized fields by name, as a scene file would
    static T Set<T>(T target, params object[] namesAndValues)
    {
        for (int i = 0; i < namesAndValues.Length; i += 2)
        {
            target.GetType().GetField((string)namesAndValues[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .SetValue(target, namesAndValues[i + 1]);
        }
        return target;
    }

    // one typed command, then its frames: wait N runs N seconds of them, any other command one
    public static void Play(string line)
    {
        // Runs of spaces are skipped; an empty line leaves no words and words[0] throws.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words[0])
        {
            case "press":
                GameObject.Find("Button").GetComponent<Button>().onClick.Invoke();
                break;
            case "move":
                var stick = new Vector2(float.Parse(words[2]), float.Parse(words[3]));
                // A zero stick sends Canceled and any other value Performed, so "move R 0 0"
                // releases the stick while "move R 1 0" holds it right.
                Fish(words[1]).OnMove(new(stick == Vector2.zero ? InputActionPhase.Canceled : InputActionPhase.Performed, stick));
                break;
            case "hit":
                // A hit is only a Started phase with no value.
                Fish(words[1]).OnHitInput(new(InputActionPhase.Started, null));
                break;
            case "enter":
            case "stay":
            case "exit":
                // Capitalises the verb, e.g. "exit" gives "OnTriggerExit2D". The contact goes to
                // words[1] with words[2]'s collider during the frame Run starts below, after
                // FixedUpdate and physics and before Update.
                string message = "OnTrigger" + char.ToUpper(words[0][0]) + words[0][1..] + "2D";
                Engine.contacts.Add((GameObject.Find(words[1]), message, GameObject.Find(words[2]).GetComponent<Collider2D>()));
                break;
            case "wait":
                break;
            default:
                throw new ArgumentException(line);
        }
        // Run rounds seconds over the 0.02 s step: "wait 0.28" runs 14 frames and "wait 0" none,
        // while every other command runs one.
        Engine.Run(words[0] == "wait" ? float.Parse(words[1]) : Time.deltaTime);
    }

    /// <summary>
    /// Side is L or R; anything else finds no object and throws.
    /// </summary>
    static FishController Fish(string side) => GameObject.Find("Fish" + side).GetComponent<FishController>();

    // what a player would see: the scene, its texts, where things are, their sprites, the effects' turn
    static void Show()
    {
        Console.WriteLine($"== {Engine.sceneName} at {Time.time:0.00} s");
        foreach (var obj in Engine.objects)
        {
            string line = obj.name;
            if (obj.GetComponent<Rigidbody2D>() != null || obj.GetComponent<Bobber>() != null || obj.GetComponent<KillInstance>() != null)
            {
                line += " at " + (Vector2)obj.transform.position;
            }
            if (obj.GetComponent<SpriteRenderer>() is SpriteRenderer spriteRenderer)
            {
                line += $" sprite {spriteRenderer.sprite.name} x{spriteRenderer.transform.localScale.x}";
            }
            if (obj.GetComponent<KillInstance>() != null)
            {
                line += $" turned {obj.transform.eulerAngles.z:0.0}";
            }
            if (obj.GetComponent<TMP_Text>() is TMP_Text text)
            {
                line += $" \"{text.text}\"";
            }
            if (line != obj.name)
            {
                Console.WriteLine("  " + line);
            }
        }
    }
}
