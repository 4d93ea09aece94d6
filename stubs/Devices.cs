// Stand-in for Unity's input, screen, camera, drawing, sound, animation and storage (not Unity):
// nothing is drawn or heard; the animator plays named states with lengths; PlayerPrefs is a file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
  public enum KeyCode { None, Escape }

  public static class Input
  {
    public static Vector3 mousePosition { get; private set; }
    static bool held, pressed;
    static KeyCode key;

    /// <summary>
    /// The button number is ignored here; Unity tracks each mouse button apart.
    /// </summary>
    public static bool GetMouseButtonDown(int button) => pressed;
    public static bool GetMouseButton(int button) => held;
    public static bool GetKeyDown(KeyCode k) => key == k;

    /// <summary>The touch for the next frame: pixels from the bottom left, and whether it is held.</summary>
    public static void Set(Vector3 position, bool touching)
    {
      pressed = touching && !held;
      held = touching;
      mousePosition = position;
    }

    public static void Press(KeyCode k) => key = k;

    internal static void EndFrame()
    {
      pressed = false;
      key = KeyCode.None;
    }
  }

  public static class Screen
  {
    public static int width { get; private set; } = 1280;
    public static int height { get; private set; } = 720;

    public static void SetResolution(int width, int height, bool fullscreen)
    {
      Screen.width = width;
      Screen.height = height;
    }
  }

  /// <summary>Orthographic, centred on its position; the view is 2·size high.</summary>
  public class Camera : Behaviour
  {
    public float orthographicSize = 5f;
    public static Camera main => Engine.FindObjectsOfType<Camera>().FirstOrDefault(c => c.tag == "MainCamera");
    Vector2 view => new Vector2(2f * orthographicSize * Screen.width / Screen.height, 2f * orthographicSize);

    public Vector3 ViewportToWorldPoint(Vector3 p) => new Vector3(
      transform.position.x + (p.x - 0.5f) * view.x, transform.position.y + (p.y - 0.5f) * view.y, transform.position.z + p.z);

    public Vector3 WorldToViewportPoint(Vector3 p) => new Vector3(
      (p.x - transform.position.x) / view.x + 0.5f, (p.y - transform.position.y) / view.y + 0.5f, p.z - transform.position.z);

    public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(new Vector3(p.x / Screen.width, p.y / Screen.height, p.z));

    public Vector3 WorldToScreenPoint(Vector3 p)
    {
      Vector3 v = WorldToViewportPoint(p);
      return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
    }
  }

  public class Sprite : Object { }

  public class Material
  {
    public Color color = new Color(1f, 1f, 1f);
    readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

    public Material(Material source = null)
    {
      if (source == null)
        return;
      color = source.color;
      colors = new Dictionary<string, Color>(source.colors);
    }

    public void SetColor(string name, Color value) => colors[name] = value;
    public Color GetColor(string name) => colors.GetValueOrDefault(name);
  }

  public class Renderer : Component
  {
    Material shared;
    bool own;

    /// <summary>This renderer's own material, copied from the shared one on first use.</summary>
    public Material material
    {
      get
      {
        if (!own)
          shared = new Material(shared);
        own = true;
        return shared;
      }
      set
      {
        shared = value;
        own = true;
      }
    }

    /// <summary>
    /// Here visible means the transform's position lies within the main camera's view; in Unity
    /// isVisible is true while any camera renders the renderer's bounds.
    /// </summary>
    public bool isVisible
    {
      get
      {
        Vector3 v = Camera.main.WorldToViewportPoint(transform.position);
        return v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f;
      }
    }

    internal override Component CloneFor(GameObject owner)
    {
      var clone = (Renderer)base.CloneFor(owner);
      clone.own = false;
      return clone;
    }
  }

  public class SpriteRenderer : Renderer
  {
    public Sprite sprite;
  }

  /// <summary>The speaker: plays nothing.</summary>
  public class AudioSource : Behaviour
  {
    public float volume = 1f;
    public void Play() { }
  }

  public struct AnimatorStateInfo
  {
    internal string state;
    public float normalizedTime;
    public bool IsName(string name) => name == state;
  }

  /// <summary>Plays the states that a controller asset would hold: each has a length in seconds and
  /// the state it passes to at its end (none: it loops).</summary>
  public class Animator : Behaviour
  {
    public float speed = 1f;
    Dictionary<string, (float length, string next)> states = new Dictionary<string, (float, string)>();
    AnimatorStateInfo current;

    public void AddState(string name, float length, string next = null) => states[name] = (length, next);

    public void Play(string stateName)
    {
      if (!current.IsName(stateName))
        Play(stateName, 0, 0f);
    }

    public void Play(string stateName, int layer, float normalizedTime) =>
      current = new AnimatorStateInfo { state = stateName, normalizedTime = normalizedTime };

    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => current;

    internal void Advance(float dt)
    {
      if (current.state == null)
        return;
      // A state that was never added throws here on the next frame; Unity does not throw when Play
      // names an unknown state.
      var (length, next) = states[current.state];
      current.normalizedTime += dt * speed / length;
      if (current.normalizedTime >= 1f && next != null)
        Play(next, 0, 0f);
    }
  }

  /// <summary>Kept in the file that PLAYERPREFS_FILE names, else player.prefs in the working folder.</summary>
  public static class PlayerPrefs
  {
    static readonly string path = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "player.prefs";
    static readonly Dictionary<string, string> values = File.Exists(path)
      ? File.ReadAllLines(path).Select(line => line.Split('\t')).ToDictionary(p => p[0], p => p[1])
      : new Dictionary<string, string>();

    public static bool HasKey(string key) => values.ContainsKey(key);
    public static int GetInt(string key) => int.TryParse(values.GetValueOrDefault(key), out int v) ? v : 0;
    public static float GetFloat(string key) =>
      float.TryParse(values.GetValueOrDefault(key), NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : 0f;
    public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
    public static void SetFloat(string key, float value) => Set(key, value.ToString("R", CultureInfo.InvariantCulture));

    public static void DeleteKey(string key)
    {
      values.Remove(key);
      Save();
    }

    public static void DeleteAll()
    {
      values.Clear();
      Save();
    }

    static void Set(string key, string value)
    {
      values[key] = value;
      Save();
    }

    /// <summary>
    /// Every change is written to the file at once; Unity keeps changes in memory until
    /// PlayerPrefs.Save or a normal quit.
    /// </summary>
    static void Save() => File.WriteAllLines(path, values.Select(p => p.Key + "\t" + p.Value));
  }
}

namespace UnityEngine.UI
{
  public class Text : Component { public string text = ""; }
  public class Image : Component { public Sprite sprite; public Material material; }
  /// <summary>
  /// Setting value here neither clamps it nor runs a callback; in Unity the slider clamps to its
  /// range and fires onValueChanged.
  /// </summary>
  public class Slider : Component { public float value; }
  public class Button : Component { }
}
