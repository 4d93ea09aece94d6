/*
 * Drives a bird that drifts sideways every frame until an object tagged "Javelin" enters its
 * trigger. On that hit it sticks to the javelin, keeps the rotation offset it had at impact, stops
 * its animation and turns off its collider. It then plays one random sound and asks the player for
 * a hat, which is shown in a panel if one comes back. Init resets all of this so the same object
 * can be moved and reused.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Bird : MonoBehaviour
{
  public Player player;
  public GameObject featherExplosion;
  public GameObject newHatPanel;
  public Image hatImage;
  public List<AudioSource> birdSounds;

  Vector3 movement;
  GameObject target;
  float angle;

  /// <summary>
  /// Speed is 0.01 to 0.04 units per frame, with an even chance of either direction. scale.x is -1
  /// when moving right, so the sprite faces the way it travels. Clearing target and re-enabling the
  /// collider lets a reused bird be hit again.
  /// </summary>
  public void Init() {
    movement.x = Random.Range(0.01f, 0.04f);
    if (Random.value < 0.5f) {
      movement.x *= -1;
    }

    Vector3 scale = transform.localScale;
    scale.x = 1;
    if (movement.x > 0) {
      scale.x = -1;
    }

    transform.localScale = scale;

    target = null;
    GetComponent<Animator>().speed = 1;
    GetComponent<Collider2D>().enabled = true;
    transform.rotation = Quaternion.identity;
  }

  void Start() {
    Init();
  }

  void Update () {
    if (target) {
      transform.position = target.transform.position;
      // The offset angle from the hit is applied on top of the javelin's rotation, so the bird
      // turns with it.
      transform.rotation = target.transform.rotation * Quaternion.AngleAxis(angle, Vector3.forward);
    }
    else {
      transform.position += movement;
    }
  }

  void OnTriggerEnter2D(Collider2D other) {
    if (other.tag == "Javelin") {
      GameObject feather = GameObject.Instantiate(featherExplosion, Vector3.zero, Quaternion.identity) as GameObject;
      feather.transform.SetParent(transform, false);
      Destroy(feather, 1.0f);

      target = other.gameObject;
      GetComponent<Animator>().speed = 0;

      // The offset is the difference between the two body angles; a bird at 10 degrees and a
      // javelin at 30 gives -20.
      angle = GetComponent<Rigidbody2D>().rotation - target.GetComponent<Rigidbody2D>().rotation;

      // With the collider off, the bird can't be hit a second time.
      GetComponent<Collider2D>().enabled = false;

      if (birdSounds.Count > 0) {
        birdSounds[Random.Range(0, birdSounds.Count)].Play();
      }

      // The panel only opens when a sprite is returned.
      Sprite hat = player.RollNewHat();
      if (hat) {
        hatImage.sprite = hat;
        newHatPanel.SetActive(true);
        newHatPanel.GetComponent<EaseIn>().Begin();
      }
    }
  }
}
