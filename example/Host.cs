// The host example: it plays Unity's part for the game. It builds the 16 scenes (the menu at build
// index 0, levels 1 to 15) as the scene files would, loads scene 0 and turns each line of standard
// input into the player's input, then runs frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

public static class Host
{
    // The running scene's controller: the menu's in scene 0, else the level's.
    public static MainMenuController menu;
    public static GameController level;
    public static Transform[] stones;
    // Every UI element in build order, with the panel that holds it, if any.
    static readonly List<(Behaviour element, GameObject panel)> ui = new List<(Behaviour, GameObject)>();

    static GameObject activeBall => level?.ballSets.FirstOrDefault(b => b.activeSelf);

    public static void Main()
    {
        start();
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            try
            {
                run(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: " + e.Message);
            }
        }
    }

    /// <summary>
    /// Starts the game as a new process would: the scenes registered, the ad SDKs and the joystick at
    /// rest, and scene 0 loaded.
    /// </summary>
    public static void start()
    {
        Engine.scenes.Clear();
        Engine.scenes.Add(buildMenu);
        for (int i = 1; i <= 15; i++)
        {
            Engine.scenes.Add(buildLevel);
        }
        MobileAds.initialized = false;
        BannerView.all.Clear();
        Advertisement.initialized = false;
        Advertisement.playing = null;
        CrossPlatformInputManager.axes.Clear();
        Engine.boot();
        Engine.Frame(0);
    }

