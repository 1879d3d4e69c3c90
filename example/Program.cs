// Does the engine's part for the golf game: builds the scene that the Unity scene file would
// hold, runs frames at 60 a second, reads commands (wait S, click NAME [N], drag DX DY) from
// standard input and prints what the screen shows after each one.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        // The seed comes from the first argument, else from the tick count, so passing the same
        // number repeats the same Random sequence; an argument that is not a number makes
        // int.Parse throw.
        Build(args.Length > 0 ? int.Parse(args[0]) : Environment.TickCount);
        string line;
        // Reads until end of input, where ReadLine gives null; blank lines are skipped here, which
        // Run relies on, since it takes the first word without a check.
        while ((line = Console.ReadLine()) != null)
            if (line.Trim().Length > 0) Console.WriteLine(Run(line));
    }

    /// <summary>
    /// SetParent with false keeps the given local values, so x and y are relative to parent, or
    /// world coordinates when parent is null; components are added in the order given.
    /// </summary>
    static GameObject Make(string name, Transform parent, float x, float y, params Type[] components)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        foreach (Type type in components) go.AddComponent(type);
        return go;
    }

    /// <summary>Builds a fresh scene with every public field wired as the Inspector would.</summary>
    public static void Build(int seed)
    {
        Engine.UnloadScene();
        UnityEngine.Random.InitState(seed);

        // CameraFollow records the camera's orthographic size and y when it wakes, so 32 and 10
        // are set before it is added; BGManager's Awake reads Camera.main, which needs the
        // MainCamera tag set here.
        GameObject camera = Make("Main Camera", null, 0, 32, typeof(Camera));
        camera.tag = "MainCamera";
        camera.GetComponent<Camera>().orthographicSize = 10;
        var cameraFollow = camera.AddComponent<CameraFollow>();
        GameObject canvas = Make("Canvas", null, 0, 0, typeof(GraphicRaycaster));
        GameObject eventSystem = Make("EventSystem", null, 0, 0, typeof(EventSystem));

        GameObject mapManager = Make("MapManager", null, 0, 0, typeof(MapManager));
        GameObject terrain = Make("Terrain", mapManager.transform, 0, 0, typeof(TerrainEditor2D), typeof(MeshRenderer), typeof(EdgeCollider2D));
        // Layer 8 is the only layer CoinManager's ground ray hits (mask 1 << 8), so coins are
        // placed on this terrain's surface.
        terrain.layer = 8;
        terrain.tag = "Terrain";
        Make("Cap", terrain.transform, 0, 0, typeof(MeshRenderer));
        GameObject startPoint = Make("StartPoint", mapManager.transform, 5, 45);

        GameObject ball = Make("Player", null, 5, 34, typeof(Rigidbody2D), typeof(CircleCollider2D));
        ball.tag = "Player";
        // The 0.6 radius matches the ball's share of CoinManager's 1.1 pickup distance.
        ball.GetComponent<CircleCollider2D>().radius = 0.6f;
        GameObject skin = Make("skin", ball.transform, 0, 0, typeof(SpriteRenderer));
        GameObject forceLine = Make("line", ball.transform, 0, 0);
        forceLine.SetActive(false);
        // Ten segments spaced 0.3 apart, from x 0.5 to 3.2 along the hidden force line.
        for (int i = 0; i < 10; i++) Make("segment", forceLine.transform, 0.5f + i * 0.3f, 0, typeof(SpriteRenderer));
        GameObject trail = Make("trail", ball.transform, 0, 0);

        // The hole's trigger is at its mouth, 4.7 above its origin; its bottom lies well below.
        GameObject hole = Make("Hole", null, 0, 0, typeof(BoxCollider2D));
        hole.SetActive(false);
        var mouth = hole.GetComponent<BoxCollider2D>();
        mouth.isTrigger = true;
        mouth.offset = new Vector2(0, 4.7f);
        mouth.size = new Vector2(1.6f, 1.4f);
        // The bottom collider's centre is 3.2 below the mouth's centre at 4.7, and the bottom is
        // wider, 3 against 1.6.
        GameObject bottom = Make("Bottom", hole.transform, 0, 1.5f, typeof(BoxCollider2D));
        bottom.tag = "BottomCollider";
        bottom.GetComponent<BoxCollider2D>().size = new Vector2(3, 1);
        GameObject rayStart = Make("rayStart", hole.transform, 0, 0);
        GameObject pointer = Make("pointer", hole.transform, 0, 0);
        pointer.SetActive(false);
        GameObject holeSprite = Make("holeSprite", hole.transform, 0, 4.7f, typeof(SpriteRenderer));
        GameObject confetti = Make("saHua", hole.transform, 0, 5, typeof(ParticleSystem));
        confetti.SetActive(false);

        // Three markers one unit apart at y 15.
        GameObject randomPos = Make("RandomPos", null, 0, 15);
        GameObject left = Make("left", randomPos.transform, -1, 0);
        GameObject middle = Make("middle", randomPos.transform, 0, 0);
        GameObject right = Make("right", randomPos.transform, 1, 0);

        // The height line is 6 above the camera's start y of 32; CameraFollow keeps the camera
        // that far below the ball once the ball rises past the line.
        GameObject heightLine = Make("HeightLine", null, 5, 38, typeof(BoxCollider2D));
        heightLine.tag = "HeightLine";
        heightLine.GetComponent<BoxCollider2D>().isTrigger = true;
        heightLine.GetComponent<BoxCollider2D>().size = new Vector2(200, 0.2f);

        // BGManager sits at the camera's start position, so its layers start centred in view.
        GameObject bgManager = Make("BGManager", null, 0, 32, typeof(BGManager));
        GameObject coinManager = Make("CoinManager", null, 0, 0, typeof(CoinManager));
        GameObject ads = Make("AdsDemo", null, 0, 0, typeof(AdsDemo));
        GameObject controller = Make("GameController", null, 0, 0, typeof(GameController));

        // Hole, RandomPos and Player are added only after every object they point to exists;
        // GameController, made earlier, gets its fields last.
        var holeScript = hole.AddComponent<Hole>();
        holeScript.pointer = pointer.transform;
        holeScript.rayStart = rayStart.transform;
        holeScript.holeSprite = holeSprite.GetComponent<SpriteRenderer>();
        holeScript.saHuaEffect = confetti;
        var randomScript = randomPos.AddComponent<RandomPos>();
        randomScript.leftPos = left.transform;
        randomScript.middlePos = middle.transform;
        randomScript.rightPos = right.transform;
        randomScript.playerTR = ball.transform;
        randomScript.holeTR = hole.transform;
        holeScript.randomPos = randomScript;
        var map = mapManager.GetComponent<MapManager>();
        map.playerTR = ball.transform;
        map.currTerrain = terrain;
        map.startPointTR = startPoint.transform;
        var player = ball.AddComponent<Player>();
        player.rigidbody = ball.GetComponent<Rigidbody2D>();
        player.skin = skin.GetComponent<SpriteRenderer>();
        player.line = forceLine;
        player.Hole = holeScript;
        player.cameraFollow = cameraFollow;
        player.trail = trail;
        player.eventSystem = eventSystem.GetComponent<EventSystem>();
        player.graphicRaycaster = canvas.GetComponent<GraphicRaycaster>();
        var game = controller.GetComponent<GameController>();
        game.UGUIRoot = canvas.transform;
        game.Hole = holeScript;
        game.CameraTR = camera.transform;
        game.player = player;
        game.randomPos = randomScript;
        game.heightLine = heightLine.transform;
        game.coinManager = coinManager.GetComponent<CoinManager>();
        game.BGManager = bgManager.GetComponent<BGManager>();
        game.adsDemo = ads.GetComponent<AdsDemo>();
    }

    /// <summary>Runs one command and returns what the screen shows after it.</summary>
    public static string Run(string command)
    {
        // Removing empty entries lets extra spaces between words pass.
        string[] words = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words[0])
        {
            case "wait":
                // Seconds become frames at 60 a second, rounded: wait 0.5 runs 30 frames and wait
                // 0.01 runs 1; the invariant culture makes the dot the decimal sign.
                Frames((int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) * 60));
                break;
            case "click":
                var buttons = new List<Button>();
                // Only active buttons under the UI root are gathered, in hierarchy order, then
                // filtered by exact name; N counts from 1, so click shopBtn 2 presses the second
                // match.
                GameController._Instance.UGUIRoot.GetComponentsInChildren(false, buttons);
                buttons.RemoveAll(b => b.name != words[1]);
                int n = words.Length > 2 ? int.Parse(words[2]) : 1;
                // A missing or non-interactable button is skipped silently, but one frame still
                // runs and the screen is still printed.
                if (buttons.Count >= n && buttons[n - 1].interactable) buttons[n - 1].onClick.Invoke();
                Frames(1);
                break;
            case "drag":
                // The drag starts at screen centre and moves by DX, DY pixels in six held steps (i
                // from 0 to 5), one frame each, then releases at the end for one more frame: drag
                // 100 -50 moves 20, -10 per step over 7 frames.
                var centre = new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f, 0);
                var end = centre + new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0);
                for (int i = 0; i <= 5; i++)
                {
                    Input.SetMouse(centre + (end - centre) * (i / 5f), true);
                    Frames(1);
                }
                Input.SetMouse(end, false);
                Frames(1);
                break;
            default:
                // An unknown command runs no frames and prints no screen.
                return "unknown command: " + command;
        }
        return Screen();
    }

    static void Frames(int count)
    {
        // Every frame is a fixed step of 1/60 s.
        for (int i = 0; i < count; i++) Engine.Frame(1f / 60);
    }

    /// <summary>The state line, then a line per open panel with its visible texts and buttons.</summary>
    public static string Screen()
    {
        GameController game = GameController._Instance;
        // The first line: game state, score, coins, shots from GetCurrBallCount, and the world
        // positions of ball, hole and camera.
        var text = new StringBuilder("state=" + game.GameState + " score=" + game.Score + " coins=" + game.Coin + " shots=" + game.GetCurrBallCount()
            + " ball=" + game.player.transform.position + " hole=" + game.Hole.transform.position + " camera=" + game.CameraTR.position);
        for (int i = 0; i < game.UGUIRoot.childCount; i++)
        {
            Transform panel = game.UGUIRoot.GetChild(i);
            // Each active child of the UI root counts as a panel and must carry a BasePanel, whose
            // PanelName heads its line.
            if (!panel.gameObject.activeSelf) continue;
            text.Append("\n" + panel.GetComponent<BasePanel>().PanelName + ":");
            Describe(panel, text);
        }
        return text.ToString();
    }

    static void Describe(Transform parent, StringBuilder text)
    {
        // Walks depth first, skipping an inactive child together with everything under it.
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (!child.gameObject.activeSelf) continue;
            Text label = child.GetComponent<Text>();
            Image image = child.GetComponent<Image>();
            // A Text gives its contents, else a Button its name in brackets, else an Image its
            // name, its fill to two decimals when below 1 (0.25 gives =0.25) and (dim) when its
            // red channel is below 0.5.
            if (label != null) text.Append(" " + child.name + "=" + label.text);
            else if (child.GetComponent<Button>() != null) text.Append(" [" + child.name + "]");
            else if (image != null) text.Append(" " + child.name + (image.fillAmount < 1 ? "=" + image.fillAmount.ToString("F2", CultureInfo.InvariantCulture) : "") + (image.color.r < 0.5f ? "(dim)" : ""));
            // Recursion goes on under every active child, so texts inside a button follow the
            // button's entry.
            Describe(child, text);
        }
    }
}
