/*
 * The start: does the engine's part for the game's first scene and no more. It creates the
 * scene's objects (the main camera with TransitionManager, the object with GameManager) and runs
 * frames, printing the game's log. Prefab layouts are engine scenes and are not written, so the
 * game goes on until it asks for a prefab that no bundle holds.
 */
using System;
using System.Linq;
using UnityEngine;

static class Program
{
    static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : 300;

        var camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<TransitionManager>().m_Mat = new Material();

        new GameObject("GameManager").AddComponent<GameManager>();

        for (int i = 0; i < frames && !Host.Log.Any(l => l.type == LogType.Exception); i++)
        {
            Host.Step();
        }
        Console.WriteLine("Stopped after " + Time.frameCount + " frames.");
        return 0;
    }
}
