/*
 * Every spawnTime seconds this picks a spawn point in viewport units, mostly just outside the
 * view. Until amount birds exist it instantiates a new one there. After that it moves the first
 * bird that isn't rendered to the new point and calls Init on it. Start first copies the shared
 * references onto the prefab's Bird component.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class BirdSpawner : MonoBehaviour
{
  public List<AudioSource> birdSounds;
  public GameObject bird;
  public float spawnTime;
  public int amount;
  public GameObject newHatPanel;
  public Image hatImage;
  public Player player;

  float timer;
  List<GameObject> birds = new List<GameObject>();

  void Start() {
    // These are set on the prefab before any Instantiate, so each copy carries the same
    // references.
    bird.GetComponent<Bird>().birdSounds = birdSounds;
    bird.GetComponent<Bird>().player = player;
    bird.GetComponent<Bird>().newHatPanel = newHatPanel;
    bird.GetComponent<Bird>().hatImage = hatImage;
  }

  void Update () {
    timer += Time.deltaTime;

    if (timer > spawnTime) {
      timer = 0;
      float y = Random.Range(-1.0f, 2.0f);
      // If this height maps to world y of 2 or less, y is drawn once more from 0.9 to 3, and that
      // new value isn't checked again.
      if (Camera.main.ViewportToWorldPoint(new Vector3(0, y, 0)).y <= 2) {
        y = Random.Range(0.9f, 3.0f);
      }

      float x = 0;
      // When y is within the view, x is placed just past the right edge (1 to 1.5) or the left
      // edge (-0.5 to 0). Otherwise any x from -1 to 2 already lies above or below the view.
      if (y >= 0 && y <= 1) {
        x = Random.Range(1.0f, 1.5f);
        if (Random.Range(0, 2) == 0) {
          x = Random.Range(0, -0.5f);
        }
      }
      else {
        x = Random.Range(-1.0f, 2.0f);
      }

      Vector3 worldPos = Camera.main.ViewportToWorldPoint(new Vector3(x, y, 0));
      Vector3 position = new Vector3(worldPos.x, worldPos.y, 0);

      // Once the pool is full, at most one bird is reused per tick. A destroyed entry is dropped
      // instead, and nothing spawns on that tick. If every bird is visible, nothing spawns either.
      if (birds.Count >= amount) {
        for (int i = 0; i < birds.Count; i++) {
          if (birds[i]) {
            if (!birds[i].GetComponent<Renderer>().isVisible) {
              birds[i].transform.position = position;
              birds[i].GetComponent<Bird>().Init();
              break;
            }
          }
          else {
            birds.RemoveAt(i);
            break;
          }
        }
      }
      else {
        birds.Add(GameObject.Instantiate(bird, position, Quaternion.identity) as GameObject);
      }
    }
  }
}
