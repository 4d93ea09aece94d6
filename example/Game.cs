// The start: does the engine's part for the game's scripts, and no more. It builds the scene in
// code, as the scene file would, then reads one command a line from standard input and runs
// frames, turning typed input into touches and button presses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the objects that Command and Show reach after the constructor has built the scene; panels
/// and controls are filled while it builds, keyed by name, and a later entry with a name already
/// used replaces the earlier one.
/// </summary>
public class Game
{
  public Player player;
  public CameraMovement cameraMovement;
  public BirdSpawner birdSpawner;
  public GameObject hatList;
  /// <summary>What `show` lists when it is up.</summary>
  public readonly Dictionary<string, GameObject> panels = new Dictionary<string, GameObject>();
  /// <summary>The scene's buttons and sliders, by the name of the Player method that they call.</summary>
  public readonly Dictionary<string, Component> controls = new Dictionary<string, Component>();

  /// <summary>
  /// Reads to the end of standard input, but stops early once Application.quitting fires; quit is
  /// only checked between lines, so the command that caused the quit still finishes.
  /// </summary>
  public static void Main()
  {
    var game = new Game();
    bool quit = false;
    Application.quitting += () => quit = true;
    string line;
    while (!quit && (line = Console.ReadLine()) != null)
      game.Command(line);
  }

