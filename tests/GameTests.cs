/*
 * Drives the example's scene only through text commands given to Game.Command (clicks, touch down,
 * move and up in pixels, key presses, waits). It then checks physics, panels, saved PlayerPrefs
 * and the lines the AdMob and Play Games services print to the console. Each test instance wipes
 * preferences, seeds the random generator, fixes the screen size and captures console output
 * before building a Game, so every test starts alike. Parallel runs are disabled because these
 * statics are shared. Helpers chain commands into run-up, throw, landing and bird-hit steps, and
 * several tests build a new Game mid-test to see what a restart keeps through PlayerPrefs.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The game's jobs, played through the example's scene with typed commands, as a user plays.</summary>
public class GameTests
{
  /// <summary>
  /// Not readonly because tests replace it with a new Game to act out a restart.
  /// </summary>
  Game game;
  /// <summary>
  /// Collects every console line for the whole test; LastLine and Contains checks search it.
  /// </summary>
  readonly StringWriter output = new StringWriter();

  public GameTests()
  {
    // Cleared before the Game is built so no saved best, hats or colours leak in from an earlier
    // test.
    PlayerPrefs.DeleteAll();
    // A fixed seed makes bird spawns and hat draws repeat from run to run.
    UnityEngine.Random.InitState(1);
    // Swipe lengths in the tests are pixels on a 1280 by 720 screen.
    Screen.SetResolution(1280, 720, false);
    Console.SetOut(output);
    game = new Game();
  }

  /// <summary>
  /// Read through game each time, so it follows a replaced Game after a restart.
  /// </summary>
  Player player => game.player;
  bool Up(string panel) => game.panels[panel].activeSelf;
  /// <summary>
  /// LINQ Last with a predicate throws if no captured line starts with the service prefix.
  /// </summary>
  string LastLine(string service) => output.ToString().Split('\n').Last(l => l.StartsWith(service));
  /// <summary>
  /// Reads one named colour property, such as "_HairColor", from the athlete's renderer material.
  /// </summary>
  Color Part(string name) => player.GetComponent<Renderer>().material.GetColor(name);
  /// <summary>
  /// Sprite names of the three hat slots in left, current, right order.
  /// </summary>
  string[] HatList() => new[] { "LeftHat", "CurrentHat", "RightHat" }.Select(n => game.hatList.transform.Find(n).GetComponent<UnityEngine.UI.Image>().sprite.name).ToArray();

  /// <summary>
  /// Commands run in the given order, so each one sees the state the previous one left.
  /// </summary>
  void Run(params string[] commands)
  {
    foreach (var command in commands)
      game.Command(command);
  }

  /// <summary>Play, swipe back and forth, hold, then swipe up to vault: the athlete is in the air after the jump.</summary>
  void RunUpAndJump(int held = 0)
  {
    // Twenty 160-pixel swipes right and back build running speed before the vault.
    Run("click Play", "down 600 300");
    for (int i = 0; i < 20; i++)
      Run("move 760 300", "move 600 300");
    // The 400-pixel upward move starts the vault, and a larger held delay lets the athlete run
    // further first, which the foul-line tests use; the 25 waits after release let it rise.
    Run($"wait {held}", "move 600 700", "up", "wait 25");
  }

  /// <summary>Touches the athlete, drags behind it by (dx, dy) pixels, holds and lets go.</summary>
  GameObject Throw(int dx = -120, int dy = -120)
  {
    // Converts the athlete's world position to screen pixels so the touch lands on it; the ":0"
    // format rounds to whole pixels.
    Vector3 at = Camera.main.WorldToScreenPoint(player.transform.position);
    Run($"down {at.x:0} {at.y:0}", $"move {at.x + dx:0} {at.y + dy:0}", "wait 10", "up", "wait 10");
    return player.lastThrownJavelin;
  }

  void Land(GameObject javelin)
  {
    // Zero gravity scale is taken as landed; the 500-step cap keeps a javelin that never lands
    // from hanging the test.
    for (int i = 0; i < 500 && javelin.GetComponent<Rigidbody2D>().gravityScale != 0f; i++)
      Run("wait 1");
  }

  Bird HitABird(GameObject javelin)
  {
    // Places the first bird where the javelin will be about 0.04 time units ahead, so it is struck
    // within the 3-step wait; velocity (20, 5) puts the bird 0.8 right and 0.2 up.
    var bird = Engine.FindObjectsOfType<Bird>()[0];
    bird.transform.position = javelin.transform.position + (Vector3)(javelin.GetComponent<Rigidbody2D>().velocity * 0.04f);
    Run("wait 3");
    return bird;
  }

  [Fact]
  public void StartSignsInLoadsTheBannerHandsOnReferencesAndGivesANewInstallTheFirstHat()
  {
    Assert.True(player.loggedIn);
    Assert.Equal("[AdMob] banner loaded (no ad)", LastLine("[AdMob]"));
    Assert.Same(player, player.javelin.GetComponent<Javelin>().player);
    Assert.Same(player.hud, player.javelin.GetComponent<Javelin>().hud);
    Assert.Same(player, game.birdSpawner.bird.GetComponent<Bird>().player);
    Assert.Equal("Beanie", player.hat.sprite.name);
    Assert.True(Up("menu"));
    Assert.False(Up("hud"));
    // Compared after a new Game to show the first one saved the hair colour it picked.
    Color hair = Part("_HairColor");
    game = new Game();
    Assert.Equal(hair, Part("_HairColor"));
  }

  [Fact]
  public void PlayShowsTheHudAndEscapeGoesBackToTheMenu()
  {
    Run("click Play");
    Assert.True(Up("hud"));
    Assert.False(Up("menu"));
    Assert.Equal("[AdMob] banner hidden", LastLine("[AdMob]"));
    Run("key Escape");
    Assert.True(Up("menu"));
    Assert.False(Up("hud"));
    Assert.Equal("[AdMob] banner shown", LastLine("[AdMob]"));
  }

  [Fact]
  public void SwipesRunTheAthleteForwardAndCountTheMetersRun()
  {
    var body = player.GetComponent<Rigidbody2D>();
    Run("click Play", "down 600 300");
    for (int i = 0; i < 40; i++)
      Run("move 760 300", "move 600 300");
    Run("wait 100");
    Assert.True(body.velocity.x > 2f);
    // Animation speed tracks half the body speed, so 4 units per second plays at 2.
    Assert.Equal(body.velocity.magnitude * 0.5f, player.GetComponent<Animator>().speed, 3);
    // Forty swipes must count at least 40 meters in the saved total.
    Assert.True(PlayerPrefs.GetInt("MetersRun") >= 40);
    Assert.Contains("on YOUR_METERS_RUN_ACHIEVEMENT_ID", LastLine("[Play Games]"));
  }

  [Fact]
  public void AnUpwardSwipeVaultsAndTheJumpLiftsTheAthlete()
  {
    Run("click Play", "down 600 300", "move 760 300", "move 600 300", "move 600 700");
    Assert.True(player.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("vault"));
    Run("up", "wait 25");
    Assert.True(player.transform.position.y > 0.7f);
    Assert.Equal(1, PlayerPrefs.GetInt("Jumps"));
    // The head sits 0.75 + 0.14 = 0.89 units above the athlete's origin.
    Assert.Equal(0.75f + 0.14f, player.head.transform.position.y - player.transform.position.y, 3);
  }

  [Fact]
  public void TouchingTheAthleteInTheAirAimsChargesAndThrows()
  {
    RunUpAndJump();
    Vector3 at = Camera.main.WorldToScreenPoint(player.transform.position);
    Run($"down {at.x:0} {at.y:0}", $"move {at.x - 120:0} {at.y - 120:0}", "wait 10");
    Assert.InRange(player.GetComponent<Rigidbody2D>().rotation, 5f, 25f);
    // Ten steps of holding must build force past 5.5 × 3.8 = 20.9.
    Assert.True(player.GetForce() > 5.5f * 3.8f);
    Run("up", "wait 10");
    var javelin = player.lastThrownJavelin;
    // The camera switches from the athlete to follow the thrown javelin.
    Assert.Same(javelin.transform, game.cameraMovement.player);
    Assert.True(javelin.GetComponent<Rigidbody2D>().velocity.x > player.GetComponent<Rigidbody2D>().velocity.x + 10f);
    Assert.Equal(PlayerPrefs.GetFloat("JavelinColorR"), javelin.GetComponent<Renderer>().material.color.r);
    Assert.Equal("[AdMob] banner shown", LastLine("[AdMob]"));
  }

  [Fact]
  public void LandingPastTheFoulLineWithoutAThrowDisqualifiesAndResetAllStartsOver()
  {
    RunUpAndJump(held: 150);
    Run("wait 100");
    Assert.True(Up("disqualified"));
    Assert.Equal("[AdMob] banner shown", LastLine("[AdMob]"));
    Run("click ResetAll");
    Assert.False(Up("disqualified"));
    Assert.Equal(0f, player.transform.position.x);
    Assert.Same(player.transform, game.cameraMovement.player);
  }

  [Fact]
  public void LandingShortOfTheLineResetsAndAfterAThrowLandingPastItIsNoFoul()
  {
    RunUpAndJump();
    Run("wait 60");
    Assert.True(player.transform.position.x < player.pole.position.x);
    Assert.True(player.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("run"));
    Run("click ResetAll");
    RunUpAndJump(held: 150);
    Throw();
    Run("wait 60");
    Assert.True(player.transform.position.x > player.pole.position.x);
    Assert.False(Up("disqualified"));
  }

  [Fact]
  public void TheJavelinFliesAlongItsPathLandsAndSetsThePersonalBest()
  {
    RunUpAndJump();
    var javelin = Throw();
    var body = javelin.GetComponent<Rigidbody2D>();
    Run("wait 20");
    // The javelin points along its velocity to the nearest degree; velocity (10, 10) gives 45.
    Assert.Equal(Mathf.Atan2(body.velocity.y, body.velocity.x) * Mathf.Rad2Deg, body.rotation, 0);
    Land(javelin);
    Assert.Equal(Vector2.zero, body.velocity);
    // Meters are units past the pole times 2.5, so 4 units past is 10.00 m.
    float distance = (javelin.transform.position.x - player.pole.position.x) * 2.5f;
    Assert.Equal(distance, PlayerPrefs.GetFloat("PersonalBest"));
    Assert.True(Up("personal best"));
    Assert.Equal(string.Format("{0:0.00} m", distance), player.personalBestImage.GetComponentInChildren<UnityEngine.UI.Text>().text);
    // The leaderboard gets hundredths of a meter, floored: 10.237 m submits 1023.
    Assert.Contains($"score {(long)Mathf.Floor(distance * 100)} to ", output.ToString());
    Run("wait 110");
    Assert.False(Up("personal best"));
  }

  [Fact]
  public void TheFirstLandingIsABestALongerOneBeatsItAndAShorterLastOneIsWellThrown()
  {
    RunUpAndJump();
    // Dragging up and behind sends the javelin to land behind the pole, a negative distance that
    // still counts as the first best.
    Land(Throw(-120, 120));
    float first = PlayerPrefs.GetFloat("PersonalBest");
    Assert.True(first < 0f);
    Assert.True(Up("personal best"));
    Run("click ResetAll");
    RunUpAndJump();
    Land(Throw());
    float best = PlayerPrefs.GetFloat("PersonalBest");
    Assert.True(best > first);
    Run("click ResetAll", "wait 100");
    RunUpAndJump();
    Land(Throw(-120, 120));
    Assert.Equal(best, PlayerPrefs.GetFloat("PersonalBest"));
    // A landing short of the best shows "well thrown" and leaves the best unchanged.
    Assert.True(Up("well thrown"));
    Assert.False(Up("personal best"));
  }

  [Fact]
  public void TheHudAndTheCameraFollowTheAthlete()
  {
    Run("click Play", "down 600 300");
    for (int i = 0; i < 10; i++)
      Run("move 760 300", "move 600 300");
    var view = game.cameraMovement;
    float x = player.transform.position.x;
    // Only the number before the space is parsed, and compared to whole meters.
    Assert.Equal((x - player.pole.position.x) * 2.5f, float.Parse(view.distanceText.text.Split(' ')[0]), 0);
    Assert.Equal("n/a", view.bestText.text);
    Assert.Equal(x, view.ground.position.x, 0.1f);
    // The second background snaps to multiples of 5.12; at x = 12 it sits at 2 × 5.12 = 10.24.
    Assert.Equal((int)(x / 5.12f) * 5.12f, view.bg2.position.x, 0.1f);
    Assert.InRange(Camera.main.transform.position.x - x, 1.5f, 2f);
    // Height shows twice the athlete's y, so y = 1.3 reads "2.60 m".
    Assert.Equal(string.Format("{0:0.00} m", player.transform.position.y * 2), view.heightText.text);
  }

  [Fact]
  public void BirdsAreSpawnedAtIntervalsAndFlySidewaysFacingTheirWay()
  {
    Run("wait 70");
    var birds = Engine.FindObjectsOfType<Bird>();
    Assert.Equal(2, birds.Count);
    foreach (var bird in birds)
    {
      Vector3 before = bird.transform.position;
      Run("wait 1");
      Assert.Equal(before.y, bird.transform.position.y);
      // A bird moving right has x scale -1 and one moving left has 1, so its sprite faces its way.
      Assert.Equal(bird.transform.position.x > before.x ? -1f : 1f, bird.transform.localScale.x);
    }
  }

  [Fact]
  public void AtTheCapAnOffScreenBirdIsReusedInsteadOfANewOne()
  {
    Run("wait 400");
    var birds = Engine.FindObjectsOfType<Bird>();
    Assert.Equal(game.birdSpawner.amount, birds.Count);
    // Moves the first bird far off-screen; 30 steps later the count is unchanged and its y
    // differs, so the spawner moved it back rather than adding a bird.
    birds[0].transform.position = new Vector3(1000f, 1000f, 0f);
    Run("wait 30");
    Assert.Equal(game.birdSpawner.amount, Engine.FindObjectsOfType<Bird>().Count);
    Assert.NotEqual(1000f, birds[0].transform.position.y);
  }

  [Fact]
  public void AJavelinThroughABirdCarriesItAndWinsAHatThatThePanelShows()
  {
    RunUpAndJump();
    var javelin = Throw();
    var bird = HitABird(javelin);
    Assert.Equal(javelin.transform.position, bird.transform.position);
    Assert.False(bird.GetComponent<Collider2D>().enabled);
    var feathers = Engine.FindObjectsOfType<Transform>().First(t => t.name == "Feathers(Clone)").gameObject;
    Assert.True(Up("new hat"));
    string won = game.birdSpawner.hatImage.sprite.name;
    Assert.Equal(1, PlayerPrefs.GetInt("HasHat" + player.hats.FindIndex(h => h.name == won)));
    Run("wait 60");
    // Unity objects compare false once destroyed, so this shows the feathers were removed.
    Assert.False(feathers);
    Assert.Equal(Vector2.zero, game.panels["new hat"].GetComponent<RectTransform>().anchoredPosition);
    Run("wait 100");
    Assert.False(Up("new hat"));
  }

  [Fact]
  public void ABirdHitWithOneHatOwnedAlwaysWinsAHatNotOwned()
  {
    // The random state carries on across iterations, so each fresh install draws a different hat,
    // and none may be the Beanie it already owns.
    for (int i = 0; i < 30; i++)
    {
      PlayerPrefs.DeleteAll();
      game = new Game();
      RunUpAndJump();
      HitABird(Throw());
      Assert.NotEqual("Beanie", game.birdSpawner.hatImage.sprite.name);
    }
  }

  [Fact]
  public void SwipesCountTheSameOnAHalfWidthScreenWithHalfTheDistance()
  {
    float Speed(int width, int swipe)
    {
      // Height is 9/16 of width in integer math: 1280 gives 720, 640 gives 360.
      Screen.SetResolution(width, width * 9 / 16, false);
      game = new Game();
      Run("click Play", "down 100 100");
      for (int i = 0; i < 20; i++)
        Run($"move {100 + swipe} 100", "move 100 100");
      return player.GetComponent<Rigidbody2D>().velocity.x;
    }
    // A half-length swipe on a half-width screen must give the same speed to four decimals.
    Assert.Equal(Speed(1280, 160), Speed(640, 80), 4);
  }

  [Fact]
  public void CustomizeSetsAPartsColourOnTheSharedMaterialAndKeepsItOnRestart()
  {
    Run("click OpenCustomize", "click ShowColors", "click ShirtColor");
    Assert.True(Up("customize"));
    Assert.Equal(game.controls["ShowColors"].transform.position, player.panelUnderline.transform.position);
    Assert.Equal(game.controls["ShirtColor"].transform.position, player.colorsUnderline.transform.position);
    Assert.Equal(PlayerPrefs.GetFloat("ShirtColorG"), player.greenSlider.value);
    Run("click Red 0.25");
    var material = player.GetComponent<Renderer>().material;
    Assert.Equal(0.25f, material.GetColor("_ShirtColor").r);
    // The head and sample image share the athlete's material, so one colour change shows on all
    // three.
    Assert.Same(material, player.head.material);
    Assert.Same(material, player.sampleImage.material);
    Run("click CloseCustomize");
    Assert.False(Up("customize"));
    game = new Game();
    Assert.Equal(0.25f, Part("_ShirtColor").r);
  }

  [Fact]
  public void EachColourButtonPointsTheSlidersAtItsOwnPart()
  {
    var parts = new[] { "Hair", "Skin", "Shirt", "Shorts", "Shoe", "Javelin" };
    for (int i = 0; i < parts.Length; i++)
      Run($"click {parts[i]}Color", "click Blue " + (i / 10f).ToString(CultureInfo.InvariantCulture));
    for (int i = 0; i < parts.Length; i++)
    {
      Run($"click {parts[i]}Color");
      Assert.Equal(i / 10f, player.blueSlider.value);
      Assert.Equal(i / 10f, Part($"_{parts[i]}Color").b);
    }
  }

  [Fact]
  public void TheHatListWrapsAroundAndTheWornHatComesBack()
  {
    // With HatsSaved set, only the HasHat keys count, so the owned hats are indexes 0, 1 and 3.
    PlayerPrefs.SetInt("HatsSaved", 1);
    foreach (int i in new[] { 0, 1, 3 })
      PlayerPrefs.SetInt("HasHat" + i, 1);
    game = new Game();
    Run("click OpenCustomize", "click ShowHats");
    Assert.True(game.hatList.activeSelf);
    Assert.Equal(new[] { "Top hat", "Beanie", "Cap" }, HatList());
    // Stepping left from the Beanie wraps the three owned hats so the Cap appears on the right.
    Run("click DecrementHat");
    Assert.Equal("Top hat", player.hat.sprite.name);
    Assert.Equal(new[] { "Cap", "Top hat", "Beanie" }, HatList());
    Run("click IncrementHat", "click IncrementHat");
    game = new Game();
    Assert.Equal("Cap", player.hat.sprite.name);
  }

  [Fact]
  public void WithNoHatsOwnedTheHatsTabHidesTheList()
  {
    PlayerPrefs.DeleteAll();
    PlayerPrefs.SetInt("HatsSaved", 1);
    game = new Game();
    Run("click OpenCustomize", "click ShowHats", "click IncrementHat");
    // With no hat owned, the list hides and stepping leaves the hat sprite empty.
    Assert.False(game.hatList.activeSelf);
    Assert.Null(player.hat.sprite);
  }

  [Fact]
  public void APersonalBestSavedUnderAnOlderVersionIsWipedAtStart()
  {
    // A missing key (version 0) or version 1 wipes the best, version 2 keeps it, and every case
    // ends stored as 2.
    foreach (var (version, kept) in new[] { (0, false), (1, false), (2, true) })
    {
      PlayerPrefs.DeleteAll();
      PlayerPrefs.SetFloat("PersonalBest", 50f);
      if (version > 0)
        PlayerPrefs.SetInt("VersionNumber", version);
      game = new Game();
      Assert.Equal(kept, PlayerPrefs.HasKey("PersonalBest"));
      Assert.Equal(2, PlayerPrefs.GetInt("VersionNumber"));
    }
  }

  [Fact]
  public void MenuButtonsResetTheBestOpenThePlayGamesScreensAndExit()
  {
    PlayerPrefs.SetFloat("PersonalBest", 42f);
    // One step lets the HUD read the saved best into its text.
    Run("wait 1");
    Assert.Equal(string.Format("{0:0.00} m", 42f), game.cameraMovement.bestText.text);
    Run("click ResetPersonalBest");
    Assert.Equal("n/a", game.cameraMovement.bestText.text);
    Run("click Achievements");
    Assert.Equal("[Play Games] achievements screen", LastLine("[Play Games]"));
    Run("click Leaderboards");
    Assert.Equal("[Play Games] leaderboard screen YOUR_LEADERBOARD_ID", LastLine("[Play Games]"));
    bool quit = false;
    Action onQuit = () => quit = true;
    Application.quitting += onQuit;
    Run("click Exit");
    // Unsubscribed before asserting so later tests do not inherit the handler.
    Application.quitting -= onQuit;
    Assert.True(quit);
  }
}
