using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Plays Unity's part for a player: loads the named scene, steps frames at a fixed 1/60 s and
/// reads typed commands (hold/release/press KEY, click NAME, pad NAME, wait N, show, quit). Prints scene loads, the
/// game's log lines and, on show, the active scene, the player's position and the UI texts and the images with a sprite shown (with their colour where it is not white) and the sounds playing.
/// </summary>
static class Host
{
    const float Frame = 1f / 60f;

    static int Main(string[] args)
    {
        if (args.Length != 3)
        {
            Console.Error.WriteLine("usage: Host <data folder> <scenes folder> <scene>");
            return 2;
        }
        Application.dataPath = Path.GetFullPath(args[0]);
        Directory.CreateDirectory(Application.dataPath);
        SceneManager.ScenesFolder = Path.GetFullPath(args[1]);
        Debug.Sink = s => Console.WriteLine("log: " + s);
        SceneManager.Loaded = s => Console.WriteLine("scene: " + s + (File.Exists(Path.Combine(SceneManager.ScenesFolder, s + ".json")) ? "" : " (no scene file)"));
        SceneManager.LoadNow(args[2]);

        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#")) continue;
            switch (w[0])
            {
                case "hold": if (Key(w, out KeyCode h)) Input.Hold(h); break;
                case "release": if (Key(w, out KeyCode r)) Input.Release(r); break;
                case "press": if (Key(w, out KeyCode p)) { Input.Press(p); Frames(2); } break;
                case "wait": Frames(w.Length > 1 && int.TryParse(w[1], out int n) ? n : 1); break;
                case "show": Show(); break;
                case "click": Click(w); break;
                case "pad": Input.pad = string.Join(" ", w.Skip(1)); break;
                case "quit": Application.Quit(); break;
                default: Console.WriteLine("? commands: hold KEY, release KEY, press KEY, click NAME, pad NAME, wait N, show, quit"); break;
            }
        }
        Console.WriteLine("quit");
        return 0;
    }

    static bool Key(string[] w, out KeyCode k)
    {
        if (w.Length > 1 && Enum.TryParse(w[1], true, out k) && Enum.IsDefined(k)) return true;
        Console.WriteLine("? no KeyCode " + (w.Length > 1 ? w[1] : ""));
        k = KeyCode.None;
        return false;
    }

    /// <summary>Steps n frames; a press is down for the first of them and up for the next.</summary>
    static void Frames(int n)
    {
        for (int i = 0; i < n && !Application.quitRequested; i++) World.Step(Frame);
    }

    /// <summary>A mouse click on the active button of that name, then one frame.</summary>
    static void Click(string[] w)
    {
        Button b = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(x => w.Length > 1 && x.name == w[1]);
        if (b == null) { Console.WriteLine("? no button " + (w.Length > 1 ? w[1] : "")); return; }
        b.Click();
        Frames(1);
    }

    static void Show()
    {
        Console.WriteLine("scene " + SceneManager.GetActiveScene().name + ", frame " + Time.frameCount + ", time " + Time.time.ToString("0.00"));
        GameObject player = MainScript.m_instance && MainScript.m_instance.player ? MainScript.m_instance.player.gameObject : GameObject.FindGameObjectWithTag("Player");
        if (player) Console.WriteLine("player " + player.transform.position);
        foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>().Where(Drawn))
            Console.WriteLine("  " + t.name + ": " + t.text.Replace("\n", " / ") + Colour(t));
        foreach (Image i in UnityEngine.Object.FindObjectsOfType<Image>().Where(i => i.sprite && Drawn(i)))
            Console.WriteLine("  " + i.name + ": [" + i.sprite.name + "]" + Colour(i));
        foreach (tk2dBaseSprite s in UnityEngine.Object.FindObjectsOfType<tk2dBaseSprite>().Where(s => s.spriteName != "" && s.GetComponent<Renderer>() is Renderer r && r.isVisible))
            Console.WriteLine("  " + s.name + " " + s.transform.position + ": <" + s.spriteName + ">");
        foreach (AudioSource a in UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying))
            Console.WriteLine("  sound " + a.name + " " + a.volume.ToString("0.00"));
    }

    static string Colour(Graphic g) => g.color.r == 1 && g.color.g == 1 && g.color.b == 1 ? "" : "  " + g.color;

    /// <summary>A text or image is on screen unless it is clear or a Canvas above it is switched off or a CanvasGroup above it faded out.</summary>
    static bool Drawn(Graphic t)
    {
        if (t.color.a == 0) return false;
        for (Transform p = t.transform; p != null; p = p.parent)
            if (p.GetComponent<Canvas>() is Canvas c && !c.enabled || p.GetComponent<CanvasGroup>() is CanvasGroup g && g.alpha == 0) return false;
        return true;
    }
}
