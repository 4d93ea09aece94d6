/*
 * Runs one attempt of a run, vault and javelin throw, plus the menu, the character customization
 * and the saved statistics. Back-and-forth horizontal swipes set a cadence that FixedUpdate turns
 * into forward force, an upward swipe on the ground starts the vault, and holding on the player in
 * the air aims and charges the throw. When the throw animation reaches its final state, a copy of
 * the javelin object is launched and the camera follows it. Within an attempt the flags vaulted,
 * jumped, selected, throwing, thrown and final are set in roughly that order; Reset clears them
 * and ResetAll also returns the body to its start. Colours, hats, meters run and jumps are kept in
 * PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;
using GooglePlayGames;
using UnityEngine.UI;
using GooglePlayGames.BasicApi;
using GoogleMobileAds.Api;

public class Player : MonoBehaviour
{
	public Renderer head;
	public SpriteRenderer hat;
	public List<Sprite> hats;
	/// <summary>
	/// Owned subset of hats, kept sorted by name; currentHat indexes this list, not hats.
	/// </summary>
	private List<Sprite> ownedHats = new List<Sprite>();
	private int currentHat;
	public GameObject javelin;
	public Transform pole;
	public Transform touchArea;
	public CameraMovement cameraMovement;
	public GameObject disqualifiedImage;
	public GameObject personalBestImage;
	public GameObject wellThrownImage;
	public bool loggedIn;
	public GameObject lastThrownJavelin;
	private Rigidbody2D rigidbody;
	private BoxCollider2D collider;
	private Renderer renderer;
	private Animator animator;
	/// <summary>
	/// Screen position of the touch in the previous frame; all swipe deltas are measured against
	/// it.
	/// </summary>
	private Vector3 lastTouchPosition;
	/// <summary>
	/// Horizontal swipe distance gathered toward the next cadence tick.
	/// </summary>
	private float xTraveled;
	/// <summary>
	/// Upward swipe distance; any frame that moves downward sets it back to zero.
	/// </summary>
	private float yTraveled;
	/// <summary>
	/// Pixel thresholds for a 1280x720 screen, scaled to the real screen size in Update.
	/// </summary>
	private const float xDistanceNeeded = 100f;
	private const float yDistanceNeeded = 360f;
	/// <summary>
	/// Cadence ticks per second in the current one-second window; FixedUpdate turns it into running
	/// force.
	/// </summary>
	private float frequency;
	private float ticks;
	private float time;
	/// <summary>
	/// Direction of the last counted tick, so the next tick needs movement the other way.
	/// </summary>
	private int sign;
	/// <summary>
	/// Set on touch down so the first tick may go in either direction.
	/// </summary>
	private bool first;
	private bool vaulted;
	private bool jumped;
	private bool selected;
	private bool throwing;
	private bool thrown;
	private bool final;
	/// <summary>
	/// Throw charge gathered while aiming; it is added to the base 5.5 of the launch impulse.
	/// </summary>
	private float force;
	private float angle;
	private Vector2 origPosition;
	private Vector2 offset;
	private Vector2 localScale;
	/// <summary>
	/// One timer shared by both result banners, which hide after two seconds.
	/// </summary>
	private float textTimer;
	private bool inGame;
	private bool grounded;
	/// <summary>
	/// Written only by the collision callbacks; IsGrounded reads it.
	/// </summary>
	private bool collidedWithGround;
	public GameObject menu, hud, customize, colorsPanel, hatsPanel, panelUnderline, hatList;
	public List<AudioSource> runningSounds, jumpingSounds, throwingSounds, hitSounds;
	/// <summary>
	/// Grows with animator speed, so footsteps come faster when the run animation is faster.
	/// </summary>
	private float soundTime;
	private int lastSound;
	private Vector3 lastPosition;
	/// <summary>
	/// Doubled horizontal distance not yet added to the saved "MetersRun" total.
	/// </summary>
	private float runAmount;
	public Image sampleImage, colorsUnderline;
	public Slider redSlider, greenSlider, blueSlider;
	private Color hairColor, skinColor, shirtColor, shortsColor, shoeColor, javelinColor;
	/// <summary>
	/// Keeps Red, Green and Blue from acting while UpdateSliders sets the slider values.
	/// </summary>
	private bool updatingSliders;
	private enum ColorState {HAIR_COLOR, SKIN_COLOR, SHIRT_COLOR, SHORTS_COLOR, SHOE_COLOR, JAVELIN_COLOR}
	/// <summary>
	/// Head offset from the body at start; each frame it is rotated by the body's rotation.
	/// </summary>
	private Vector3 headDelta;
	ColorState colorState;

	/// <summary>
	/// One name order for hats and ownedHats; the saved "HasHat" keys use indices into the sorted
	/// hats list.
	/// </summary>
	static int CompareListByName(Sprite i1, Sprite i2)
	{
		return i1.name.CompareTo(i2.name);
	}

	void Awake()
	{
		// Authentication finishes in a callback, so loggedIn stays false until it returns, and
		// achievement and leaderboard calls are skipped until then.
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
			.Build();
		PlayGamesPlatform.InitializeInstance(config);
		PlayGamesPlatform.DebugLogEnabled = true;
		PlayGamesPlatform.Activate();
		Social.localUser.Authenticate((bool success) => {
			if (success)
				loggedIn = true;
			else
				loggedIn = false;
		});
	}

	void Start()
    {
		// The banner is shown in the menu, after a throw and on disqualification, and hidden by
		// Play and by ResetAll while in game.
		bannerView = new BannerView("YOUR_AD_UNIT_ID", AdSize.Banner, AdPosition.Bottom);
		AdRequest request = new AdRequest.Builder().Build();
		bannerView.LoadAd(request);
        // Sets references on the javelin object that Update later clones for each throw.
        javelin.GetComponent<Javelin>().wellThrownImage = wellThrownImage;
		javelin.GetComponent<Javelin>().personalBestImage = personalBestImage;
		javelin.GetComponent<Javelin>().pole = pole;
		javelin.GetComponent<Javelin>().hud = hud;
		javelin.GetComponent<Javelin>().hitSounds = hitSounds;
		javelin.GetComponent<Javelin>().player = this;
		headDelta = head.transform.position - transform.position;

		// Must come before LoadHats and SaveHats, which turn list indices into keys.
		hats.Sort(CompareListByName);
		if (PlayerPrefs.HasKey("HatsSaved"))
			LoadHats();
		else
		{
			// First launch: the first hat by name is owned, and the keys are written so later
			// launches load instead.
			ownedHats.Add(hats[0]);
			SaveHats();
			PlayerPrefs.SetInt("HatsSaved", 1);
		}
		currentHat = 0;
		// If the saved index is outside ownedHats, HasCurrentHat makes UpdateHat and UpdateHatList
		// do nothing.
		if (PlayerPrefs.HasKey("HatsSaved") && PlayerPrefs.HasKey("CurrentHat"))
			currentHat = PlayerPrefs.GetInt("CurrentHat");
		UpdateHat();
		UpdateHatList();

		colorState = ColorState.HAIR_COLOR;
		if (!PlayerPrefs.HasKey("ColorSaved"))
		{
			hairColor = new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f));
			// Skin keeps a fixed 1 : 0.75 : 0.5 ratio scaled by one multiplier; for example 0.8
			// gives (0.8, 0.6, 0.4).
			float skinMultiplier = UnityEngine.Random.Range(0.3f, 1.2f);
			skinColor = new Color(1f * skinMultiplier, 0.75f * skinMultiplier, 0.5f * skinMultiplier);
			shirtColor = new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f));
			shortsColor = new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f));
			shoeColor = new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f));
			javelinColor = new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f));
			SaveColors();
		}
		else
			LoadColors();
		
		// Components must be fetched before Reset, which uses the collider and the animator.
		rigidbody = GetComponent<Rigidbody2D>();
		animator = GetComponent<Animator>();
		collider = GetComponent<BoxCollider2D>();
		renderer = GetComponent<Renderer>();
		origPosition = transform.position;
		offset = collider.offset;
		localScale = transform.localScale;
		animator.speed = 1f;
		// UpdateColors also saves, so the colours are written again on every start.
		Reset();
		UpdateSliders();
		UpdateColors();
	}

	private BannerView bannerView;

	void FixedUpdate()
	{
		grounded = IsGrounded();

		if (inGame && grounded)
		{
			// Natural log keeps the push growing slowly with cadence; 5 ticks per second gives
			// ln(5), about 1.61, on every physics step while grounded.
			if (frequency > 0f)
				rigidbody.AddForce(new Vector2(Mathf.Log(2f + frequency * 0.6f), 0f));
			// For example, moving 0.1 in x adds 0.2.
			runAmount += Mathf.Abs(lastPosition.x - transform.position.x) * 2;
			// Once 20 is reached, the whole amount goes into the saved total, and the loop below
			// keeps only the part under 20, so 47 becomes 7.
			if (runAmount >= 20f)
			{
				if (!PlayerPrefs.HasKey("MetersRun"))
					PlayerPrefs.SetInt("MetersRun", (int)runAmount);
				else
				{
					int temp = PlayerPrefs.GetInt("MetersRun");
					PlayerPrefs.SetInt("MetersRun", (int)(temp + runAmount));
					// Progress is reported from the total read before this addition.
					if (loggedIn)
						Social.ReportProgress("YOUR_METERS_RUN_ACHIEVEMENT_ID", 0.01f * temp, (bool success) => {
					});
				}
				while (runAmount - 20f >= 0f)
					runAmount -= 20f;
			}
			lastPosition = transform.position;
		}

		// Keeps the player from moving left of x = 0.
		if (transform.position.x < 0f)
			transform.position = new Vector3(0f, transform.position.y, transform.position.z);
		// Also called from Update, so a landing is checked on both the physics and the frame
		// clock.
		CheckDisqualification();
	}

	void Update()
    {
		touchArea.transform.position = transform.position;
		// The personal-best banner is checked first, so while it shows the well-thrown timer does
		// not advance.
		if (personalBestImage.activeSelf)
		{
			textTimer += Time.deltaTime;
			if (textTimer >= 2f)
			{
				personalBestImage.SetActive(false);
				textTimer = 0f;
			}
		}
		else if (wellThrownImage.activeSelf)
		{
			textTimer += Time.deltaTime;
			if (textTimer >= 2f)
			{
				wellThrownImage.SetActive(false);
				textTimer = 0f;
			}
		}
		if (inGame && Input.GetKeyDown(KeyCode.Escape))
			GoToMenu();

		// After a throw or a disqualification, all input and animation handling below stops until
		// Reset.
		if (final)
			return;

		Vector3 touchPosition = Input.mousePosition;
		grounded = IsGrounded();

		if (inGame)
		{
			if (Input.GetMouseButtonDown(0))
			{
				lastTouchPosition = touchPosition;
				time = 0f;
				ticks = 0f;
				first = true;
				Vector3 worldPoint = Camera.main.ScreenToWorldPoint(touchPosition);
				// A zero-length raycast tests whether the touch point lies on a collider in layer
				// 12; aiming can only start there while vaulted and airborne.
				RaycastHit2D hit = Physics2D.Raycast(new Vector2(worldPoint.x, worldPoint.y), Vector2.zero, 0f, 1 << 12);
				if (vaulted && !grounded && hit)
					selected = true;
			}
			else if (Input.GetMouseButton(0))
			{
				int currentSign = 0;

				// Integer pixel deltas, so sub-pixel movement gives sign 0.
				if ((int)touchPosition.x - (int)lastTouchPosition.x != 0f)
					currentSign = (int)Mathf.Sign(touchPosition.x - lastTouchPosition.x);

				// Movement against the last tick's direction builds toward a tick, while movement
				// with it discards progress, so only alternating swipes keep the cadence going.
				if (first || currentSign != sign)
					xTraveled += Mathf.Abs(touchPosition.x - lastTouchPosition.x);
				else if (currentSign == sign)
					xTraveled = 0f;
				
				if (Mathf.Sign(touchPosition.y - lastTouchPosition.y) < 0f)
					yTraveled = 0f;
				else
					yTraveled += Mathf.Abs(touchPosition.y - lastTouchPosition.y);

				// The threshold scales with screen width against a 1280-pixel reference, e.g. 50
				// pixels on a 640-wide screen, and each tick takes off that same amount.
				if (xTraveled >= xDistanceNeeded * (Screen.width / 1280f))
				{
					xTraveled -= xDistanceNeeded * (Screen.width / 1280f);
					// After the first tick, each tick flips the expected direction.
					if (first)
						sign = currentSign;
					else
						sign = -sign;
					ticks++;
					first = false;
				}

				// An upward swipe of 360 pixels on a 720-pixel-high screen, made while grounded,
				// starts the vault.
				if (grounded && yTraveled >= yDistanceNeeded * (Screen.height / 720f))
				{
					yTraveled = 0f;
					animator.Play("vault");
				}

				// Rate over the current window; for example, 3 ticks in 0.5 s gives 6. The window
				// restarts each second.
				if (time > 0f)
					frequency = ticks / time;
				if (time >= 1f)
				{
					time -= 1f;
					ticks = 0f;
				}
				time += Time.deltaTime;
				lastTouchPosition = touchPosition;
			}
			else
			{
				// Releasing after the touch started on the player begins the throw.
				if (vaulted && !grounded && selected)
					throwing = true;
				selected = false;
				frequency = 0f;
			}
		}

		if (vaulted && !throwing && animator.speed < 1f)
			animator.speed = 1f;

		// vaulted stays true from the vault state until Reset.
		if (animator.GetCurrentAnimatorStateInfo(0).IsName("vault"))
			vaulted = true;
		else
		{
			// Runs once, when the player is grounded in the jump state after a vault.
			if (grounded && vaulted && !jumped && animator.GetCurrentAnimatorStateInfo(0).IsName("jump"))
			{
				jumped = true;
				collider.offset = Vector2.zero;
				animator.speed = 1f;
				// The impulse grows with run speed: at 5 units/s in x it is 1 + 2 = 3 upward. Then
				// x speed is cut to 30% and y raised by 30%.
				rigidbody.AddForce(new Vector2(0f, 1f + rigidbody.velocity.x * 0.4f), ForceMode2D.Impulse);
				rigidbody.velocity = new Vector2(rigidbody.velocity.x * 0.3f, rigidbody.velocity.y * 1.3f);
				if (jumpingSounds.Count > 0)
					jumpingSounds[UnityEngine.Random.Range(0, jumpingSounds.Count)].Play();
				if (!PlayerPrefs.HasKey("Jumps"))
					PlayerPrefs.SetInt("Jumps", 1);
				else
				{
					// Progress is reported from the count read before this jump.
					int temp = PlayerPrefs.GetInt("Jumps");
					PlayerPrefs.SetInt("Jumps", temp + 1);
					if (loggedIn)
						Social.ReportProgress("YOUR_JUMPS_ACHIEVEMENT_ID", temp, (bool success) => {
					});
				}
			}
			else if (grounded)
			{
				if (animator.GetCurrentAnimatorStateInfo(0).IsName("run"))
				{
					// The run animation follows speed: 4 units/s plays at speed 2.
					animator.speed = rigidbody.velocity.magnitude * 0.5f;
				}
			}
		}

		if (vaulted && !grounded && selected)
		{
			Vector3 worldPoint = Camera.main.ScreenToWorldPoint(touchPosition);
			float distance = Vector2.Distance(worldPoint, transform.position);
			// The aim only updates when the touch is more than half the player's height away and
			// to its left. The angle is the direction from the touch point to the player, and the
			// body is tilted 30 degrees less than it.
			if (distance > GetHeight()/2)
			{
				if (Mathf.Sign(worldPoint.x - transform.position.x) < 0f)
				{
					angle = Mathf.Atan2(worldPoint.y - transform.position.y, worldPoint.x - transform.position.x) + Mathf.PI;
					rigidbody.rotation = angle * Mathf.Rad2Deg - 30f;
				}
			}
			animator.speed = 1f;
			// At distance 0.5 or more, the throw pose is held near its start and force grows by
			// 0.5 per second. Closer in, the pose plays at 1 - 2·distance, so distance 0.2 gives
			// 0.6. This local time hides the field.
			float forceBonus = distance * 2f;
			float time = 0.99f;
			if (forceBonus >= 1f)
				force += Time.deltaTime * 0.5f;
			else
				time = forceBonus;
			animator.Play("throw", 0, 1f - time);
		}

		if (throwing && !thrown)
		{
			animator.Play("throw");
			// A stronger charge plays the throw faster; force 1 gives speed 8.
			animator.speed = 4f + force * 4f;
			thrown = true;
		}

		CheckDisqualification();

		if (!final && !grounded && thrown)
		{
			if (animator.GetCurrentAnimatorStateInfo(0).IsName("final"))
			{
				// Spawn point is 0.08 units from the body, perpendicular to the aim angle.
				float delta_x = 0.08f * Mathf.Cos(angle + Mathf.PI/2);
				float delta_y = 0.08f * Mathf.Sin(angle + Mathf.PI/2);
				Quaternion rotation = Quaternion.Euler(0f, 0f, angle * Mathf.Rad2Deg);
				GameObject thrownJavelin = Instantiate(javelin, transform.position + new Vector3(delta_x, delta_y, 0f), rotation) as GameObject;
				thrownJavelin.GetComponent<Renderer>().material.color = javelinColor;
				Rigidbody2D rb = thrownJavelin.GetComponent<Rigidbody2D>();
				// The javelin starts with the player's velocity, then gets an impulse of (5.5 +
				// force) · 3.8, the value GetForce returns, along the aim angle raised by 0.1 rad.
				rb.velocity = rigidbody.velocity;
				angle += 0.1f;
				rb.AddForce(new Vector2((5.5f + force) * (Mathf.Cos(angle)), (5.5f + force) * (Mathf.Sin(angle))) * 3.8f, ForceMode2D.Impulse);
				cameraMovement.player = thrownJavelin.transform;
				final = true;
				lastThrownJavelin = thrownJavelin;
				if (throwingSounds.Count > 0)
					throwingSounds[UnityEngine.Random.Range(0, throwingSounds.Count)].Play();
				bannerView.Show();
			}
		}

		soundTime += animator.speed * Time.deltaTime;
		// Every 0.5 of accumulated animation time on the ground plays one running sound, picked at
		// random but never the same as the last one when there are at least two.
		if (grounded && soundTime >= 0.5f)
		{
			int soundIndex = 0;
			if (runningSounds.Count > 0)
			{
				if (runningSounds.Count > 1)
				{
					soundIndex = UnityEngine.Random.Range(0, runningSounds.Count);
					while (soundIndex == lastSound)
						soundIndex = UnityEngine.Random.Range(0, runningSounds.Count);
				}
				runningSounds[soundIndex].volume = 0.2f;
				runningSounds[soundIndex].Play();
				lastSound = soundIndex;
			}
			soundTime -= 0.5f;
		}
		// During the vault, after half the clip the head rises linearly by up to 0.1;
		// normalizedTime 0.75 maps to 0.5 and gives 0.05.
		if (vaulted && !jumped)
		{
			float normalizedTime = animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
			if (normalizedTime > 0.5f)
			{
				normalizedTime -= 0.5f;
				normalizedTime *= 2f;
				Vector3 headDelta2 = headDelta + new Vector3(0f, 0.1f * normalizedTime, 0f);
				head.transform.position = transform.position + Quaternion.AngleAxis(rigidbody.rotation, Vector3.forward) * headDelta2;
			}
		}
		else if (!jumped)
		{
			// Running makes two bobs per clip; the dip rises and falls in a triangle that peaks at
			// 0.5, so the head drops at most 0.02.
			float normalizedTime = animator.GetCurrentAnimatorStateInfo(0).normalizedTime % 0.5f * 2f;
			float normalizedTime2 = normalizedTime;
			if (normalizedTime > 0.5f)
				normalizedTime2 = 1f - normalizedTime;
			Vector3 headDelta2 = headDelta - new Vector3(0f, 0.04f * normalizedTime2, 0f);
			head.transform.position = transform.position + Quaternion.AngleAxis(rigidbody.rotation, Vector3.forward) * headDelta2;
		}
		else
		{
			// After the jump, the head stays raised by a fixed 0.14.
			Vector3 headDelta2 = headDelta + new Vector3(0f, 0.14f, 0f);
			head.transform.position = transform.position + Quaternion.AngleAxis(rigidbody.rotation, Vector3.forward) * headDelta2;
		}
	}

	/// <summary>
	/// Once the post-vault jump has landed and left the jump state, being at or past the pole's x
	/// disqualifies. Landing short of it calls Reset, which restarts the attempt from where the
	/// player stands.
	/// </summary>
	void CheckDisqualification()
	{
		if (vaulted && jumped && grounded)
		{
			if (!animator.GetCurrentAnimatorStateInfo(0).IsName("jump"))
			{
				if (transform.position.x - pole.position.x >= 0f)
				{
					if (!final)
						Disqualified();
				}
				else
					Reset();
			}
		}
	}

	private void GoToMenu()
	{
		// Reached from the Escape key during play.
		inGame = false;
		menu.SetActive(true);
		hud.SetActive(false);
		bannerView.Show();
	}

	public void Play()
	{
		inGame = true;
		menu.SetActive(false);
		hud.SetActive(true);
		bannerView.Hide();
	}

	public void Achievements()
	{
		if (loggedIn)
			PlayGamesPlatform.Instance.ShowAchievementsUI();
	}

	public void Leaderboards()
	{
		if (loggedIn)
			PlayGamesPlatform.Instance.ShowLeaderboardUI("YOUR_LEADERBOARD_ID");
	}

	public void ResetPersonalBest()
	{
		PlayerPrefs.DeleteKey("PersonalBest");
	}

	public void Exit()
	{
		Application.Quit();
	}

	public void OpenCustomize()
	{
		customize.SetActive(true);
	}

	public void CloseCustomize()
	{
		customize.SetActive(false);
	}

	public void ShowColors(Button button)
	{
		colorsPanel.SetActive(true);
		hatsPanel.SetActive(false);
		panelUnderline.transform.position = button.transform.position;
	}

	/// <summary>
	/// False when no hat is owned or when the saved index is out of range; every hat display path
	/// checks it first.
	/// </summary>
	private bool HasCurrentHat()
	{
		return currentHat >= 0 && currentHat < ownedHats.Count;
	}

	private Sprite GetLeftHat()
	{
		// Wraps around: with 3 hats and currentHat 0 the left hat is index 2. With one hat, left,
		// right and current are the same sprite.
		if (currentHat - 1 < 0)
			return ownedHats[ownedHats.Count - 1];
		return ownedHats[currentHat - 1];
	}

	private Sprite GetRightHat()
	{
		if (currentHat + 1 >= ownedHats.Count)
			return ownedHats[0];
		return ownedHats[currentHat + 1];
	}

	private Sprite GetCurrentHat()
	{
		return ownedHats[currentHat];
	}

	/// <summary>
	/// Wraps to 0. With no hats owned, HasCurrentHat is false, so neither update changes anything.
	/// </summary>
	public void IncrementHat()
	{
		if (currentHat + 1 >= ownedHats.Count)
			currentHat = 0;
		else
			++currentHat;
		UpdateHatList();
		UpdateHat();
	}

	public void DecrementHat()
	{
		// Wraps to the last owned hat.
		if (currentHat - 1 < 0)
			currentHat = ownedHats.Count - 1;
		else
			--currentHat;
		UpdateHatList();
		UpdateHat();
	}

	private void UpdateHatList()
	{
		if (HasCurrentHat())
		{
			hatList.transform.Find("LeftHat").GetComponent<Image>().sprite = GetLeftHat();
			hatList.transform.Find("RightHat").GetComponent<Image>().sprite = GetRightHat();
			hatList.transform.Find("CurrentHat").GetComponent<Image>().sprite = GetCurrentHat();
		}
	}

	public void ShowHats(Button button)
	{
		colorsPanel.SetActive(false);
		hatsPanel.SetActive(true);
		panelUnderline.transform.position = button.transform.position;
		// The hat carousel is hidden when no hat is owned.
		if (ownedHats.Count > 0)
		{
			hatList.SetActive(true);
			UpdateHatList();
		}
		else
			hatList.SetActive(false);
	}

	public void Red(float value)
	{
		// Writes one channel of the part chosen by colorState, then re-applies and saves all
		// colours.
		if (updatingSliders)
			return;
		if (colorState == ColorState.HAIR_COLOR)
			hairColor.r = value;
		else if (colorState == ColorState.SKIN_COLOR)
			skinColor.r = value;
		else if (colorState == ColorState.SHIRT_COLOR)
			shirtColor.r = value;
		else if (colorState == ColorState.SHORTS_COLOR)
			shortsColor.r = value;
		else if (colorState == ColorState.SHOE_COLOR)
			shoeColor.r = value;
		else if (colorState == ColorState.JAVELIN_COLOR)
			javelinColor.r = value;
		UpdateColors();
	}

	public void Green(float value)
	{
		if (updatingSliders)
			return;
		if (colorState == ColorState.HAIR_COLOR)
			hairColor.g = value;
		else if (colorState == ColorState.SKIN_COLOR)
			skinColor.g = value;
		else if (colorState == ColorState.SHIRT_COLOR)
			shirtColor.g = value;
		else if (colorState == ColorState.SHORTS_COLOR)
			shortsColor.g = value;
		else if (colorState == ColorState.SHOE_COLOR)
			shoeColor.g = value;
		else if (colorState == ColorState.JAVELIN_COLOR)
			javelinColor.g = value;
		UpdateColors();
	}

	public void Blue(float value)
	{
		if (updatingSliders)
			return;
		if (colorState == ColorState.HAIR_COLOR)
			hairColor.b = value;
		else if (colorState == ColorState.SKIN_COLOR)
			skinColor.b = value;
		else if (colorState == ColorState.SHIRT_COLOR)
			shirtColor.b = value;
		else if (colorState == ColorState.SHORTS_COLOR)
			shortsColor.b = value;
		else if (colorState == ColorState.SHOE_COLOR)
			shoeColor.b = value;
		else if (colorState == ColorState.JAVELIN_COLOR)
			javelinColor.b = value;
		UpdateColors();
	}

	public void HairColor(Button button)
	{
		// Choosing a part moves the underline and loads that part's channels into the sliders.
		colorState = ColorState.HAIR_COLOR;
		colorsUnderline.transform.position = button.transform.position;
		UpdateSliders();
	}

	public void SkinColor(Button button)
	{
		colorState = ColorState.SKIN_COLOR;
		colorsUnderline.transform.position = button.transform.position;
		UpdateSliders();
	}

	public void ShirtColor(Button button)
	{
		colorState = ColorState.SHIRT_COLOR;
		colorsUnderline.transform.position = button.transform.position;
		UpdateSliders();
	}

	public void ShortsColor(Button button)
	{
		colorState = ColorState.SHORTS_COLOR;
		colorsUnderline.transform.position = button.transform.position;
		UpdateSliders();
	}

	public void ShoeColor(Button button)
	{
		colorState = ColorState.SHOE_COLOR;
		colorsUnderline.transform.position = button.transform.position;
		UpdateSliders();
	}

	public void JavelinColor(Button button)
	{
		colorState = ColorState.JAVELIN_COLOR;
		colorsUnderline.transform.position = button.transform.position;
		UpdateSliders();
	}

	private void UpdateHat()
	{
		if (HasCurrentHat())
		{
			hat.sprite = ownedHats[currentHat];
			// Stores the index, which is only valid against the sorted ownedHats list.
			PlayerPrefs.SetInt("CurrentHat", currentHat);
		}
	}

	private void UpdateSliders()
	{
		updatingSliders = true;
		if (colorState == ColorState.HAIR_COLOR)
		{
			redSlider.value = hairColor.r;
			greenSlider.value = hairColor.g;
			blueSlider.value = hairColor.b;
		}
		else if (colorState == ColorState.SKIN_COLOR)
		{
			redSlider.value = skinColor.r;
			greenSlider.value = skinColor.g;
			blueSlider.value = skinColor.b;
		}
		else if (colorState == ColorState.SHIRT_COLOR)
		{
			redSlider.value = shirtColor.r;
			greenSlider.value = shirtColor.g;
			blueSlider.value = shirtColor.b;
		}
		else if (colorState == ColorState.SHORTS_COLOR)
		{
			redSlider.value = shortsColor.r;
			greenSlider.value = shortsColor.g;
			blueSlider.value = shortsColor.b;
		}
		else if (colorState == ColorState.SHOE_COLOR)
		{
			redSlider.value = shoeColor.r;
			greenSlider.value = shoeColor.g;
			blueSlider.value = shoeColor.b;
		}
		else if (colorState == ColorState.JAVELIN_COLOR)
		{
			redSlider.value = javelinColor.r;
			greenSlider.value = javelinColor.g;
			blueSlider.value = javelinColor.b;
		}
		updatingSliders = false;
	}

	private void UpdateColors()
	{
		// Renderer.material is the renderer's own material instance; the sample image and the head
		// are given that same material, so they show the same colours.
		renderer.material.SetColor("_HairColor", hairColor);
		renderer.material.SetColor("_SkinColor", skinColor);
		renderer.material.SetColor("_ShirtColor", shirtColor);
		renderer.material.SetColor("_ShortsColor", shortsColor);
		renderer.material.SetColor("_ShoeColor", shoeColor);
		renderer.material.SetColor("_JavelinColor", javelinColor);
		sampleImage.material = renderer.material;
		head.material = renderer.material;
		// Saving here means every slider change writes all eighteen channels.
		SaveColors();
	}

	private void SaveColors()
	{
		PlayerPrefs.SetFloat("HairColorR", hairColor.r);
		PlayerPrefs.SetFloat("HairColorG", hairColor.g);
		PlayerPrefs.SetFloat("HairColorB", hairColor.b);
		PlayerPrefs.SetFloat("SkinColorR", skinColor.r);
		PlayerPrefs.SetFloat("SkinColorG", skinColor.g);
		PlayerPrefs.SetFloat("SkinColorB", skinColor.b);
		PlayerPrefs.SetFloat("ShirtColorR", shirtColor.r);
		PlayerPrefs.SetFloat("ShirtColorG", shirtColor.g);
		PlayerPrefs.SetFloat("ShirtColorB", shirtColor.b);
		PlayerPrefs.SetFloat("ShortsColorR", shortsColor.r);
		PlayerPrefs.SetFloat("ShortsColorG", shortsColor.g);
		PlayerPrefs.SetFloat("ShortsColorB", shortsColor.b);
		PlayerPrefs.SetFloat("ShoeColorR", shoeColor.r);
		PlayerPrefs.SetFloat("ShoeColorG", shoeColor.g);
		PlayerPrefs.SetFloat("ShoeColorB", shoeColor.b);
		PlayerPrefs.SetFloat("JavelinColorR", javelinColor.r);
		PlayerPrefs.SetFloat("JavelinColorG", javelinColor.g);
		PlayerPrefs.SetFloat("JavelinColorB", javelinColor.b);
		// Start checks this flag to choose between loading colours and rolling random ones.
		PlayerPrefs.SetInt("ColorSaved", 1);
	}

	private void LoadColors()
	{
		// The three-channel Color constructor sets alpha to 1.
		hairColor = new Color(PlayerPrefs.GetFloat("HairColorR"), PlayerPrefs.GetFloat("HairColorG"), PlayerPrefs.GetFloat("HairColorB"));
		skinColor = new Color(PlayerPrefs.GetFloat("SkinColorR"), PlayerPrefs.GetFloat("SkinColorG"), PlayerPrefs.GetFloat("SkinColorB"));
		shirtColor = new Color(PlayerPrefs.GetFloat("ShirtColorR"), PlayerPrefs.GetFloat("ShirtColorG"), PlayerPrefs.GetFloat("ShirtColorB"));
		shortsColor = new Color(PlayerPrefs.GetFloat("ShortsColorR"), PlayerPrefs.GetFloat("ShortsColorG"), PlayerPrefs.GetFloat("ShortsColorB"));
		shoeColor = new Color(PlayerPrefs.GetFloat("ShoeColorR"), PlayerPrefs.GetFloat("ShoeColorG"), PlayerPrefs.GetFloat("ShoeColorB"));
		javelinColor = new Color(PlayerPrefs.GetFloat("JavelinColorR"), PlayerPrefs.GetFloat("JavelinColorG"), PlayerPrefs.GetFloat("JavelinColorB"));
	}

	public Sprite RollNewHat()
	{
		Sprite newObtainedHat = null;
		Sprite currentHatHandler = null;
		// The sprite is kept so its new index can be found after the sort below.
		if (HasCurrentHat())
			currentHatHandler = ownedHats[currentHat];
		// With at most one hat owned, a new roll always adds an unowned hat if one is left. After
		// that a roll has a 50% chance to add one, and returns null when nothing was added.
		int rnd = 0;
		if (ownedHats.Count > 1 && UnityEngine.Random.value < 0.5f)
			rnd = 1;
		if (rnd == 0)
		{
			// Starts from all hats and removes each owned one, leaving the hats that can still be
			// won.
			List<Sprite> hatsNotOwned = new List<Sprite>(hats);
			for (int i = 0; i < ownedHats.Count; ++i)
				hatsNotOwned.Remove(ownedHats[i]);
			if (hatsNotOwned.Count > 0)
			{
				Sprite newHat = hatsNotOwned[UnityEngine.Random.Range(0, hatsNotOwned.Count)];
				ownedHats.Add(newHat);
				newObtainedHat = newHat;
			}
		}
		ownedHats.Sort(CompareListByName);
		// Unity's object truth test: false when no hat was current.
		if (currentHatHandler)
			currentHat = ownedHats.IndexOf(currentHatHandler);
		UpdateHat();
		UpdateHatList();
		SaveHats();
		return newObtainedHat;
	}

	private void LoadHats()
	{
		// The keys are indices into the sorted hats list, so a sprite's key follows its place in
		// that name order.
		for (int i = 0; i < hats.Count; ++i)
		{
			string key = "HasHat" + i.ToString();
			if (PlayerPrefs.HasKey(key) && PlayerPrefs.GetInt(key) == 1)
				ownedHats.Add(hats[i]);
		}
	}

	private void SaveHats()
	{
		// Only writes 1 for owned hats; keys are never cleared here.
		for (int i = 0; i < ownedHats.Count; ++i)
		{
			string key = "HasHat" + hats.IndexOf(ownedHats[i]).ToString();
			PlayerPrefs.SetInt(key, 1);
		}
	}

	void Disqualified()
	{
		disqualifiedImage.SetActive(true);
		// final stops Update's input handling, and the aim animation holds the pose.
		final = true;
		animator.Play("aim");
		bannerView.Show();
		collidedWithGround = false;
	}

	/// <summary>
	/// Clears the state of one attempt and restores the run animation and collider offset, but
	/// leaves the position and velocity as they are.
	/// </summary>
	void Reset()
	{
		xTraveled = 0f;
		yTraveled = 0f;
		frequency = 0f;
		ticks = 0f;
		time = 0f;
		first = false;
		vaulted = false;
		jumped = false;
		selected = false;
		throwing = false;
		thrown = false;
		final = false;
		force = 0f;
		angle = 0f;
		collider.offset = offset;
		animator.Play("run");
		animator.speed = 1f;
		soundTime = 0f;
		lastPosition = transform.position;
		collidedWithGround = false;
	}

	public void ResetAll()
	{
		Reset();
		// Also returns the body and the camera target to the start and stops all motion.
		transform.position = origPosition;
		transform.rotation = Quaternion.identity;
		cameraMovement.player = transform;
		rigidbody.velocity = Vector2.zero;
		rigidbody.angularVelocity = 0f;
		disqualifiedImage.SetActive(false);
		personalBestImage.SetActive(false);
		wellThrownImage.SetActive(false);
		textTimer = 0f;
		lastPosition = transform.position;
		lastThrownJavelin = null;
		if (inGame)
			bannerView.Hide();
	}

	public float GetForce()
	{
		// The launch impulse magnitude; with no charge, 5.5 · 3.8 = 20.9.
		return (5.5f + force) * 3.8f;
	}

	bool IsGrounded()
	{
		return collidedWithGround;
	}

	private float GetHeight()
	{
		// Uses the current offset, which the jump sets to zero and Reset restores; size 2, offset
		// 0.5 and scale 1 give 1.5.
		return (collider.size.y - collider.offset.y) * localScale.y;
	}

	void OnCollisionEnter2D(Collision2D other)
	{
		// Enter and Stay mark contact with objects tagged "Ground", and Exit clears it.
		if (other.gameObject.tag == "Ground")
			collidedWithGround = true;
	}

	void OnCollisionStay2D(Collision2D other)
	{
		if (other.gameObject.tag == "Ground")
			collidedWithGround = true;
	}

	void OnCollisionExit2D(Collision2D other)
	{
		if (other.gameObject.tag == "Ground")
			collidedWithGround = false;
	}
}
