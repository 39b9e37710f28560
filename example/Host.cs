// The host's commands: frames, taps and swipes through Input, app pause and quit, and what is visible.
using System;
using System.Globalization;
using System.Linq;
using IxlaVel.Gaming.Engine;
using UnityEngine;

/// <summary>
/// Turns text commands into engine work: each command sets mouse, pause, quit or network state,
/// runs frames through EngineHost.Frame so the game's scripts see the change, and writes a line to
/// the console.
/// </summary>
public static class Host
{
    /// <summary>
    /// A fresh start of the app on the data folder: the scenes registered and the boot scene built.
    /// </summary>
    public static void Start(string dataPath)
    {
        // The engine is reset on the data folder first. The scene builders are registered next,
        // and the boot scene is built last, once they are known.
        EngineHost.Reset(dataPath);
        Scenes.Register();
        EngineHost.Build(Scenes.Boot);
    }

    /// <summary>
    /// Runs one command line; false once the app has quit.
    /// </summary>
    public static bool Run(string line)
    {
        // Splits into at most two parts: the command word and everything after the first space.
        // For "tap  Play" the remainder can keep a leading space, which the Trim below removes.
        string[] parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        // A blank line, or one of spaces only, gives no parts and is a no-op that keeps the
        // command loop going.
        if (parts.Length == 0)
        {
            return true;
        }
        // frames, wait and swipe need a number here. An empty or non-numeric argument makes the
        // parse throw out of Run.
        string arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
        switch (parts[0])
        {
            case "frames":
                Frames(int.Parse(arg, CultureInfo.InvariantCulture));
                break;
            case "wait":
                // Seconds become frames at 60 per second, rounded up: "wait 0.5" gives 30 frames,
                // "wait 0.01" gives 0.6 and so 1 frame, and "wait 0" gives none.
                Frames((int)Math.Ceiling(float.Parse(arg, CultureInfo.InvariantCulture) * 60f));
                break;
            case "tap":
                Tap(arg);
                break;
            case "swipe":
                Swipe(float.Parse(arg, CultureInfo.InvariantCulture));
                break;
            case "pause":
            case "resume":
                // Pause and resume share one call, told apart by the flag. One frame runs so
                // scripts handle the change before the reply is printed.
                EngineHost.ApplicationPause(parts[0] == "pause");
                EngineHost.Frame();
                Console.WriteLine(parts[0] == "pause" ? "app paused" : "app resumed");
                break;
            case "offline":
            case "online":
                // No frame runs here, so scripts see the new reachability only on the next frame
                // that a later command runs.
                Application.internetReachability = parts[0] == "online" ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
                Console.WriteLine("network: " + parts[0]);
                break;
            case "show":
                Show();
                break;
            case "quit":
                EngineHost.ApplicationQuit();
                Console.WriteLine("quit");
                // Returning false is what stops the caller's read loop after the engine's quit
                // handling.
                return false;
            default:
                Console.WriteLine("unknown command: " + line);
                break;
        }
        return true;
    }

    public static void Frames(int count)
    {
        // A count of zero or less runs no frames.
        for (int i = 0; i < count; i++)
        {
            EngineHost.Frame();
        }
    }

    public static GameObject Find(string name)
    {
        // Inactive objects are skipped even when their name matches. Among several active ones,
        // the first in EngineHost.Objects wins; null if there is none.
        return EngineHost.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
    }

    /// <summary>
    /// Presses the mouse on the object's place on screen and releases it a frame later.
    /// </summary>
    public static bool Tap(string name)
    {
        GameObject target = Find(name);
        if (target == null)
        {
            Console.WriteLine("tap " + name + ": no active object of that name");
            return false;
        }
        Camera cam = Camera.main;
        Vector3 point = ScreenPoint(target);
        RaycastHit hit;
        // The ray only reports what the press will land on, across all layers up to the far clip
        // plane. The press and release below happen whether or not anything is hit.
        bool isHit = Physics.Raycast(cam.ScreenPointToRay(point), out hit, cam.farClipPlane, -1);
        Console.WriteLine("tap " + name + ": hit " + (isHit ? hit.collider.gameObject.name : "nothing"));
        // Button records a press on the frame the mouse goes down and posts only on a later frame
        // when it goes up over the same collider. So down and up each need their own frame.
        EngineHost.SetMouse(point, true);
        EngineHost.Frame();
        EngineHost.SetMouse(point, false);
        EngineHost.Frame();
        return isHit;
    }

