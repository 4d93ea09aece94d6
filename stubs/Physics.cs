// Stand-in for Unity's 2D physics (not Unity): gravity, forces and impulses, axis-aligned boxes,
// bodies standing on colliders that have no body, collision and trigger messages, and the point
// raycast on layers. No friction, no rotation from contacts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
  public enum ForceMode2D { Force, Impulse }

  public class Rigidbody2D : Component
  {
    public Vector2 velocity;
    public float angularVelocity, gravityScale = 1f, mass = 1f;

    /// <summary>Degrees about z, kept in the transform.</summary>
    public float rotation
    {
      get => 2f * Mathf.Atan2(transform.rotation.z, transform.rotation.w) * Mathf.Rad2Deg;
      set => transform.rotation = Quaternion.Euler(0f, 0f, value);
    }

    public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
      velocity += force * ((mode == ForceMode2D.Force ? Time.fixedDeltaTime : 1f) / mass);
  }

  public class Collider2D : Behaviour
  {
    public bool isTrigger;
    public Vector2 offset;
  }

  public class BoxCollider2D : Collider2D
  {
    public Vector2 size = new Vector2(1f, 1f);
    internal Vector2 center => (Vector2)transform.position + offset;

    internal bool Touches(BoxCollider2D other) =>
      Math.Abs(center.x - other.center.x) <= (size.x + other.size.x) / 2f + 1e-4f &&
      Math.Abs(center.y - other.center.y) <= (size.y + other.size.y) / 2f + 1e-4f;

    internal bool Contains(Vector2 point) =>
      Math.Abs(point.x - center.x) <= size.x / 2f && Math.Abs(point.y - center.y) <= size.y / 2f;
  }

  public class Collision2D
  {
    public GameObject gameObject;
  }

  public struct RaycastHit2D
  {
    public Collider2D collider;
    public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
  }

  public static class Physics2D
  {
    public static Vector2 gravity = new Vector2(0f, -9.81f);
    internal static HashSet<(BoxCollider2D, BoxCollider2D)> contacts = new HashSet<(BoxCollider2D, BoxCollider2D)>();

    /// <summary>The collider on a layer in the mask that contains the point (direction and distance unused).</summary>
    public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) => new RaycastHit2D
    {
      collider = Engine.Live<BoxCollider2D>().FirstOrDefault(c => (layerMask & 1 << c.gameObject.layer) != 0 && c.Contains(origin))
    };

    internal static void Step()
    {
      float dt = Time.fixedDeltaTime;
      foreach (var body in Engine.FindObjectsOfType<Rigidbody2D>())
      {
        body.velocity += gravity * (body.gravityScale * dt);
        body.transform.position += (Vector3)(body.velocity * dt);
      }

      var colliders = Engine.Live<BoxCollider2D>();
      var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
      for (int i = 0; i < colliders.Count; i++)
        for (int j = i + 1; j < colliders.Count; j++)
        {
          BoxCollider2D a = colliders[i], b = colliders[j];
          Rigidbody2D bodyA = a.GetComponent<Rigidbody2D>(), bodyB = b.GetComponent<Rigidbody2D>();
          if (a.gameObject == b.gameObject || (bodyA == null && bodyB == null) || !a.Live || !b.Live || !a.Touches(b))
            continue;
          bool trigger = a.isTrigger || b.isTrigger, was = contacts.Contains((a, b));
          // Two bodies that touch get collision messages but are not pushed apart here; Unity
          // separates them.
          if (!trigger && (bodyA == null || bodyB == null))
            StandOn(bodyA == null ? b : a, bodyA == null ? a : b);
          now.Add((a, b));
          if (trigger && !was)
          {
            Engine.Send(a.gameObject, "OnTriggerEnter2D", b);
            Engine.Send(b.gameObject, "OnTriggerEnter2D", a);
          }
          else if (!trigger)
            Collide(a, b, was ? "OnCollisionStay2D" : "OnCollisionEnter2D");
        }
      // Exits are sent only for collisions; OnTriggerStay2D and OnTriggerExit2D are never sent
      // here, while Unity sends both.
      foreach (var (a, b) in contacts.Where(p => !now.Contains(p) && !p.Item1.isTrigger && !p.Item2.isTrigger))
        Collide(a, b, "OnCollisionExit2D");
      contacts = now;
    }

    /// <summary>Puts the body's box on top of the ground's box and stops its fall.</summary>
    static void StandOn(BoxCollider2D body, BoxCollider2D ground)
    {
      float top = ground.center.y + ground.size.y / 2f, bottom = body.center.y - body.size.y / 2f;
      body.transform.position += new Vector3(0f, top - bottom, 0f);
      var rigidbody = body.GetComponent<Rigidbody2D>();
      if (rigidbody.velocity.y < 0f)
        rigidbody.velocity = new Vector2(rigidbody.velocity.x, 0f);
    }

    static void Collide(BoxCollider2D a, BoxCollider2D b, string message)
    {
      Engine.Send(a.gameObject, message, new Collision2D { gameObject = b.gameObject });
      Engine.Send(b.gameObject, message, new Collision2D { gameObject = a.gameObject });
    }
  }
}