    /// <summary>
    /// One command, then its frames: one, or a wait's worth of 1/60 s each.
    /// </summary>
    public static void run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int frames = 1;
        switch (words.FirstOrDefault())
        {
            case null:
                return;
            case "click":
                click(words[1], words.ElementAtOrDefault(2));
                break;
            case "toggle":
                level.musicOnOffButton.isOn = !level.musicOnOffButton.isOn;
                level.toggleMusicOnOff();
                break;
            case "axis":
                CrossPlatformInputManager.SetAxis("Horizontal", float.Parse(words[1]));
                CrossPlatformInputManager.SetAxis("Vertical", float.Parse(words[2]));
                break;
            case "touch":
                var ball = activeBall;
                var target = Engine.objects.FirstOrDefault(o => o.CompareTag(words[1]));
                if (ball == null || target == null)
                {
                    Console.WriteLine("Nothing tagged " + words[1] + " to touch");
                    break;
                }
                ball.SendMessage("OnTriggerEnter", target.GetComponent<Collider>());
                break;
            case "wait":
                frames = (int)Math.Round(double.Parse(words[1]) * 60);
                break;
            case "screen":
                Console.Write(screen());
                break;
            default:
                Console.WriteLine("Unknown command: " + words[0]);
                break;
        }
        for (; frames > 0; frames--)
        {
            Engine.Frame(1.0 / 60);
        }
    }

    // A UI button's OnClick: the controller's public method, with the argument or the parameter's
    // default. The menu's level buttons pass the click on only while interactable.
    static void click(string method, string arg)
    {
        MonoBehaviour controller = (MonoBehaviour)menu ?? level;
        if (menu != null && method.StartsWith("loadLevel") && int.TryParse(method.Substring(9), out int n) && n > 1)
        {
            var button = (Button)typeof(MainMenuController).GetField("btn" + n)?.GetValue(menu);
            if (button != null && !button.interactable)
            {
                Console.WriteLine("btn" + n + " is not interactable");
                return;
            }
        }
        var m = controller.GetType().GetMethod(method);
        if (m == null)
        {
            Console.WriteLine("No button calls " + method);
            return;
        }
        var args = m.GetParameters().Select(p => arg != null ? Convert.ChangeType(arg, p.ParameterType) : p.DefaultValue).ToArray();
        m.Invoke(controller, BindingFlags.DoNotWrapExceptions, null, args, null);
    }

    /// <summary>
    /// The renderer's part: what the player sees, one line a thing.
    /// </summary>
    public static string screen()
    {
        var s = new StringBuilder();
        var music = level?.GetComponent<AudioSource>();
        s.AppendLine("Scene " + SceneManager.GetActiveScene().buildIndex + ", time scale " + Time.timeScale + ", music " + (music == null ? "none" : music.isPlaying ? "playing" : "paused"));
        s.AppendLine("Banners on screen " + BannerView.all.Count(b => b.IsLoaded()));
        var ball = activeBall;
        if (ball != null)
        {
            s.AppendLine("Ball speed " + ball.GetComponent<Rigidbody>().velocity.magnitude.ToString("0.##") + ", rolling pitch " + ball.GetComponent<AudioSource>().pitch.ToString("0.##"));
            s.AppendLine("Stones at Y " + stones[0].eulerAngles.y.ToString("0.#") + " and " + stones[1].eulerAngles.y.ToString("0.#"));
        }
        foreach (var (element, panel) in ui)
        {
            if (element.gameObject.activeSelf && (panel == null || panel.activeSelf))
            {
                s.AppendLine(element switch
                {
                    Text text => element.gameObject.name + ": " + text.text.Replace("\n", "\\n"),
                    Button button => element.gameObject.name + (button.interactable ? " (button)" : " (button, not interactable)"),
                    Toggle toggle => element.gameObject.name + (toggle.isOn ? " (on)" : " (off)"),
                    _ => element.gameObject.name
                });
            }
        }
        return s.ToString();
    }

    static GameObject make(string name, bool active = true)
    {
        var o = new GameObject(name);
        o.SetActive(active);
        return o;
    }

    // Wires every UI field of the controller to a new element of its own name, shown or not.
    static void wire(MonoBehaviour controller, Func<string, bool> shown)
    {
        ui.Clear();
        foreach (var f in controller.GetType().GetFields().Where(f => typeof(Behaviour).IsAssignableFrom(f.FieldType)))
        {
            var o = make(f.Name, shown(f.Name));
            Behaviour element = f.FieldType == typeof(Image) ? o.AddComponent<Image>()
                : f.FieldType == typeof(Text) ? o.AddComponent<Text>()
                : f.FieldType == typeof(Button) ? o.AddComponent<Button>()
                : o.AddComponent<Toggle>();
            f.SetValue(controller, element);
            ui.Add((element, null));
        }
    }

    static void panel(Text text, Image image) => ui[ui.FindIndex(u => u.element == text)] = (text, image.gameObject);

    // Scene 0: panels hidden, lock images shown, level buttons 2 to 15 not interactable.
    static void buildMenu()
    {
        level = null;
        menu = make("MainMenu").AddComponent<MainMenuController>();
        wire(menu, name => name.StartsWith("lkImg") || name.StartsWith("btn") || name == "loadingText");
        foreach (var f in typeof(MainMenuController).GetFields().Where(f => f.FieldType == typeof(Button)))
        {
            ((Button)f.GetValue(menu)).interactable = false;
        }
        panel(menu.loadingText, menu.loadingImage);
    }

    // Scenes 1 to 15: the level's controller with its music, UI, five inactive balls, the coin, the
    // ground and two stones.
    static void buildLevel()
    {
        menu = null;
        var controller = make("GameController");
        controller.AddComponent<AudioSource>();
        level = controller.AddComponent<GameController>();
        wire(level, name => name.StartsWith("text") || name == "musicOnOffButton");
        panel(level.text1, level.img1);
        panel(level.text2, level.img2);
        level.ballIcons = new Image[5];
        level.ballSets = new GameObject[5];
        for (int i = 0; i < 5; i++)
        {
            level.ballIcons[i] = make("ballIcon" + (i + 1)).AddComponent<Image>();
            ui.Add((level.ballIcons[i], null));
            var ball = make("ball" + (i + 1), false);
            ball.AddComponent<Rigidbody>();
            ball.AddComponent<Halo>();
            ball.AddComponent<ParticleSystem>();
            ball.AddComponent<AudioSource>();
            ball.AddComponent<PlayerController>();
            level.ballSets[i] = ball;
        }
        level.cam = make("cam");
        make("coin").tag = "GoldCoin";
        make("ground").tag = "ground";
        foreach (var o in Engine.objects.Where(o => o.tag != "Untagged"))
        {
            o.AddComponent<Collider>();
        }
        stones = new[] { make("stone").AddComponent<StoneRotator>().transform, make("stoneReverse").AddComponent<StoneRotatorReverse>().transform };
    }
}