    /// <summary>
    /// The object's place on screen, in pixels, as the GUI camera sees it.
    /// </summary>
    public static Vector3 ScreenPoint(GameObject target)
    {
        // Viewport 0..1 is scaled to pixels: a viewport point of (0.5, 0.75) on an 800 x 600
        // screen gives (400, 450). Depth is dropped to 0.
        Vector3 viewport = Camera.main.WorldToViewportPoint(target.transform.position);
        return new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, 0);
    }

    /// <summary>
    /// Presses mid-screen, moves dx pixels over five frames and releases.
    /// </summary>
    public static void Swipe(float dx)
    {
        // Mid-screen on 800 x 600 is (400, 300).
        Vector3 start = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        EngineHost.SetMouse(start, true);
        EngineHost.Frame();
        // Each of the five held frames moves a further fifth: dx 100 gives x 420, 440, 460, 480,
        // 500. The whole swipe takes 7 frames, counting the press and the release.
        for (int i = 1; i <= 5; i++)
        {
            EngineHost.SetMouse(start + new Vector3(dx * i / 5f, 0, 0), true);
            EngineHost.Frame();
        }
        EngineHost.SetMouse(start + new Vector3(dx, 0, 0), false);
        EngineHost.Frame();
        Console.WriteLine("swipe " + dx.ToString(CultureInfo.InvariantCulture));
    }

    public static void Show()
    {
        GUtility g = GUtility.Me;
        Console.WriteLine("scene: " + Application.loadedLevelName);
        Console.WriteLine("layer: " + GameEngine.CurrentLayer);
        // Without GUtility or its progress, the menu, coins and best-score lines are left out. A
        // missing mode prints a best score of 0.
        if (g != null && g.PProgress != null)
        {
            Console.WriteLine("menu: " + g.CurMenu);
            Console.WriteLine("coins: " + g.PProgress.Coins);
            Console.WriteLine("best classic: " + (g.PProgress.Modes.Count > 0 ? g.PProgress.Modes[0].BestScore : 0));
            Console.WriteLine("best extreme: " + (g.PProgress.Modes.Count > 1 ? g.PProgress.Modes[1].BestScore : 0));
        }
        Console.WriteLine("extreme unlocked: " + ModeManager.IsExtremeModeUnlocked);
        // Only visible objects with non-empty TextMesh text are listed. Newlines become " / " so
        // each text stays on one console line.
        foreach (GameObject o in EngineHost.Objects.Where(IsVisible))
        {
            TextMesh tm = o.GetComponent<TextMesh>();
            if (tm != null && !string.IsNullOrEmpty(tm.text))
            {
                Console.WriteLine("  " + o.name + ": " + tm.text.Replace("\n", " / "));
            }
        }
    }

    /// <summary>
    /// Active, not scaled to nothing and inside the camera's view.
    /// </summary>
    static bool IsVisible(GameObject o)
    {
        if (!o.activeInHierarchy)
        {
            return false;
        }
        // Walks up to the root: a zero x or y scale on any ancestor hides the object too.
        for (Transform t = o.transform; t != null; t = t.parent)
        {
            if (t.localScale.x == 0 || t.localScale.y == 0)
            {
                return false;
            }
        }
        // Only the object's pivot is tested, not its bounds, and the viewport edges 0 and 1 count
        // as inside.
        Vector3 v = Camera.main.WorldToViewportPoint(o.transform.position);
        return v.x >= 0 && v.x <= 1 && v.y >= 0 && v.y <= 1;
    }
}