  public Game()
  {
    // Emptying the scene and resetting the touch first means the objects made below are the only
    // ones that Frame runs.
    Engine.Clear();
    // The box is 1.2 high and centred at y 0.6, so its bottom sits at y 0, the top of the ground
    // box made below (centre -5, height 10).
    var athlete = Thing("Athlete", 0f, 0.6f, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(SpriteRenderer), typeof(Animator));
    athlete.GetComponent<BoxCollider2D>().size = new Vector2(0.4f, 1.2f);
    athlete.GetComponent<Rigidbody2D>().gravityScale = 0.5f;
    var animator = athlete.GetComponent<Animator>();
    // Each state passes to its named next state at its end, and one with no next state loops; at
    // 0.02 s a frame, vault lasts about 20 frames and jump about 10 before aim, which then holds.
    animator.AddState("run", 0.6f);
    animator.AddState("vault", 0.4f, "jump");
    animator.AddState("jump", 0.2f, "aim");
    animator.AddState("aim", 1f);
    animator.AddState("throw", 0.4f, "final");
    animator.AddState("final", 1f);
    player = athlete.AddComponent<Player>();
    player.head = Thing("Head", 0.05f, 1.35f, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
    player.hat = Thing("Hat", 0.05f, 1.5f, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
    player.hats = new[] { "Top hat", "Cap", "Crown", "Beanie" }.Select(n => new Sprite { name = n }).ToList();
    player.pole = Thing("Foul line", 12f, 0f).transform;
    var touchArea = Thing("Touch area", 0f, 0.6f, typeof(BoxCollider2D));
    // Layer 12 makes this the box that a Physics2D.Raycast with bit 12 set in its mask finds at a
    // touched point; being a trigger, it raises trigger messages instead of holding the athlete
    // up.
    touchArea.layer = 12;
    touchArea.GetComponent<BoxCollider2D>().isTrigger = true;
    // Centred on the athlete, the 1.2 by 1.8 box spans x -0.6 to 0.6 and y -0.3 to 1.5, a margin
    // around the 0.4 by 1.2 body.
    touchArea.GetComponent<BoxCollider2D>().size = new Vector2(1.2f, 1.8f);
    player.touchArea = touchArea.transform;
    player.runningSounds = Sounds("Step", 3);
    player.jumpingSounds = Sounds("Jump", 1);
    player.throwingSounds = Sounds("Throw", 1);
    player.hitSounds = Sounds("Hit", 1);

    // Made as a prefab, out of the scene, so it gets no physics or messages itself; only clones
    // made with Instantiate join the scene.
    var javelin = Engine.Prefab(new GameObject("Javelin", typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(SpriteRenderer), typeof(Javelin)));
    javelin.tag = "Javelin";
    javelin.GetComponent<BoxCollider2D>().isTrigger = true;
    javelin.GetComponent<BoxCollider2D>().size = new Vector2(1.2f, 0.1f);
    player.javelin = javelin;

    // The MainCamera tag is what Camera.main looks for; with the default size 5 on a 1280 by 720
    // screen the view is 10 high and about 17.8 wide, centred at x 2.
    var camera = Thing("Main Camera", 2f, 0.6f, typeof(Camera));
    camera.tag = "MainCamera";
    player.cameraMovement = cameraMovement = camera.AddComponent<CameraMovement>();
    cameraMovement.player = athlete.transform;
    cameraMovement.pole = player.pole;
    // Having no Rigidbody2D, the ground is what bodies stand on; its top is y 0 and it spans x
    // -100 to 100.
    var ground = Thing("Ground", 0f, -5f, typeof(BoxCollider2D));
    ground.tag = "Ground";
    ground.GetComponent<BoxCollider2D>().size = new Vector2(200f, 10f);
    cameraMovement.ground = ground.transform;
    cameraMovement.bg1 = Thing("Background 1", 0f, 1.5f).transform;
    cameraMovement.bg2 = Thing("Background 2", 0f, 1.5f).transform;
    cameraMovement.bg3 = Thing("Background 3", 0f, 1.5f).transform;
    cameraMovement.bg4 = Thing("Background 4", 0f, 1.5f).transform;

    // Only the menu starts up; every panel is registered by name, which is how Show lists the ones
    // that are up.
    player.menu = Panel("menu", true);
    player.hud = Panel("hud", false);
    cameraMovement.distanceText = Ui<Text>("Distance");
    cameraMovement.bestText = Ui<Text>("Best");
    cameraMovement.velocityText = Ui<Text>("Velocity");
    cameraMovement.forceText = Ui<Text>("Force");
    cameraMovement.heightText = Ui<Text>("Height");
    player.disqualifiedImage = Panel("disqualified", false);
    player.personalBestImage = Panel("personal best", false);
    // As a child of the panel, this text is what Show prints beside the panel's name.
    Ui<Text>("Personal best text", player.personalBestImage);
    player.wellThrownImage = Panel("well thrown", false);
    Ui<Text>("Well thrown text", player.wellThrownImage);
    player.customize = Panel("customize", false);
    player.colorsPanel = Ui<Image>("Colours").gameObject;
    player.hatsPanel = Ui<Image>("Hats").gameObject;
    // Hidden so the customize screen opens on the colours tab, which is what Show reports while
    // colorsPanel is active.
    player.hatsPanel.SetActive(false);
    player.panelUnderline = Ui<Image>("Panel underline").gameObject;
    player.colorsUnderline = Ui<Image>("Colours underline");
    player.sampleImage = Ui<Image>("Sample");
    player.hatList = hatList = Ui<Image>("Hat list").gameObject;
    // Show finds these three by the same names under hatList.
    foreach (var name in new[] { "LeftHat", "CurrentHat", "RightHat" })
      Ui<Image>(name, hatList);
    // The number is the control's place: sliders go at x 0, 100 and 200 on a row at y -100, away
    // from the buttons at y 0.
    player.redSlider = Control<Slider>("Red", 0);
    player.greenSlider = Control<Slider>("Green", 1);
    player.blueSlider = Control<Slider>("Blue", 2);
    // Each name must be a public Player method, since Command looks the method up by the control's
    // name; button i sits at x 100·i, so Exit is at (500, 0).
    var buttons = new[] { "Play", "ResetAll", "Achievements", "Leaderboards", "ResetPersonalBest", "Exit", "OpenCustomize",
      "CloseCustomize", "ShowColors", "ShowHats", "IncrementHat", "DecrementHat", "HairColor", "SkinColor", "ShirtColor",
      "ShortsColor", "ShoeColor", "JavelinColor" };
    for (int i = 0; i < buttons.Length; i++)
      Control<Button>(buttons[i], i);

    var newHatPanel = Panel("new hat", false);
    var easeIn = newHatPanel.AddComponent<EaseIn>();
    easeIn.lifeTime = 3f;
    easeIn.startPosition = new Vector2(0f, 300f);
    var bird = Engine.Prefab(new GameObject("Bird", typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(SpriteRenderer), typeof(Animator), typeof(Bird)));
    // With gravity off a bird clone keeps the velocity it is given, and its trigger box raises
    // trigger messages instead of standing on the ground.
    bird.GetComponent<Rigidbody2D>().gravityScale = 0f;
    bird.GetComponent<BoxCollider2D>().isTrigger = true;
    bird.GetComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.4f);
    bird.GetComponent<Animator>().AddState("fly", 0.5f);
    // Set on the prefab, so each clone, copied field by field by Instantiate, starts in the
    // looping fly state.
    bird.GetComponent<Animator>().Play("fly");
    bird.GetComponent<Bird>().featherExplosion = Engine.Prefab(new GameObject("Feathers"));
    birdSpawner = new GameObject("Bird spawner").AddComponent<BirdSpawner>();
    birdSpawner.bird = bird;
    birdSpawner.spawnTime = 0.5f;
    birdSpawner.amount = 12;
    birdSpawner.birdSounds = Sounds("Tweet", 2);
    birdSpawner.newHatPanel = newHatPanel;
    birdSpawner.hatImage = Ui<Image>("New hat image", newHatPanel);
    birdSpawner.player = player;
    // Runs Start on every live behaviour and one first frame before any command; Awake ran as each
    // component was added to an active object in the scene.
    Engine.Frame();
  }

  static GameObject Thing(string name, float x, float y, params Type[] types)
  {
    var gameObject = new GameObject(name, types);
    gameObject.transform.position = new Vector3(x, y, 0f);
    return gameObject;
  }

  /// <summary>
  /// Numbers the objects from 1, so Sounds("Step", 3) gives Step 1, Step 2 and Step 3; a count of 0
  /// gives an empty list.
  /// </summary>
  static List<AudioSource> Sounds(string name, int count) =>
    Enumerable.Range(1, count).Select(i => new GameObject(name + " " + i, typeof(AudioSource)).GetComponent<AudioSource>()).ToList();

  /// <summary>
  /// The RectTransform marks the object as UI; with no parent it is left at the root.
  /// </summary>
  static T Ui<T>(string name, GameObject parent = null) where T : Component
  {
    var gameObject = new GameObject(name, typeof(RectTransform), typeof(T));
    gameObject.transform.SetParent(parent?.transform, false);
    return gameObject.GetComponent<T>();
  }

  GameObject Panel(string name, bool active)
  {
    var panel = new GameObject(name, typeof(RectTransform));
    panel.SetActive(active);
    return panels[name] = panel;
  }

  /// <summary>A button or slider, each at its own place so that an underline moved to it shows which.</summary>
  T Control<T>(string name, int place) where T : Component
  {
    var control = Ui<T>(name);
    control.transform.position = new Vector3(100f * place, typeof(T) == typeof(Slider) ? -100f : 0f, 0f);
    // This name is the key that click looks up.
    controls[name] = control;
    return control;
  }

  /// <summary>Runs one typed command: each runs one frame, but `wait N` runs N and `show` none.</summary>
  public void Command(string line)
  {
    // Runs of spaces give no empty words, so a blank line has no first word and returns below
    // without a frame.
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // Every word after the first becomes a number or NaN: "down 640 360" gives [640, 360], and
    // "click Red 0.5" gives [NaN, 0.5], which is why a slider reads numbers[1].
    var numbers = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : float.NaN).ToArray();
    bool point = numbers.Length == 2 && !numbers.Any(float.IsNaN);
    switch (words.FirstOrDefault())
    {
      case null:
        return;
      case "down" when point:
      case "move" when point:
        // down holds the touch, while move keeps whatever hold there was, so it drags while held
        // and only moves the pointer otherwise; Input.Set counts a press only when a hold begins.
        Input.Set(new Vector3(numbers[0], numbers[1], 0f), words[0] == "down" || Input.GetMouseButton(0));
        break;
      case "up" when words.Length == 1:
        // The touch ends where it last was.
        Input.Set(Input.mousePosition, false);
        break;
      case "key" when words.Length == 2 && Enum.TryParse(words[1], out KeyCode key) && key != KeyCode.None:
        Input.Press(key);
        break;
      // Returns past the closing Frame so that wait N runs exactly N frames, and wait 0 runs none.
      case "wait" when words.Length == 2 && int.TryParse(words[1], out int frames) && frames >= 0:
        for (int i = 0; i < frames; i++)
          Engine.Frame();
        return;
      case "click" when words.Length >= 2 && controls.TryGetValue(words[1], out var control):
        var method = typeof(Player).GetMethod(words[1]);
        if (control is Slider slider)
        {
          // A slider needs its value as the third word, as in click Red 0.5, which sets the slider
          // and passes the value; a button's method gets the Button itself if it takes one
          // argument, else nothing.
          if (numbers.Length != 2 || float.IsNaN(numbers[1]))
            goto default;
          method.Invoke(player, new object[] { slider.value = numbers[1] });
        }
        else
          method.Invoke(player, method.GetParameters().Length == 1 ? new object[] { control } : null);
        break;
      case "show" when words.Length == 1:
        Show();
        return;
      default:
        // A bad command runs no frame.
        Console.WriteLine("unknown command or bad value: " + line.Trim());
        return;
    }
    // Every command that breaks out of the switch runs exactly one frame here.
    Engine.Frame();
  }

