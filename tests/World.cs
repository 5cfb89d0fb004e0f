using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts each test from a fresh engine and empty PlayerPrefs, and steps frames.</summary>
static class World
{
    public const float Frame = 1f / 30;

    public static void Fresh()
    {
        Engine.Reset();
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "catarena-tests", "prefs.json");
        PlayerPrefs.DeleteAll();
        UnityEngine.Random.InitState(1);
    }

    /// <summary>The main scene as the start builds it; returns the player's cat.</summary>
    public static Cat MainScene()
    {
        Fresh();
        Program.BuildMainScene();
        return PlayerController.Instance.playerCat;
    }

    /// <summary>The main scene with no pieces out, computer cats still and punches that do not lunge.</summary>
    public static Cat Still()
    {
        Cat player = MainScene();
        foreach (Transform piece in PoolManager.Instance.activeList.ToArray()) PoolManager.Instance.Despawn(piece.gameObject);
        foreach (Cat cat in AIManager.Instance.cats)
        {
            cat.punchLungeSpeed = 0;
            if (cat.GetComponent<Brain>() != null) cat.GetComponent<Brain>().enabled = false;
        }
        Run(Frame);
        return player;
    }

    public static Cat Rival(string name = "Tom") => AIManager.Instance.cats.Find(c => c.catName == name);

    public static void Run(float seconds, float frame = Frame)
    {
        for (int i = 0; i < Math.Round(seconds / frame); i++) Engine.Step(frame);
    }

    /// <summary>What the action printed, errors that the engine logs among it.</summary>
    public static string Printed(Action action)
    {
        TextWriter before = Console.Out, beforeErrors = Console.Error;
        StringWriter printed = new StringWriter();
        Console.SetOut(printed);
        Console.SetError(printed);
        try { action(); }
        finally { Console.SetOut(before); Console.SetError(beforeErrors); }
        return printed.ToString();
    }
}
