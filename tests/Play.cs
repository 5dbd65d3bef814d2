using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is static, as Unity is: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the game as Unity would: scenes built by the example's Scenes, frames, input and the
/// buttons' handlers.
/// </summary>
static class Play
{
    public static MenuController Menu { get { return MenuController.menu; } }
    public static DataController Data { get { return DataController.controller; } }

    // A new save folder unless one is given; the main menu is up when this returns.
    public static string Start(string save = null)
    {
        save = save ?? Directory.CreateTempSubdirectory("ballgame").FullName;
        Scenes.Start(save);
        Host.Frames(2);
        return save;
    }

    public static T Find<T>(string tag) where T : Component
    {
        return GameObject.FindGameObjectWithTag(tag).GetComponent<T>();
    }

    public static GameController Game { get { return Find<GameController>("GameController"); } }
    public static InGameMenuController InGameMenu { get { return Find<InGameMenuController>("InGameMenu"); } }
    public static Transform Level { get { return GameObject.FindGameObjectWithTag("Level").transform; } }

    // Loads an unlocked level from the menu and waits until the camera has settled.
    public static GameController PlayLevel(int level)
    {
        Menu.LoadLevel(level);
        Host.Frame();
        GameController game = Game;
        Until(() => !game.resetCameraCoroutineIsRunning);
        return game;
    }

    // Puts the ball on the Finish and waits until the win panel's time has counted up.
    public static void Win(GameController game)
    {
        game.player.transform.position = Level.Find("Finish").position;
        Until(() => InGameMenu.panel.activeSelf);
        Host.Frames(150);
    }

    public static void Touch(TouchPhase phase, Vector3 world, Vector2 delta = new Vector2())
    {
        Input.SetTouches(new Touch { phase = phase, position = Camera.main.WorldToScreenPoint(world), deltaPosition = delta });
        Host.Frame();
    }

    public static void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        Host.Frame();
        Input.SetKey(key, false);
        Host.Frame();
    }

    public static int Until(Func<bool> done, int limit = 3000)
    {
        int frames = 0;
        while (!done())
        {
            Assert.True(++frames < limit, "the game did not get there");
            Host.Frame();
        }
        return frames;
    }

    // What the scripts log while action runs.
    public static string Log(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }
}
