using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using TelsaVel;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// The engine's state is static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the example does (its scenes, a fresh data folder) and drives it through
/// the host's frames, input and calls.
/// </summary>
static class Game
{
    public static string Data;

    public static PlayerController Player
    {
        get { return Global.playerController; }
    }

    /// <summary>A fresh app start in a new data folder, run until the world is loaded.</summary>
    public static void Start()
    {
        Data = Path.Combine(Path.GetTempPath(), "voxel-tests", Guid.NewGuid().ToString("N"));
        Restart();
    }

    /// <summary>The app started again on the same data folder.</summary>
    public static void Restart()
    {
        Engine.m_CurrentWorldSize = 0;
        Engine.TerrainType = 0;
        StandInStore.Reset();
        Scenes.Register();
        Host.Start(Data);
        Until(() => Player != null && Player.bLoaded, 1000);
        Settle();
    }

    /// <summary>
    /// Runs frames until the condition holds (at most max frames); tells whether it held. The host's
    /// frames take no time, so while a chunk mesh is being built on the worker threads or waits to
    /// be, each frame first leaves the builders 2 ms, as a real frame's time would.
    /// </summary>
    public static bool Until(Func<bool> condition, int max)
    {
        for (int i = 0; i < max && !condition(); i++)
        {
            if (Building)
            {
                Thread.Sleep(2);
            }
            Host.Frame();
        }
        return condition();
    }

    static bool Building
    {
        get { return UnityEngine.Object.FindObjectsOfType<Chunk>().Any(c => c.IsBuilding); }
    }

    /// <summary>Runs frames until no chunk mesh is being built or waits to be, then one more.</summary>
    public static void Settle()
    {
        Until(() => !Building, 500);
        Host.Frame();
    }

    /// <summary>A command of the example's start, e.g. "call UI_Controller.AddBlock true".</summary>
    public static string Run(string command)
    {
        return Program.Run(command);
    }

    public static GameObject Camera
    {
        get { return Player.firstPerson.camera; }
    }

    /// <summary>Turns the first-person camera to a point and runs a frame, so the block there is looked at.</summary>
    public static void Look(Vector3 point)
    {
        Camera.transform.LookAt(point);
        Host.Frame();
    }

    public static ushort BlockAt(Vector3 position)
    {
        return Engine.PositionToVoxelInfo(position).GetVoxel().data;
    }

    /// <summary>Chooses a block: opens the menu on its tab and taps its button.</summary>
    public static void Choose(int id)
    {
        bool creature = id >= 15 && id <= 18;
        Run("call UI_Controller.EnableMenu true");
        Run("call UI_Controller.SelectBlockType " + (creature ? 2 : 0));
        Run("press Canvas/MenuPanel/" + (creature ? "Scroll_Creatures" : "Scroll_Blocks") + "/ScrollView/ScrollableList/Btn_Block_" + id);
    }

    /// <summary>Presses and releases the add (or remove) button, then lets the meshes settle.</summary>
    public static void Press(string button)
    {
        Run("call UI_Controller." + button + " true");
        Run("call UI_Controller." + button + " false");
        Settle();
    }

    /// <summary>A private field of the game's own code, for state the screen shows but no member gives.</summary>
    public static T Field<T>(object owner, string name)
    {
        return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
    }
}
