using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using WheelOfLife;
using Xunit;
using static UnityModManagerNet.UnityModManager;

/// <summary>
/// Loads the mod once, as the host does: Harmony's patches last for the process
/// </summary>
public class ModFixture
{
    public readonly ModEntry Entry;
    public readonly StringWriter Log = new StringWriter();
    public readonly bool LockAgeTimeAtLoad;

    public ModFixture()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        // XmlSerializer maps elements to the Settings class's public members by name, so this file
        // turns lockAgeTime on before Main.Load reads it.
        File.WriteAllText(Path.Combine(folder, "Settings.xml"), "<Settings><lockAgeTime>true</lockAgeTime></Settings>");
        // Redirected before Main.Load, so the mod's log lines, which ModLogger writes to Console,
        // end up in Log for the tests to search.
        Console.SetOut(Log);
        Entry = new ModEntry(new ModInfo { Id = "WheelOfLife" }, folder);
        Main.Load(Entry);
        Entry.OnToggle(Entry, true);
        // Captured right after loading, because later tests overwrite lockAgeTime on the same
        // shared settings object.
        LockAgeTimeAtLoad = ModTests.Settings.lockAgeTime;
    }
}

public class ModTests : IClassFixture<ModFixture>
{
    private readonly ModFixture mod;
    private readonly DateFile df = DateFile.instance = new DateFile();

    public ModTests(ModFixture mod)
    {
        this.mod = mod;
    }

