/*
 * These xUnit tests drive the game through text commands sent to Program.Run, then check the
 * returned screen text, PlayerPrefs and scene objects. Launch clears and seeds PlayerPrefs, builds
 * the scene and lets it settle. Run, LostShot, DropIntoHole and Playing build each test's actions
 * and checks on top of that. The tests share static state (the GameController instance,
 * PlayerPrefs and Console output), so parallel runs are turned off and every test calls Launch
 * before touching Game or Ball.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the example's scene afresh with empty PlayerPrefs and plays through its commands.
public class GameTests
{
    /// <summary>
    /// Reads the singleton on each access, so after Program.Build it refers to the newly built
    /// controller.
    /// </summary>
    static GameController Game { get { return GameController._Instance; } }
    /// <summary>
    /// Read fresh on each access; tests copy it into locals to compare positions before and after
    /// commands.
    /// </summary>
    static Vector3 Ball { get { return Game.player.transform.position; } }

    /// <summary>
    /// Int values go through SetInt and anything else is cast to string, so a value of another type
    /// throws InvalidCastException.
    /// </summary>
    static string Launch(params (string key, object value)[] prefs)
    {
        // Clearing first keeps coins, skins and scores saved by an earlier test from leaking into
        // this one.
        PlayerPrefs.DeleteAll();
        foreach (var (key, value) in prefs)
        {
            if (value is int i) PlayerPrefs.SetInt(key, i);
            else PlayerPrefs.SetString(key, (string)value);
        }
        // Prefs are written before the build so that start-up code can read them.
        Program.Build(1);
        // The one-second wait lets start-up finish; the screen it returns is what the launch tests
        // inspect.
        return Program.Run("wait 1");
    }

    /// <summary>
    /// Only the last command's screen is returned, and with no commands the result is null.
    /// </summary>
    static string Run(params string[] commands)
    {
        string screen = null;
        foreach (string command in commands) screen = Program.Run(command);
        return screen;
    }

    // A shot up and to the left that leaves the screen and comes back.
    static string LostShot()
    {
        // The one-second wait gives the lost ball time to come back, so the next command finds it
        // at rest.
        return Run("drag 150 -150", "wait 1");
    }

    static bool Playing(string clip)
    {
        var sources = new List<AudioSource>();
        // The false argument leaves inactive children out, so a source on a disabled object never
        // counts as playing.
        GameObject.Find("AudioUtil").GetComponentsInChildren(false, sources);
        // True if any active source under AudioUtil has a clip of that name and is currently
        // playing.
        return sources.Any(s => s.clip.name == clip && s.isPlaying);
    }

    // Puts the ball above the hole's mouth and lets it go without force.
    static void DropIntoHole()
    {
        Vector3 hole = Game.Hole.transform.position;
        // The ball is placed 8 units straight above the hole's position on the same x.
        Game.player.transform.position = new Vector3(hole.x, hole.y + 8, 0);
        // The tiny drag releases the ball, and the half-second wait lets it fall in before the
        // caller checks the result.
        Run("drag 0 5", "wait 0.5");
    }

    [Fact]
    public void LaunchRestoresSavedCoinsSkinAndScene()
    {
        // Each saved key is paired with the asset name that the assertions below expect to see.
        string screen = Launch(("Coin", 7), ("SkinPath", "Textures/ball_2_skin"), ("CurrMap", "Materials/map2"), ("CurrBg", "Textures/scene_2_bg_2"), ("CurrHole", "Textures/Ball hole_2"));
        Assert.Contains("StartPanel: [startBtn] [shopBtn] [adsBtn] golds=7", screen);
        Assert.Equal("ball_2_skin", Game.player.skin.sprite.name);
        // All 4 terrain segments must use the saved material, not just the first one.
        Assert.Equal(4, MapManager._Instance.terrainList.Count);
        Assert.All(MapManager._Instance.terrainList, t => Assert.Equal("map2", t.GetComponent<MeshRenderer>().material.name));
        Assert.Equal("scene_2_bg_2", GameObject.Find("sceneBg").GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("Ball hole_2", Game.Hole.holeSprite.sprite.name);
        Assert.True(Game.adsDemo.isVideoLoaded);
    }

    [Fact]
    public void StartShowsTheGamePanelPlacesTheHoleInADipAheadAndRequestsAds()
    {
        Launch(("BestScore", 3), ("Coin", 5));
        var log = new StringWriter();
        // Console output is captured from here on, so the ad requests logged by the start click
        // can be checked.
        System.Console.SetOut(log);
        string screen = Run("click startBtn");
        Assert.Contains("GamePanel: [testBtn] ball ball ball ball scoreText=0 bestScore=3 golds=5", screen);
        Assert.DoesNotContain("StartPanel", screen);
        float x = Game.Hole.transform.position.x;
        Assert.True(Game.Hole.gameObject.activeSelf && x > Ball.x + 5);
        // Casts upward from y = 0 against layer 8 only and returns the height of the ground hit at
        // that x.
        float Ground(float at) => Physics2D.Raycast(new Vector2(at, 0), Vector2.up, float.PositiveInfinity, 1 << 8).point.y;
        // The ground under the hole is lower than the average of the ground one unit to each side,
        // which means the hole sits in a dip.
        Assert.True(Ground(x) < (Ground(x - 1) + Ground(x + 1)) / 2);
        Assert.True(Playing("bgMusic"));
        Assert.Contains("banner requested", log.ToString());
        Assert.Contains("interstitial requested", log.ToString());
    }

    [Fact]
    public void DraggingAimsAndTheShotFliesLandsRestsAndIsCounted()
    {
        Launch();
        Run("click startBtn");
        Vector3 start = Ball, centre = new Vector3(640, 360, 0);
        // Pressing and then moving with the button held aims the shot; each short wait gives the
        // game a frame to react.
        Input.SetMouse(centre, true);
        Run("wait 0.05");
        Input.SetMouse(centre + new Vector3(-50, -30, 0), true);
        Run("wait 0.05");
        var segments = new List<SpriteRenderer>();
        Game.player.line.GetComponentsInChildren(false, segments);
        // The third aim segment must have this exact green, and the fourth the alpha checked on
        // the next line.
        Assert.Equal(new Color(13f / 255, 249f / 255, 38f / 255), segments[2].color);
        Assert.Equal(163 / 255f, segments[3].color.a);
        // The camera zooms out past size 10 while aiming and goes back to exactly 10 once the ball
        // is released.
        Assert.True(Camera.main.orthographicSize > 10);
        Input.SetMouse(centre + new Vector3(-50, -30, 0), false);
        Run("wait 0.1");
        // Dragging down and to the left launches the ball to the right and upward.
        Assert.True(Ball.x > start.x && Ball.y > start.y);
        Assert.Equal(10, Camera.main.orthographicSize);
        string screen = Run("wait 5");
        Assert.Contains("shots=1", screen);
        // The first of the four ball icons is dimmed after one counted shot.
        Assert.Contains("ball(dim) ball ball ball", screen);
        Assert.Equal(BallState.Normal, Game.player.ballState);
        Assert.True(Playing("lockDown"));

        Vector3 rest = Ball;
        screen = LostShot();
        Assert.Contains("shots=2", screen);
        // A lost ball comes back to within 0.01 of where the previous shot came to rest.
        Assert.True(Vector3.Distance(rest, Ball) < 0.01f);

        // A shot taken as soon as a lost ball is back flies on and is not counted yet.
        Run("drag 150 -150");
        while (Game.player.ballState == BallState.Move) Run("wait 0.02");
        screen = Run("drag -50 -30", "wait 0.1");
        Assert.Contains("shots=3", screen);
        // The shot taken right away still moves the ball more than half a unit past the earlier
        // resting point.
        Assert.True(Ball.x > rest.x + 0.5f);
    }

    [Fact]
    public void ABallInTheHoleHopsOutScoresAndTheGameMovesOn()
    {
        Launch();
        Run("click startBtn");
        // Snapshots are taken before scoring so that the camera and hole movement can be measured.
        Vector3 hole = Game.Hole.transform.position, camera = Game.CameraTR.position;
        DropIntoHole();
        // The perfect marker and the particle effect are checked straight after the drop, before
        // any further wait.
        Assert.True(GameObject.Find("perfect") != null && Game.Hole.saHuaEffect.GetComponent<ParticleSystem>().isPlaying);
        string screen = Run("wait 3");
        Assert.Contains("score=1 coins=0 shots=0", screen);
        Assert.Equal(1, PlayerPrefs.GetInt("BestScore"));
        // The ball hops out above the hole, within 1 unit of its x and more than 4.5 units above
        // it.
        Assert.True(Mathf.Abs(Ball.x - hole.x) < 1 && Ball.y > hole.y + 4.5f);
        Assert.True(Game.CameraTR.position.x > camera.x && Game.Hole.transform.position.x > Ball.x + 5);
        // Between 2 and 4 coins are spawned for the next hole.
        Assert.InRange(GameObject.Find("CoinManager").transform.childCount, 2, 4);
    }

    [Fact]
    public void TouchingACoinAddsItToTheSavedCoins()
    {
        Launch();
        Run("click startBtn");
        DropIntoHole();
        Run("wait 3");
        // Putting the ball on the first object named coin is enough to collect it within 0.1
        // seconds.
        Game.player.transform.position = GameObject.Find("coin").transform.position;
        string screen = Run("wait 0.1");
        Assert.Contains("coins=1", screen);
        Assert.Contains("goldAnimation=+1", screen);
        Assert.Equal(1, PlayerPrefs.GetInt("Coin"));
    }

    [Fact]
    public void AfterTheThirdShotAnExtraBallCostsTwoCoinsOnlyWhenThereAreEnough()
    {
        // With 3 coins one extra ball at 2 is affordable, which leaves 1 coin, too few for a
        // second.
        Launch(("Coin", 3));
        Run("click startBtn");
        LostShot();
        // After two lost shots the button is still hidden, and it appears with the third.
        Assert.DoesNotContain("addBallBtn", LostShot());
        Assert.Contains("[addBallBtn]", LostShot());
        string screen = Run("click addBallBtn");
        // Buying an extra ball takes the shot count from 3 back to 2 and the coins from 3 to 1.
        Assert.Contains("coins=1 shots=2", screen);
        Assert.Contains("[addBallBtn]", LostShot());
        screen = Run("click addBallBtn");
        // With only 1 coin the click changes nothing except hiding the button.
        Assert.Contains("coins=1 shots=3", screen);
        Assert.DoesNotContain("addBallBtn", screen);
    }

    [Fact]
    public void TheFourthShotEndsTheGameAndTheCountdownResetsTheRound()
    {
        Launch();
        Vector3 camera = Game.CameraTR.position;
        Run("click startBtn");
        // A non-zero score lets the reset to 0 be seen.
        Game.AddScore(2);
        for (int i = 0; i < 3; i++) LostShot();
        string screen = LostShot();
        Assert.Contains("state=GameOver", screen);
        Assert.Contains("GameOverPanel: [secondBtn] [restartBtn] filedImage", screen);
        Assert.False(Playing("bgMusic"));
        // The game is still over after 3 seconds and has reset by 4, so the countdown ends between
        // the two.
        screen = Run("wait 3");
        Assert.Contains("state=GameOver", screen);
        screen = Run("wait 1");
        Assert.Contains("state=Start score=0 coins=0 shots=0", screen);
        Assert.Contains("StartPanel:", screen);
        Assert.DoesNotContain("GameOverPanel", screen);
        Assert.Equal(camera, Game.CameraTR.position);
        // The reset puts the ball back within 0.5 units of StartPoint's x.
        Assert.True(Mathf.Abs(GameObject.Find("StartPoint").transform.position.x - Ball.x) < 0.5f);
    }

    [Fact]
    public void ASecondChanceVideoRefillsTheShotsOncePerRound()
    {
        Launch();
        Run("click startBtn");
        for (int i = 0; i < 4; i++) LostShot();
        string screen = Run("click secondBtn");
        Assert.Contains("state=Game score=0 coins=0 shots=0", screen);
        Assert.DoesNotContain("GameOverPanel", screen);
        Run("wait 0.5");
        Assert.True(Playing("bgMusic"));
        // A fresh video is loaded so the second game over is not caused by a missing video; only
        // restartBtn is offered, because the chance was already used.
        Game.RequestVidioAds();
        for (int i = 0; i < 4; i++) screen = LostShot();
        Assert.Contains("GameOverPanel: [restartBtn]", screen);
        Assert.Contains("state=Start ", Run("wait 4"));
    }

    [Fact]
    public void ASecondChanceTapWithNoVideoReadyRequestsOneAndTheCountdownGoesOn()
    {
        Launch();
        Run("click startBtn");
        // Marking the video as not loaded forces the path where the tap has to request one.
        Game.adsDemo.isVideoLoaded = false;
        for (int i = 0; i < 4; i++) LostShot();
        Run("click secondBtn");
        Assert.True(Game.adsDemo.isVideoLoaded);
        Assert.Contains("state=Start ", Run("wait 4"));
    }

    [Fact]
    public void AVideoOnTheStartPanelGivesTwentyCoinsThenWaitsSixtySeconds()
    {
        Launch();
        string screen = Run("click adsBtn");
        Assert.Contains("coins=20", screen);
        Assert.DoesNotContain("adsBtn", screen);
        Assert.Equal(20, PlayerPrefs.GetInt("Coin"));
        Assert.Contains("golds=20", Run("wait 1"));
        // The button stays hidden 19.5 seconds after the reward and is back by 20.5.
        Assert.DoesNotContain("adsBtn", Run("wait 18.5"));
        Assert.Contains("[adsBtn]", Run("wait 1"));
    }

    [Fact]
    public void TheShopListsScenesAndBallsWithPricesLocksAndTicks()
    {
        Launch();
        string screen = Run("click shopBtn");
        // The first scene is owned and ticked at no cost, and the second is locked at 50.
        Assert.Contains("ShopPanel: [closeBtn] [mapBtn] [ballBtn] golds=0 [bg] mapImage tick goldNum=0 [bg] mapImage lock goldNum=50", screen);
        screen = Run("click ballBtn");
        Assert.Contains("golds=0 [bg] ballImage tick goldNum=0 [bg] ballImage lock goldNum=30", screen);
        Assert.DoesNotContain("ShopPanel", Run("click closeBtn"));
    }

    [Fact]
    public void ALockedSceneIsBoughtOnlyWithEnoughCoinsAndAppliedNowAndAtNextLaunch()
    {
        Launch(("Coin", 40));
        Run("click shopBtn");
        // Clicks the second bg entry; with 40 of the 50 coins nothing is bought.
        string screen = Run("click bg 2");
        Assert.Contains("coins=40", screen);
        Assert.Contains("tick goldNum=0 [bg] mapImage lock goldNum=50", screen);
        // 40 + 20 = 60 coins, and buying at 50 leaves the 10 checked below.
        Game.AddCoin(20);
        screen = Run("click bg 2");
        Assert.Contains("coins=10", screen);
        Assert.Contains("[bg] mapImage goldNum=0 [bg] mapImage tick goldNum=50", screen);
        Assert.Equal("map2", MapManager._Instance.terrainList[0].GetComponent<MeshRenderer>().material.name);
        Assert.Equal("Ball hole_2", Game.Hole.holeSprite.sprite.name);

        // PlayerPrefs are kept here, so the rebuilt scene loads the bought map on every segment,
        // including the last.
        Program.Build(2);
        Run("wait 1");
        Assert.Equal("map2", MapManager._Instance.terrainList[3].GetComponent<MeshRenderer>().material.name);
        // Choosing the owned first scene costs nothing, so the coins stay at 10.
        screen = Run("click shopBtn", "click bg 1");
        Assert.Contains("coins=10", screen);
        Assert.Contains("[bg] mapImage tick goldNum=0 [bg] mapImage goldNum=50", screen);
        Assert.Equal("scene_1_bg_2", GameObject.Find("sceneBg").GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void ABoughtBallSkinIsAppliedAndSaved()
    {
        // 35 coins minus the 30 price leaves 5.
        Launch(("Coin", 35));
        Run("click shopBtn", "click ballBtn");
        string screen = Run("click bg 2");
        Assert.Contains("coins=5", screen);
        Assert.Contains("[bg] ballImage goldNum=0 [bg] ballImage tick goldNum=30", screen);
        Assert.Equal("ball_2_skin", Game.player.skin.sprite.name);
        Assert.Equal("Textures/ball_2_skin", PlayerPrefs.GetString("SkinPath"));
        // The flag saved under Ball20001 records that the skin is owned.
        Assert.Equal(1, PlayerPrefs.GetInt("Ball20001"));
    }

    [Fact]
    public void TheCameraFollowsAHighShotAndComesBack()
    {
        Launch();
        Run("click startBtn");
        float y = Game.CameraTR.position.y;
        // A straight downward drag fires the ball upward, and the camera has risen more than 5
        // units within 0.7 seconds.
        Run("drag 0 -200", "wait 0.7");
        Assert.True(Game.CameraTR.position.y > y + 5);
        Run("wait 4");
        // After the ball comes down the camera returns to its old height, compared to 3 decimal
        // places.
        Assert.Equal(y, Game.CameraTR.position.y, 3);
    }

    [Fact]
    public void TheTestButtonShowsPerfectAndMyDebugLogsOnlyWhenOn()
    {
        Launch();
        Assert.Contains(" perfect", Run("click startBtn", "click testBtn"));
        var log = new StringWriter();
        System.Console.SetOut(log);
        MyDebug.Log("on");
        MyDebug.isShowLog = false;
        MyDebug.Log("off");
        MyDebug.isShowLog = true;
        // Only the message logged while isShowLog was true reaches the output.
        Assert.Equal("on", log.ToString().Trim());
    }

    [Fact]
    public void TheBestScoreOnlyRises()
    {
        Launch();
        Run("click startBtn");
        Game.AddScore(1);
        Game.AddScore(1);
        Game.ResetGame();
        Game.AddScore(1);
        Assert.Equal(1, Game.Score);
        // The best score keeps the 2 reached before the reset even though the current score is 1.
        Assert.Equal(2, PlayerPrefs.GetInt("BestScore"));
    }

    [Fact]
    public void TheHoleGoesToTheFlattestDip()
    {
        Launch();
        var ground = MapManager._Instance.terrainList[0].GetComponent<EdgeCollider2D>();
        // A dip on a slope at x = 14, then one on level ground at x = 26.
        ground.points = new[] { new Vector2(-50, 20), new Vector2(-36.5f, 26.75f), new Vector2(-36, 26.5f), new Vector2(-35.5f, 27.25f), new Vector2(-30, 30), new Vector2(-24.5f, 30), new Vector2(-24, 29.5f), new Vector2(-23.5f, 30), new Vector2(0, 30) };
        Game.player.transform.position = new Vector3(5, 27, 0);
        Game.randomPos.GetRandomPos();
        // The level dip at 26 wins over the sloped dip at 14.
        Assert.Equal(26f, Game.Hole.transform.position.x);

        // With no dip in reach the hole goes to the end of the range, 4 units inside the screen.
        ground.points = new[] { new Vector2(-50, 30), new Vector2(0, 30) };
        Game.randomPos.GetRandomPos();
        // Compared to 3 decimal places against the right screen edge, mapped to world x, minus 4.
        Assert.Equal(Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0, 0)).x - 4, Game.Hole.transform.position.x, 3);
    }

    [Fact]
    public void TheOldestTerrainSegmentMovesAheadWithoutASeam()
    {
        Launch();
        List<TerrainEditor2D> list = MapManager._Instance.terrainList;
        TerrainEditor2D oldest = list[0];
        // The seam is the last vertex of the newest segment, recorded before the oldest one moves.
        Vector3 seam = list[3].GetLastVertexPos();
        // Putting the ball far ahead at x = 151 triggers the oldest segment to move.
        Game.player.transform.position = new Vector3(151, 40, 0);
        Run("wait 0.05");
        // The same segment object moves from the front of the list to the end.
        Assert.Same(oldest, list[3]);
        Assert.Equal(250, oldest.transform.position.x);
        // Its first collider point, offset by its new position, lines up in height with the old
        // last vertex.
        Assert.Equal(seam.y, oldest.transform.position.y + oldest.GetComponent<EdgeCollider2D>().points[0].y, 3);
    }
}
