/*
 * Tracks a thrown javelin each frame. While it is airborne, the body turns to face its velocity.
 * On the first frame its y reaches zero or below, it freezes in place and scores the throw. It
 * then updates the saved best, shows a HUD badge and reports to Social if the player is logged in.
 * Finally it plays a random hit sound and disables its collider.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Javelin : MonoBehaviour {
    public Player player;
    public Transform pole;
    public GameObject personalBestImage;
    public GameObject wellThrownImage;
    public GameObject hud;
    public List<AudioSource> hitSounds;
    
    Rigidbody2D rigidbody;
    /// <summary>
    /// Set to true on landing so the scoring runs only once per javelin.
    /// </summary>
    bool inGround = false;
    
    // Use this for initialization
    void Start () {
        rigidbody = GetComponent<Rigidbody2D>();
    }
    
    // Update is called once per frame
    void Update () {
        if (!inGround){
            if (transform.position.y <= 0){
                rigidbody.angularVelocity = 0;
                rigidbody.velocity = Vector2.zero;
                rigidbody.gravityScale = 0;
                
                // Measured from the pole and scaled by 2.5, so landing 40 units past the pole
                // gives 100 m; landing behind the pole gives a negative value.
                float distance = (transform.position.x - pole.position.x)*2.5f;
                
                // A new best, or no saved best yet, shows the personal-best badge. Otherwise the
                // well-thrown badge appears only for the player's latest javelin.
                if (!PlayerPrefs.HasKey("PersonalBest") || PlayerPrefs.GetFloat("PersonalBest") < distance){
                    if(hud.activeSelf){
                        personalBestImage.SetActive(true);
                        personalBestImage.GetComponentInChildren<Text>().text = string.Format("{0:0.00}", distance) + " m";
                    }
                    PlayerPrefs.SetFloat("PersonalBest", distance);
                }else if(hud.activeSelf && player.lastThrownJavelin == gameObject){
                    wellThrownImage.SetActive(true);
                    wellThrownImage.GetComponentInChildren<Text>().text = string.Format("{0:0.00}", distance) + " m";
                }
                
                if (player.loggedIn){
                    // The score is sent in hundredths of a metre, floored: 123.456 m becomes
                    // 12345.
                    Social.ReportScore((long)Mathf.Floor(distance*100),"LEADERBOARD_ID_PLACEHOLDER",(bool success) => {});
                    if (distance >= 300){
                        Social.ReportProgress("ACHIEVEMENT_ID_PLACEHOLDER_1",100,(bool success) => {});
                    }
                    if (distance >= 600){
                        Social.ReportProgress("ACHIEVEMENT_ID_PLACEHOLDER_2",100,(bool success) => {});
                    }
                    if (distance >= 1000){
                        Social.ReportProgress("ACHIEVEMENT_ID_PLACEHOLDER_3",100,(bool success) => {});
                    }
                    // Landing at least 130 m behind the pole earns its own achievement.
                    if (distance <= -130){
                        Social.ReportProgress("ACHIEVEMENT_ID_PLACEHOLDER_4",100,(bool success) => {});
                    }
                }
                
                inGround = true;
                
                if (hitSounds.Count > 0){
                    hitSounds[Random.Range(0,hitSounds.Count)].Play();
                }
                GetComponent<Collider2D>().enabled = false;
            }
        }

        // Skipped after landing, because the velocity is zero and Atan2(0,0) would snap the angle
        // to 0.
        if (!inGround){
            rigidbody.rotation = Mathf.Atan2(rigidbody.velocity.y,rigidbody.velocity.x) * Mathf.Rad2Deg;
        }
    }
}