    /// <summary>
    /// Reads the field on each use, so tests see the object the patches consult, not a copy.
    /// </summary>
    public static Settings Settings =>
        (Settings)typeof(Main).GetField("settings", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

    private static void Set(bool value, params string[] names)
    {
        // GetField finds only public fields; a misspelled name gives null and SetValue throws
        // NullReferenceException.
        foreach (var name in names)
            typeof(Settings).GetField(name).SetValue(Settings, value);
    }

    private static Dictionary<int, string> Actor(string value)
    {
        return new[] { 15, 16, 17, 61, 101, 551, 651, 995, 996 }.ToDictionary(key => key, key => value);
    }

    [Fact]
    public void Load_ReadsSettingsFileAndFindsDoEvent()
    {
        Assert.True(mod.LockAgeTimeAtLoad);
        // The mod logs this message when it cannot find MassageWindow.DoEvent by reflection.
        Assert.DoesNotContain("获取MassageWindow.DoEvent失败", mod.Log.ToString());
    }

    [Fact]
    public void Disabled_NoPatchActs()
    {
        Set(true, "skipBetaInfo", "lockTime", "lockAgeTime", "SuperNewActor", "SuperNewActor_hard", "WheelOfLife", "SameTaiwu_looks");
        mod.Entry.OnToggle(mod.Entry, false);
        try
        {
            var menu = new MainMenu();
            menu.CloseStartMask();
            df.dayTime = 0;
            df.maxDayTime = 10;
            new UIDate().ChangeTime();
            var newGame = new NewGame();
            newGame.SetNewGameDate();
            df.actorsDate[1] = Actor("old");
            df.RemoveActor(1);
            new ActorScore().ShowActorScoreWindow(1);
            Assert.True(menu.showStartMassage);
            Assert.Equal(0, df.dayTime);
            Assert.Equal(10, df.GetMaxDayTime());
            Assert.Equal(3, newGame.GetAbilityP());
            Assert.Equal("10", df.actorsDate[10001][61]);
            Assert.Equal(1, df.enemyBorn);
            Assert.False(df.actorsDate[1].ContainsKey(101));
            Assert.NotEqual("old", df.actorsDate[10001][995]);
        }
        finally
        {
            // Re-enabled in finally, so a failed assert does not leave the patches off for the
            // tests that follow.
            mod.Entry.OnToggle(mod.Entry, true);
        }
    }

    [Fact]
    public void Screen_ClickFlipsAndSaveIsReadBack()
    {
        var before = Settings.lockTime;
        GUILayout.clicks.Add("时间停止");
        mod.Entry.OnGUI(mod.Entry);
        Assert.Equal(!before, Settings.lockTime);
        Assert.Contains("新开局设定", mod.Log.ToString());
        mod.Entry.OnSaveGUI(mod.Entry);
        // Load builds a fresh object from Settings.xml, so this proves that the save wrote the
        // flipped value to disk.
        Assert.Equal(!before, ModSettings.Load<Settings>(mod.Entry).lockTime);
    }

    [Fact]
    public void SkipBetaInfo_HidesStartMessage()
    {
        Set(true, "skipBetaInfo");
        var menu = new MainMenu();
        menu.CloseStartMask();
        Assert.False(menu.showStartMassage);
    }

    [Theory]
    [InlineData(0, 30)]
    [InlineData(40, 40)]
    public void LockTime_RefillsSpentDayTime(int dayTime, int expected)
    {
        Set(true, "lockTime");
        df.dayTime = dayTime;
        new UIDate().ChangeTime();
        Assert.Equal(expected, df.dayTime);
    }

    [Theory]
    [InlineData(10, 30)]
    [InlineData(40, 40)]
    public void LockAgeTime_KeepsBudgetAtLeast30(int budget, int expected)
    {
        Set(true, "lockAgeTime");
        df.maxDayTime = budget;
        Assert.Equal(expected, df.GetMaxDayTime());
    }

    [Theory]
    [InlineData(true, true)]
    [InlineData(false, false)]
    public void SuperNewActor_RaisesNewActors(bool chooseSix, bool balance)
    {
        Set(true, "SuperNewActor");
        Set(false, "SuperNewActor_hard");
        Set(balance, "SuperNewActor_balance");
        var newGame = new NewGame();
        if (chooseSix)
            newGame.chooseAbility.Add(6);
        // Seeded so the test can check that the patch removes 10001's feature cache entry.
        df.actorsFeatureCache[10001] = new List<int>();
        newGame.SetNewGameDate();
        Assert.Equal(10, newGame.GetAbilityP());
        Assert.False(df.actorsFeatureCache.ContainsKey(10001));
        Assert.Equal(1, df.enemyBorn);
        AssertRaised(10001, 95, balance);
        Assert.Equal(chooseSix, df.actorsDate.ContainsKey(10003));
        if (chooseSix)
        {
            // Only the second actor, which exists when ability 6 is chosen, gets a key 101 ending
            // in "|165".
            Assert.EndsWith("|165", df.actorsDate[10003][101]);
            AssertRaised(10003, 85, balance);
        }
    }

    private void AssertRaised(int actorId, int min, bool balance)
    {
        var raised = new[] { 61, 62, 63, 64, 65, 507, 509, 510, 511, 512, 513, 514, 515, 601, 602, 603, 609 };
        var ability = df.actorsDate[actorId];
        // Checks 36 keys (61–66, 501–516, 601–614): listed keys must lie in [min, 100], e.g. 507
        // at least 95 for 10001, and the rest in [50, 100].
        foreach (var key in Enumerable.Range(61, 6).Concat(Enumerable.Range(501, 16)).Concat(Enumerable.Range(601, 14)))
            Assert.InRange(int.Parse(ability[key]), raised.Contains(key) ? min : 50, 100);
        Assert.Equal(balance ? "2" : "10", ability[551]);
        Assert.Equal(balance ? "2" : "10", ability[651]);
    }

    [Fact]
    public void SuperNewActorHard_SetsEnemyBorn()
    {
        Set(false, "SuperNewActor");
        Set(true, "SuperNewActor_hard");
        new NewGame().SetNewGameDate();
        Assert.Equal(3, df.enemyBorn);
        Assert.Equal("10", df.actorsDate[10001][61]);
    }

    [Fact]
    public void RemoveActor_KeepsModKeys()
    {
        df.actorsDate[1] = Actor("old");
        df.actorsDate[1][5000] = "gone";
        df.RemoveActor(1);
        Assert.Contains(1, df.deadActors);
        Assert.Equal(new[] { 15, 16, 17, 61, 101, 995, 996 }, df.actorsDate[1].Keys.OrderBy(key => key));
    }

    /// <summary>
    /// The dead actor 1, with 801 list [4]; the heir 2, the main actor, with 801 list [3]
    /// </summary>
    private void Obituary(int deadOrLiving)
    {
        df.actorsDate[1] = Actor("old");
        df.actorsDate[2] = Actor("new");
        df.actorLife[1] = new Dictionary<int, List<int>> { [801] = new List<int> { 4 } };
        df.actorLife[2] = new Dictionary<int, List<int>> { [801] = new List<int> { 3 } };
        df.deadActors.Add(deadOrLiving);
        df.mianActorId = 2;
        Set(true, "WheelOfLife", "SameTaiwu_looks", "SameTaiwu_gay", "SameTaiwu_stand");
        // Only looks, gay and stand are copied, so the heir should take keys 15–17 and 995–996 and
        // keep "new" in 61, 101, 551 and 651.
        Set(false, "SameTaiwu_trait", "SameTaiwu_balance");
    }

    [Fact]
    public void WheelOfLife_HeirTakesChosenDataAndLives()
    {
        Obituary(1);
        new ActorScore().ShowActorScoreWindow(1);
        var heir = df.actorsDate[2];
        Assert.Equal(new[] { 15, 16, 17, 995, 996 }, heir.Where(pair => pair.Value == "old").Select(pair => pair.Key).OrderBy(key => key));
        // The heir's 801 list becomes the dead actor's [4] with the dead actor's id 1 appended.
        Assert.Equal(new[] { 4, 1 }, df.actorLife[2][801]);
        // deadActors goes from [1] to [3]: actor 1 leaves it and the heir's former 801 entry 3
        // joins it.
        Assert.Equal(new[] { 3 }, df.deadActors);
    }

    [Fact]
    public void WheelOfLife_IgnoresNoActorAndLivingActor()
    {
        Obituary(5);
        // -1 stands for no actor; the missing log line shows the patch returns before logging the
        // id.
        new ActorScore().ShowActorScoreWindow(-1);
        Assert.DoesNotContain("actorId: -1", mod.Log.ToString());
        // Actor 1 is not in deadActors (only 5 is), so the patch logs and leaves the heir's data,
        // 801 list and deadActors unchanged.
        new ActorScore().ShowActorScoreWindow(1);
        Assert.Contains("old actor is not dead!", mod.Log.ToString());
        Assert.DoesNotContain("old", df.actorsDate[2].Values);
        Assert.Equal(new[] { 3 }, df.actorLife[2][801]);
        Assert.Equal(new[] { 5 }, df.deadActors);
    }
}
