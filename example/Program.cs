using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Unity's part for one level: builds the scene, then reads commands from standard input, one a
/// line, runs frames and prints one line of what the HUD shows and the bike's state.
///   keys KEY... [frames]   hold the keys for that many frames (1 if not given), then release
///   ground on|off          the bike's ground triggers touch the ground or leave it
///   enter NAME, leave NAME the bike and rider move into or out of the named object
///   click NAME             clicks a UI object
///   press NAME [frames]    holds an on-screen button down for that many frames (1 if not given)
///   show PANEL             shows a panel
/// Every command but keys and press runs one frame.
/// </summary>
public static class Program
{
    public static void Main()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        LevelScene scene = new LevelScene();
        Host.Frame();
        Console.WriteLine(Describe(scene));

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            int frames = 1;
            switch (words[0])
            {
                case "keys":
                    for (int i = 1; i < words.Length; i++)
                    {
                        if (!int.TryParse(words[i], out frames))
                        {
                            frames = 1;
                            Host.Keys.Add(Enum.Parse<KeyCode>(words[i]));
                        }
                    }
                    break;
                case "ground":
                    scene.SetGround(words[1] == "on");
                    break;
                case "enter":
                case "leave":
                    scene.Touch(words[1], words[0] == "enter");
                    break;
                case "click":
                    Host.Click(scene.Find<Transform>(words[1]).gameObject);
                    break;
                case "press":
                    GameObject button = scene.Find<Transform>(words[1]).gameObject;
                    Host.PointerDown(button, Vector2.zero);
                    Host.Frames(words.Length > 2 ? int.Parse(words[2]) : 1);
                    Host.PointerUp(button, Vector2.zero);
                    frames = 0;
                    break;
                case "show":
                    scene.Find<UiRefs>(words[1]).isShown = true;
                    break;
                default:
                    Console.WriteLine("unknown command: " + words[0]);
                    continue;
            }
            Host.Frames(frames);
            Host.Keys.Clear();
            Console.WriteLine(line + " => " + Describe(scene));
        }
    }

    static string Describe(LevelScene scene)
    {
        List<string> panels = new List<string>();
        foreach (UiRefs panel in scene.Root.GetComponentsInChildren<UiRefs>(true))
        {
            if (panel.isShown && panel.transform.gameObject.activeInHierarchy && panel != scene.Hud)
            {
                panels.Add(panel.getName());
            }
        }
        Bike bike = scene.Bike;
        return string.Format("time {0} | {1} | fuel {2:0.00} | stunt '{3}' | retries {4} | panels [{5}] | bike pos ({6:0.00}, {7:0.00}) rot {8:0.0} vel ({9:0.00}, {10:0.00}) ground {11} rider {12}",
            scene.TimeLbl.text, scene.BestTimeLbl.text, scene.Hud.BoosterFuel,
            scene.StuntCtn.activeSelf ? scene.StuntTextLbl.text : "",
            scene.Hud.Retries, string.Join(", ", panels),
            bike.transform.position.x, bike.transform.position.y, bike.transform.eulerAngles.z,
            bike.VelocityVector.x, bike.VelocityVector.y, bike.IsTouchingGround,
            scene.Main.GameOver ? "off" : "on");
    }
}
