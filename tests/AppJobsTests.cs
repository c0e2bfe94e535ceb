/*
 * Drives the game through text commands given to Game.Run (call, press, type, slide, notify, wait,
 * hold, pause, resume) and through Host frames, then checks UI objects, PlayerPrefs, files under
 * Engine.DataPath and Host.Errors. Call and Tap fail a test at once when a command's reply lacks
 * the expected prefix, so later asserts see only commands that ran. Every test calls Game.Start
 * before driving the game, and Game.Restart is used to check that saved state comes back after a
 * new start. Reloaded and Logged wrap an action: one waits for the reloaded scene's new player,
 * the other captures console output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CodeStage.AntiCheat.Detectors;
using CodeStage.AntiCheat.ObscuredTypes;
using TelsaVel;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class AppJobsTests
{
    /// <summary>
    /// Path of the premium block list, found relative to the UI controller's transform by Usd and
    /// Text, and given after Canvas/ when tapped.
    /// </summary>
    const string Premium = "MenuPanel/Scroll_Premium/ScrollView/ScrollableList/";

    static UI_Controller Ui
    {
        get { return Global.uiController; }
    }

    /// <summary>
    /// The method string may carry arguments after a space, as in "EnableNewTerrain true"; a reply
    /// not starting with "called" fails the test here.
    /// </summary>
    static void Call(string method)
    {
        Assert.StartsWith("called", Game.Run("call UI_Controller." + method));
    }

    /// <summary>
    /// A reply not starting with "pressed" fails the test at once instead of leaving a later
    /// assertion to fail.
    /// </summary>
    static void Tap(string path)
    {
        Assert.StartsWith("pressed", Game.Run("press Canvas/" + path));
    }

    static string Text(string path)
    {
        return Ui.transform.Find(path).GetComponent<Text>().text;
    }

    /// <summary>
    /// The sprite on a premium button's USD image; tests compare it by reference with m_GreenUSD
    /// (not bought) and m_GreyUSD (bought).
    /// </summary>
    static Sprite Usd(string button)
    {
        return Ui.transform.Find(Premium + button + "/USD").GetComponent<Image>().sprite;
    }

    /// <summary>
    /// Read through ObscuredPrefs, not PlayerPrefs, with 0 when no value is stored.
    /// </summary>
    static int Coins
    {
        get { return ObscuredPrefs.GetInt("Coins", 0); }
    }

    /// <summary>Does what reloads the game scene, then runs frames until its new player has loaded.</summary>
    static void Reloaded(Action action)
    {
        // Kept as object so the wait compares by reference and ends only once a different player
        // exists and has loaded; a false return from Until at its 1500 limit fails the test.
        object old = Game.Player;
        action();
        Assert.True(Game.Until(() => (object)Game.Player != old && Game.Player.bLoaded, 1500));
        Game.Settle();
    }

    /// <summary>The console output (the engine's log) written while the action runs.</summary>
    static string Logged(Action<StringWriter> action)
    {
        // The writer is handed to the action so it can poll the output written so far; the finally
        // puts the previous Console.Out back even when an assertion inside throws.
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action(log);
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }

    /// <summary>
    /// Notification data with only the event_type key, as passed to SendNotification.
    /// </summary>
    static Dictionary<string, string> Event(string day)
    {
        return new Dictionary<string, string> { { "event_type", day } };
    }

    [Fact]
    public void Job18_NewWorld()
    {
        Game.Start();
        string world = Path.Combine(Engine.DataPath, "World");
        // The default world folder is removed first, so the World.pix check below shows it was
        // written again during the reload.
        Directory.Delete(world, true);
        Call("EnableNewTerrain true");
        Assert.True(Ui.newTerrainPanel.activeSelf);
        Game.Run("type Canvas/NewTerrainPanel/InputField_TerrainName Second");
        // One tap of each button; the asserts below expect terrain type 1 and a lengthLimit of 256
        // afterwards.
        Tap("NewTerrainPanel/Btn_TerrainType");
        Tap("NewTerrainPanel/Btn_WorldSize");
        Reloaded(() => Call("CreateNewTerrain"));
        Assert.True(File.Exists(Path.Combine(world, "World.pix")));
        Assert.Equal("Second", PlayerPrefs.GetString("WorldName"));
        Assert.Equal("Second", Engine.WorldName);
        Assert.Equal(1, Engine.TerrainType);
        Assert.Equal(256, Engine.lengthLimit);
        Assert.True(File.Exists(Path.Combine(Engine.DataPath, "Second", "World.pix")));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void Job19_SelectWorld()
    {
        Game.Start();
        Directory.CreateDirectory(Path.Combine(Engine.DataPath, "A"));
        Directory.CreateDirectory(Path.Combine(Engine.DataPath, "B"));
        string[] names = Array.ConvertAll(Directory.GetDirectories(Engine.DataPath), Path.GetFileName);
        Text[] shown = Ui.text_WorldNames;
        // Three backward steps, then forward steps until the middle of the three slots shows the
        // name, at most three; a name never reached is left for the following asserts to catch.
        Action<string> pick = name =>
        {
            for (int i = 0; i < 3; i++)
            {
                Call("SelectPreviousWorld");
            }
            for (int i = 0; i < 3 && shown[1].text != name; i++)
            {
                Call("SelectNextWorld");
            }
        };
        Call("EnableSelectTerrain true");
        Assert.Equal("World", shown[1].text);
        // With "World" selected, delete shows hint_TerrainDelete and does not open the
        // m_DeleteWorld confirmation.
        Call("DeleteSelectedWorld");
        Assert.True(Ui.hint_TerrainDelete.activeSelf);
        Assert.False(Ui.m_DeleteWorld.activeSelf);

        pick(names[0]);
        Assert.Equal(new[] { "", names[0], names[1] }, Array.ConvertAll(shown, t => t.text));
        pick(names[2]);
        // One step past names[2] does not move, and the empty right slot shows it is the last of
        // exactly three folders.
        Call("SelectNextWorld");
        Assert.Equal(new[] { names[1], names[2], "" }, Array.ConvertAll(shown, t => t.text));

        pick("A");
        // Deleting takes two calls: DeleteSelectedWorld opens the confirmation and DeleteWorld
        // removes the folder and closes it.
        Call("DeleteSelectedWorld");
        Assert.True(Ui.m_DeleteWorld.activeSelf);
        Call("DeleteWorld");
        Assert.False(Ui.m_DeleteWorld.activeSelf);
        Assert.False(Directory.Exists(Path.Combine(Engine.DataPath, "A")));

        pick("B");
        Reloaded(() => Call("LoadSelectedWorld"));
        Assert.Equal("B", Engine.WorldName);
        Assert.Equal("B", PlayerPrefs.GetString("WorldName"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void Job20_Options()
    {
        Game.Start();
        Call("EnableOptions true");
        foreach (string button in new[] { "Sound", "Movement", "Notifications", "Clouds", "DrawDistance" })
        {
            Tap("OptionsPanel/Btn_" + button);
        }
        Game.Run("slide Canvas/OptionsPanel/SliderSensitivity 1.5");
        Game.Run("slide Canvas/OptionsPanel/SliderTime 0.51");
        Assert.Equal("1.5", Text("OptionsPanel/SensitivityText"));
        // 0.51 of a day is 12.24 hours, which shows as 12:14 since 0.24 hours is 14.4 minutes, cut
        // to 14.
        Assert.Equal("12:14", Text("OptionsPanel/TimeText"));
        Call("SaveOptions");
        Assert.False(Ui.optionsPanel.activeSelf);
        Assert.Equal(0.51f, Ui.m_DayNightCycle.currentTimeOfDay, 3);
        Assert.Equal(new[] { 0, 1, 0, 0, 6 }, Array.ConvertAll(new[] { "AudioOn", "Flying", "Notifications", "Clouds", "DrawDistance" }, k => PlayerPrefs.GetInt(k, -1)));
        Assert.Equal(1.5f, PlayerPrefs.GetFloat("Sensitivity", 0));
        for (int run = 0; run < 2; run++)
        {
            // applied now, and again after the next start
            Host.Frame();
            Assert.Equal(0f, AudioListener.volume);
            Assert.True(Game.Player.bCanFly);
            Assert.False(Engine.m_CanSendPush);
            Assert.False(Global.cloudController.transform.GetChild(0).gameObject.activeSelf);
            Assert.Equal(6, Engine.ChunkSpawnDistance);
            // The expected 4.5 is three times the saved sensitivity of 1.5.
            Assert.Equal(4.5f, Game.Field<float>(Game.Player.GetComponent<SimpleMouseRotator>(), "sensitivityX"), 3);
            if (run == 0)
            {
                Game.Restart();
            }
        }
        Assert.True(Ui.btn_Sound.GetChild(1).gameObject.activeSelf);
        Assert.Equal(1.5f, Ui.sliderSensitivity.value);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void Job21_PremiumBlocks()
    {
        Game.Start();
        // Only products 128 and Pack_1 get prices, so the Block_138 and BuyAll boxes below show
        // "Loading...".
        StandInStore.SetPrice("128", "$0.99", 0.99m);
        StandInStore.SetPrice("Pack_1", "$1.99", 1.99m);
        Call("EnableSelectTerrain true");
        Reloaded(() => Call("LoadSelectedWorld"));
        Assert.Same(Ui.m_GreenUSD, Usd("Btn_Block_128"));
        Assert.Same(Ui.m_GreenUSD, Usd("Btn_BuyAll"));
        Call("EnableMenu true");
        Call("SelectBlockType 1");
        Tap(Premium + "Btn_Block_128");
        Assert.Equal("$0.99", Text("MsgBox_BuyBlockAndPack/Block_Price"));
        Assert.Equal("$1.99", Text("MsgBox_BuyBlockAndPack/Pack_Price"));
        Assert.True(Ui.transform.Find("MsgBox_BuyBlockAndPack/Pack_Icons/Icon_1").gameObject.activeSelf);

        // unpaid, then paid with a receipt the validator refuses: nothing unlocked
        Call("BuyBlock");
        StandInStore.PaysPurchases = true;
        Call("BuyBlock");
        Assert.Equal(0, PlayerPrefs.GetInt("Block_128", 0));
        Assert.Same(Ui.m_GreenUSD, Usd("Btn_Block_128"));
        Tap(Premium + "Btn_Block_138");
        Assert.True(Ui.msgBox_BuyBlock.activeSelf);
        Assert.Equal("Lamp", Text("MsgBox_BuyBlock/Icon/Name"));
        Assert.Equal("Loading...", Text("MsgBox_BuyBlock/Price"));
        Tap(Premium + "Btn_BuyAll");
        Assert.Equal("Loading...", Text("MsgBox_BuyAllBlocks/Price"));
        // Tapping the unbought blocks only opened their boxes; the held block is still the 1
        // chosen by SelectBlockType.
        Assert.Equal(1, Inventory.HeldBlock);

        // ActualBuy skips the store and unlocks directly; the BuyAll sprite turns grey only once
        // 138 is bought as well.
        Ui.ActualBuy("128");
        Assert.Equal(1, PlayerPrefs.GetInt("Block_128", 0));
        Assert.Same(Ui.m_GreyUSD, Usd("Btn_Block_128"));
        Assert.Same(Ui.m_GreenUSD, Usd("Btn_BuyAll"));
        Ui.ActualBuy("138");
        Assert.Same(Ui.m_GreyUSD, Usd("Btn_BuyAll"));
        // Restoring does not unlock RemoveAds here, and its button stays usable.
        Call("RestoreInApps");
        Assert.Equal(0, PlayerPrefs.GetInt("Block_RemoveAds", 0));
        Assert.True(Ui.btn_RemoveAds.GetComponent<Button>().interactable);
        // A bought block's button makes it the held block.
        Tap(Premium + "Btn_Block_128");
        Assert.Equal(128, Inventory.HeldBlock);

        // The bought state is read back after a new start: the block stays grey and BuyAll is no
        // longer interactable.
        Game.Restart();
        Assert.Same(Ui.m_GreyUSD, Usd("Btn_Block_128"));
        Assert.False(Ui.transform.Find(Premium + "Btn_BuyAll").GetComponent<Button>().interactable);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void Job22_Notifications()
    {
        Game.Start();
        // The four rewards add up to 500 coins; the day20 reward alone is 100, as the rise from
        // 500 to 600 below shows.
        foreach (string day in new[] { "day7", "day20", "day30", "day45" })
        {
            Game.Run("notify event_type=" + day);
        }
        Assert.Equal(500, Coins);
        UTNotifications.Manager manager = UTNotifications.Manager.Instance;
        // A Day7 notification scheduled before a pause and resume is gone from ScheduledIds after
        // them.
        LocalNotificationController.SendNotification(ELocalNotification.Day7, 100, "t", "m", Event("day7"));
        Game.Run("pause");
        Game.Run("resume");
        Assert.Empty(manager.ScheduledIds);

        // Day20 fires within the 1.1 waited below; Day30 is cancelled, leaving only id 20
        // scheduled.
        LocalNotificationController.SendNotification(ELocalNotification.Day20, 1, "t", "m", Event("day20"));
        LocalNotificationController.SendNotification(ELocalNotification.Day30, 1000, "t", "m", Event("day30"));
        LocalNotificationController.CancelNotification(ELocalNotification.Day30);
        Assert.Equal(new[] { 20 }, manager.ScheduledIds);
        Game.Run("wait 1.1");
        Assert.Equal(600, Coins);
        Assert.Empty(manager.ScheduledIds);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void Job23_Exit()
    {
        Game.Start();
        string world = Path.Combine(Engine.DataPath, "World");
        Directory.Delete(world, true);
        // Escape held for 1 opens the exit panel; QuitTheGame is followed by a frame before
        // HasQuit is checked, and both files must then exist in the folder deleted above.
        Game.Run("hold Escape 1");
        Assert.True(Ui.m_ExitPanel.activeSelf);
        Call("QuitTheGame");
        Host.Frame();
        Assert.True(Host.HasQuit);
        Assert.True(File.Exists(Path.Combine(world, "World.pix")));
        Assert.True(File.Exists(Path.Combine(world, "PlayerData.pix")));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void Job24_CloudsFollowThePlayer()
    {
        Game.Start();
        Transform clouds = Global.cloudController.transform;
        Vector3 p = Game.Player.transform.position;
        // A cloud more than 200 from the player on x or z jumps 400 the other way: +210 becomes
        // -190 and -206 becomes +194, while one at exactly +200 on both axes stays.
        clouds.GetChild(0).position = new Vector3(p.x + 210, 60, p.z);
        clouds.GetChild(1).position = new Vector3(p.x, 60, p.z - 206);
        clouds.GetChild(2).position = new Vector3(p.x + 200, 60, p.z + 200);
        Game.Run("wait 1.1");
        Assert.Equal(p.x - 190, clouds.GetChild(0).position.x, 3);
        Assert.Equal(p.z + 194, clouds.GetChild(1).position.z, 3);
        Assert.Equal(p.x + 200, clouds.GetChild(2).position.x, 3);
        Assert.Equal(p.z + 200, clouds.GetChild(2).position.z, 3);
    }

    [Fact]
    public void Job25_FrameRate()
    {
        Game.Start();
        Assert.Equal("50 fps", Global.fpsDisplay.text_FPS.text);
    }

    [Fact]
    public void Job26_DayAndNight()
    {
        Game.Start();
        DayNightCycle sun = Ui.m_DayNightCycle;
        Call("EnableOptions true");
        Game.Run("slide Canvas/OptionsPanel/SliderTime 0.999");
        Call("SaveOptions");
        Assert.Equal(0.999f, sun.currentTimeOfDay, 4);
        Game.Run("wait 1");
        // One wait of 1 adds 1/600, and the time wraps past 1: 0.999 + 0.001667 - 1 is about
        // 0.000667.
        float t = 0.999f + 1f / 600 - 1;
        Assert.Equal(t, sun.currentTimeOfDay, 4);
        // The sun must face the direction of Euler(t * 360 - 90, 170, 0), about -89.76 degrees of
        // pitch here, within 0.001.
        Assert.True(Vector3.Distance(Quaternion.Euler(t * 360 - 90, 170, 0) * Vector3.forward, sun.transform.forward) < 1e-3f);
    }

    [Fact]
    public void Job27_RatingAdReadyAndCheatCallback()
    {
        float rated = 0;
        string log = Logged(writer =>
        {
            Game.Start();
            // The wait's result is not asserted; the log checks after Logged returns catch a
            // missing rating message.
            Game.Until(() => writer.ToString().Contains("no rating prompt"), 1000);
            rated = Time.time;
            // An interstitial becoming ready shows as isShowAd after one frame and is off again by
            // time 20.1.
            IronSourceEvents.onInterstitialAdReadyEvent();
            Host.Frame();
            Assert.True(Ui.isShowAd);
            Game.Until(() => Time.time > 20.1f, 1000);
            Assert.False(Ui.isShowAd);
            ObscuredCheatingDetector.Callback();
        });
        Assert.Contains("UniRate: no network, no rating prompt.", log);
        // The rating prompt check must log between 8 and 14.1 seconds of game time.
        Assert.InRange(rated, 8f, 14.1f);
        Assert.Contains("Cheater Detected!", log);
    }

    [Fact]
    public void Rule_WorldSizeAndDrawDistanceFromTheButtons()
    {
        Game.Start();
        // Each round of taps moves the draw distance to the next of 6, 8 and 4, and SaveOptions
        // applies and stores it.
        foreach (int distance in new[] { 6, 8, 4 })
        {
            Call("EnableOptions true");
            Tap("OptionsPanel/Btn_DrawDistance");
            Call("SaveOptions");
            Assert.Equal(distance, Engine.ChunkSpawnDistance);
            Assert.Equal(distance, PlayerPrefs.GetInt("DrawDistance", 0));
        }
        Call("EnableNewTerrain true");
        Ui.inputField_TerrainName.text = "Sized";
        // The world size steps through 512, 128 and 256, one per tap, and CreateNewTerrain applies
        // it without waiting for a reload.
        foreach (int size in new[] { 512, 128, 256 })
        {
            Tap("NewTerrainPanel/Btn_WorldSize");
            Call("CreateNewTerrain");
            Assert.Equal(size, Engine.m_CurrentWorldSize);
        }
    }

    [Fact]
    public void Rule_EmptyWorldNameShowsTheHint()
    {
        Game.Start();
        Call("EnableNewTerrain true");
        foreach (string name in new[] { "", "   ", "\t" })
        {
            // The hint is cleared each round so the check sees only that round's result.
            Ui.hint_TerrainName.SetActive(false);
            Ui.inputField_TerrainName.text = name;
            Call("CreateNewTerrain");
            // Empty and space-only names show the hint and leave the stored name at its World
            // default; a tab is accepted as a name and stored.
            Assert.Equal(name != "\t", Ui.hint_TerrainName.activeSelf);
            Assert.Equal(name == "\t" ? "\t" : "World", PlayerPrefs.GetString("WorldName", "World"));
        }
    }

    [Fact]
    public void Rule_NotificationWithoutRewardGivesNothing()
    {
        Game.Start();
        string log = Logged(writer =>
        {
            // day2, an unknown day99 and data without event_type all give no coins; the log must
            // name day99.
            Game.Run("notify event_type=day2");
            Game.Run("notify event_type=day99");
            Game.Run("notify other=day7");
        });
        Assert.Contains("Unexpected event_type: day99", log);
        Assert.Equal(0, Coins);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void Rule_RemoveAdsAndPackPurchasesUnlock()
    {
        Game.Start();
        Call("RemoveAds");
        Assert.Equal("Loading...", Text("MsgBox_RemoveAds/Price"));
        Ui.ActualBuy("RemoveAds");
        Assert.True(AdsManager.instance.m_NoAds);
        // Pack_1 unlocks block 128 but not 138, and the 128 button turns grey as if bought singly;
        // after a restart the RemoveAds purchase leaves its button disabled.
        Ui.ActualBuy("Pack_1");
        Assert.Equal(1, PlayerPrefs.GetInt("Block_128", 0));
        Assert.Equal(0, PlayerPrefs.GetInt("Block_138", 0));
        Assert.Same(Ui.m_GreyUSD, Usd("Btn_Block_128"));
        Game.Restart();
        Assert.False(Ui.btn_RemoveAds.GetComponent<Button>().interactable);
    }
}
