/*
 * On each physics step this sizes the camera to a fixed width and keeps it 2 units ahead of the
 * player. It also slides the ground and four background tiles along with the player, then writes
 * distance, best, speed, force and height to the HUD texts. Start deletes the saved personal best
 * when the stored version is missing or older than versionNumber, then saves the current version.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraMovement : MonoBehaviour
{
  const int versionNumber = 2;

  public Transform player;
  public Transform ground;
  public Transform pole;
  public Text distanceText;
  public Text bestText;
  public Text velocityText;
  public Text forceText;
  public Text heightText;
  public Transform bg1;
  public Transform bg2;
  public Transform bg3;
  public Transform bg4;

  Player playerInfo;

  void Start() {
    playerInfo = player.GetComponent<Player>();

    if (!PlayerPrefs.HasKey("VersionNumber") || PlayerPrefs.GetInt("VersionNumber") < versionNumber) {
      PlayerPrefs.DeleteKey("PersonalBest");
    }

    PlayerPrefs.SetInt("VersionNumber", versionNumber);
  }

  void FixedUpdate() {
    // Orthographic size is half the view height. Using 3 / width * height keeps the half-width at
    // 3, so the view is always 6 units wide; at 1920x1080 the size is 1.6875.
    Camera.main.orthographicSize = 3.0f / Screen.width * Screen.height;

    Vector3 velocity = Vector3.zero;
    // velocity starts at zero on every step, so no damping state carries over from one step to the
    // next.
    transform.position = Vector3.SmoothDamp(transform.position, new Vector3(player.position.x + 2, player.position.y, transform.position.z), ref velocity, Time.fixedDeltaTime);

    ground.position = new Vector3(player.position.x, ground.position.y, ground.position.z);
    // Tiles are 5.12 units wide, and bg1 to bg4 sit at tile indices -1 to +2 around the player's
    // tile. For example, x = 12 gives index 2, so the tiles are at 5.12, 10.24, 15.36 and 20.48.
    bg1.position = new Vector3(((int)(player.position.x / 5.12f) - 1) * 5.12f, bg1.position.y, bg1.position.z);
    bg2.position = new Vector3(((int)(player.position.x / 5.12f)) * 5.12f, bg2.position.y, bg2.position.z);
    bg3.position = new Vector3(((int)(player.position.x / 5.12f) + 1) * 5.12f, bg3.position.y, bg3.position.z);
    bg4.position = new Vector3(((int)(player.position.x / 5.12f) + 2) * 5.12f, bg4.position.y, bg4.position.z);

    // Distance from the pole is scaled by 2.5, while speed and height below are scaled by 2.
    distanceText.text = string.Format("{0:0.00}", ((player.position.x - pole.position.x) * 2.5f)) + " m";
    
    if (PlayerPrefs.HasKey("PersonalBest")) {
      bestText.text = string.Format("{0:0.00}", (PlayerPrefs.GetFloat("PersonalBest"))) + " m";
    }
    else {
      bestText.text = "n/a";
    }

    velocityText.text = string.Format("{0:0.00}", Mathf.Abs(player.GetComponent<Rigidbody2D>().velocity.magnitude * 2)) + " m/s";
    forceText.text = string.Format("{0:0.00}", playerInfo.GetForce()) + " N";
    heightText.text = string.Format("{0:0.00}", (player.position.y * 2)) + " m"; 
  }
}