  void Show()
  {
    var c = cameraMovement;
    Console.WriteLine($"distance {c.distanceText.text} | best {c.bestText.text} | velocity {c.velocityText.text} | force {c.forceText.text} | height {c.heightText.text}");
    // A panel that is up is listed with the text of the first Text under it, even an empty one, or
    // failing a Text, the name of the first Image's sprite; with neither, its name stands alone.
    var up = panels.Where(p => p.Value.activeSelf).Select(p => p.Key +
      ((p.Value.GetComponentInChildren<Text>()?.text ?? p.Value.GetComponentInChildren<Image>()?.sprite?.name) is string s ? " (" + s + ")" : ""));
    Console.WriteLine("up: " + string.Join(", ", up));
    if (player.customize.activeSelf)
      Console.WriteLine($"customize: {(player.colorsPanel.activeSelf ? "colours" : "hats")} tab | sliders: red {player.redSlider.value:0.00} green {player.greenSlider.value:0.00} blue {player.blueSlider.value:0.00}");
    var list = new[] { "LeftHat", "CurrentHat", "RightHat" }.Select(n => hatList.transform.Find(n).GetComponent<Image>().sprite?.name);
    // The three slots read left < current > right, as in "Cap < Crown > Beanie"; an empty slot
    // prints as nothing.
    Console.WriteLine($"hat: {player.hat.sprite?.name ?? "none"} | hat list{(hatList.activeSelf ? "" : " (hidden)")}: {string.Join(" < ", list.Take(2))} > {list.Last()}");
    // Pixels from the bottom left: with the athlete at (0, 0.6) and the camera at (2, 0.6), this
    // gives about (496, 360).
    Vector3 screen = Camera.main.WorldToScreenPoint(player.transform.position);
    Console.WriteLine($"athlete at screen ({screen.x:0}, {screen.y:0})");
  }
}
