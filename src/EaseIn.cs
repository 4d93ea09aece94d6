/*
 * Slides a UI element from startPosition to the anchored position it had at Awake. It holds there,
 * slides back during the last second of lifeTime, and then deactivates. Begin restarts the cycle.
 */
using UnityEngine;

public class EaseIn : MonoBehaviour
{
  public float lifeTime;
  public Vector2 startPosition;
  Vector2 endPosition;

  RectTransform rectTransform;
  float timer;

  void Awake() {
    rectTransform = GetComponent<RectTransform>();
    endPosition = rectTransform.anchoredPosition;
  }

  void Update () {
    timer += Time.deltaTime;

    // Nested SmoothStep clamps timer to 0..1, so the slide-in takes one second; timer 0.5 gives
    // 0.5.
    rectTransform.anchoredPosition = Vector3.Lerp(startPosition, endPosition, Mathf.SmoothStep(0, 1, Mathf.SmoothStep(0, 1, timer)));

    if (timer > lifeTime) {
      gameObject.SetActive(false);
    }
    else if (timer > lifeTime - 1) {
      rectTransform.anchoredPosition = Vector3.Lerp(endPosition, startPosition, Mathf.SmoothStep(0, 1, Mathf.SmoothStep(0, 1, timer - (lifeTime - 1))));
    }
  }

  public void Begin() {
    rectTransform.anchoredPosition = startPosition;
    timer = 0;
  }
}
