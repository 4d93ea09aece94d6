// Stand-in for the Unity engine's objects and frame loop (not Unity): only what the game's scripts
// call. Engine is the driver that the example uses in place of the player and the scene file.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
  public class Object
  {
    internal bool destroyed;
    public virtual string name { get; set; }

    public static implicit operator bool(Object o) => o is not null && !o.destroyed;

    /// <summary>Clones a GameObject with its components (fields copied as they are) into the scene.</summary>
    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
    {
      // Only a GameObject can be passed and its children are not copied, since each clone's
      // transform starts with none; Unity also clones components and whole hierarchies.
      var source = (GameObject)original;
      var clone = (GameObject)source.MemberwiseClone();
      clone.name = source.name + "(Clone)";
      clone.components = source.components.Select(c => c.CloneFor(clone)).ToList();
      clone.transform = (Transform)clone.components[0];
      clone.transform.position = position;
      clone.transform.rotation = rotation;
      Engine.scene.Add(clone);
      clone.Wake();
      return clone;
    }

    /// <summary>
    /// Destroying a component only marks it and leaves it on its object; Unity removes the
    /// component.
    /// </summary>
    public static void Destroy(Object obj, float t = 0f) => Engine.destroys.Add((Engine.time + t, obj));
  }

  public class GameObject : Object
  {
    public string tag = "Untagged";
    public int layer;
    public bool activeSelf { get; private set; } = true;
    public Transform transform;
    internal List<Component> components = new List<Component>();

    /// <summary>A RectTransform among the types makes this a UI object.</summary>
    public GameObject(string name, params Type[] types)
    {
      this.name = name;
      AddComponent(types.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
      transform = (Transform)components[0];
      Engine.scene.Add(this);
      foreach (var type in types.Where(t => t != typeof(RectTransform)))
        AddComponent(type);
    }

    /// <summary>
    /// No OnEnable or OnDisable is sent here; Unity sends them to enabled behaviours when the
    /// object is switched on or off.
    /// </summary>
    public void SetActive(bool value)
    {
      activeSelf = value;
      Wake();
    }

    public Component AddComponent(Type type)
    {
      var component = (Component)Activator.CreateInstance(type);
      component.gameObject = this;
      components.Add(component);
      Wake();
      return component;
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();

    /// <summary>
    /// Inactive children are searched too; Unity skips them unless includeInactive is true.
    /// </summary>
    public T GetComponentInChildren<T>() where T : class =>
      GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);

    /// <summary>Awake, once, for each behaviour of an active object in the scene.</summary>
    internal void Wake()
    {
      if (!activeSelf || !Engine.scene.Contains(this))
        return;
      foreach (var b in components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList())
      {
        b.awoken = true;
        Engine.Send(b, "Awake");
      }
    }
  }

  public class Component : Object
  {
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public override string name { get => gameObject.name; set => gameObject.name = value; }
    public string tag { get => gameObject.tag; set => gameObject.tag = value; }
    public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();

    internal virtual Component CloneFor(GameObject owner)
    {
      var clone = (Component)MemberwiseClone();
      clone.gameObject = owner;
      return clone;
    }
  }

  public class Behaviour : Component
  {
    public bool enabled = true;
    internal bool Live => enabled && gameObject.activeSelf && !gameObject.destroyed;
  }

  public class MonoBehaviour : Behaviour
  {
    internal bool awoken, started;

    internal override Component CloneFor(GameObject owner)
    {
      var clone = (MonoBehaviour)base.CloneFor(owner);
      clone.awoken = clone.started = false;
      return clone;
    }
  }

  public class Transform : Component
  {
    public Vector3 position;
    public Quaternion rotation = Quaternion.identity;
    public Vector3 localScale = new Vector3(1f, 1f, 1f);
    internal Transform parent;
    internal List<Transform> children = new List<Transform>();

    /// <summary>
    /// worldPositionStays is ignored and a child's position stays a world position; in Unity a
    /// child moves with its parent.
    /// </summary>
    public void SetParent(Transform newParent, bool worldPositionStays)
    {
      parent?.children.Remove(this);
      parent = newParent;
      newParent?.children.Add(this);
    }

    public Transform Find(string childName) => children.FirstOrDefault(c => c.name == childName);

    internal override Component CloneFor(GameObject owner)
    {
      var clone = (Transform)base.CloneFor(owner);
      clone.parent = null;
      clone.children = new List<Transform>();
      return clone;
    }
  }

  public class RectTransform : Transform
  {
    public Vector2 anchoredPosition;
  }

  public static class Time
  {
    /// <summary>
    /// Fixed at 0.02 s here; in Unity deltaTime is the measured length of the last frame.
    /// </summary>
    public static float deltaTime => 0.02f;
    public static float fixedDeltaTime => 0.02f;
  }

  public static class Application
  {
    public static event Action quitting;
    public static void Quit() => quitting?.Invoke();
  }

  /// <summary>The engine's part: the scene, one frame at a time, and the player's input.</summary>
  public static class Engine
  {
    internal static List<GameObject> scene = new List<GameObject>();
    internal static List<(float due, Object obj)> destroys = new List<(float, Object)>();
    internal static float time;
    static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

    /// <summary>Starts an empty scene.</summary>
    public static void Clear()
    {
      scene.Clear();
      destroys.Clear();
      Physics2D.contacts.Clear();
      Input.Set(Vector3.zero, false);
    }

    /// <summary>Takes an object out of the scene, as a prefab asset: only its clones get messages.</summary>
    public static GameObject Prefab(GameObject gameObject)
    {
      scene.Remove(gameObject);
      return gameObject;
    }

    public static void Frame()
    {
      foreach (var b in Live<MonoBehaviour>().Where(b => !b.started))
      {
        b.started = true;
        Send(b, "Start");
      }
      Broadcast("FixedUpdate");
      Physics2D.Step();
      Broadcast("Update");
      foreach (var animator in Live<Animator>())
        animator.Advance(Time.deltaTime);
      time += Time.deltaTime;
      foreach (var d in destroys.Where(d => d.due <= time).ToList())
      {
        destroys.Remove(d);
        d.obj.destroyed = true;
        scene.Remove(d.obj as GameObject);
      }
      Input.EndFrame();
    }

    public static List<T> FindObjectsOfType<T>() where T : class =>
      scene.Where(g => g.activeSelf).SelectMany(g => g.components.OfType<T>()).ToList();

    internal static List<T> Live<T>() where T : Behaviour => FindObjectsOfType<T>().Where(b => b.enabled).ToList();

    static void Broadcast(string message)
    {
      foreach (var b in Live<MonoBehaviour>())
        if (b.Live)
          Send(b, message);
    }

    internal static void Send(GameObject target, string message, object argument)
    {
      foreach (var b in target.components.OfType<MonoBehaviour>().ToList())
        Send(b, message, argument);
    }

    internal static void Send(MonoBehaviour b, string message, params object[] arguments)
    {
      var key = (b.GetType(), message);
      if (!messages.TryGetValue(key, out var method))
        messages[key] = method = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
      try
      {
        method?.Invoke(b, arguments.Length == 0 ? null : arguments);
      }
      catch (TargetInvocationException e)
      {
        ExceptionDispatchInfo.Capture(e.InnerException).Throw();
      }
    }
  }
}
