// Stand-in for the game's own classes that the mod patches and reads: a plain world of actors held
// in dictionaries, with the members the mod names and no game logic beyond them.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public class DateFile
{
    public static DateFile instance;
    public int dayTime = 30;
    public int maxDayTime = 30;
    public int enemyBorn = 1;
    public int mianActorId;
    /// <summary>
    /// Data keys a dead actor keeps
    /// </summary>
    public int[] deadActorsDate = { 0, 5, 11, 29 };
    public Dictionary<int, Dictionary<int, string>> actorsDate = new Dictionary<int, Dictionary<int, string>>();
    public Dictionary<int, List<int>> actorsFeatureCache = new Dictionary<int, List<int>>();
    public List<int> deadActors = new List<int>();
    public Dictionary<int, Dictionary<int, List<int>>> actorLife = new Dictionary<int, Dictionary<int, List<int>>>();

    public int MianActorID()
    {
        return mianActorId;
    }

    public List<int> GetLifeDateList(int actorId, int lifeType, bool check)
    {
        if (actorLife.TryGetValue(actorId, out var life) && life.TryGetValue(lifeType, out var ids))
            return ids;
        return new List<int>();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public int GetMaxDayTime()
    {
        return maxDayTime;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RemoveActor(int actorId)
    {
        deadActors.Add(actorId);
        if (actorsDate.TryGetValue(actorId, out var date))
            foreach (var key in new List<int>(date.Keys))
                if (Array.IndexOf(deadActorsDate, key) < 0)
                    date.Remove(key);
    }
}

public class UIDate
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ChangeTime()
    {
    }
}

public class MainMenu
{
    public bool showStartMassage = true;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CloseStartMask()
    {
        if (showStartMassage)
            Console.WriteLine("Beta notice: this is a test version.");
    }
}

public class NewGame
{
    public List<int> chooseAbility = new List<int>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public int GetAbilityP()
    {
        return 3;
    }

    /// <summary>
    /// Creates the new game's actors: 10001, the main actor, and 10003 when ability 6 is chosen
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetNewGameDate()
    {
        var keys = new List<int> { 11, 12, 13, 15, 16, 17, 101, 551, 651, 995, 996 };
        for (var key = 61; key <= 66; key++)
            keys.Add(key);
        for (var key = 501; key <= 516; key++)
            keys.Add(key);
        for (var key = 601; key <= 614; key++)
            keys.Add(key);
        var df = DateFile.instance;
        foreach (var actorId in chooseAbility.Contains(6) ? new[] { 10001, 10003 } : new[] { 10001 })
        {
            df.actorsDate[actorId] = new Dictionary<int, string>();
            foreach (var key in keys)
                df.actorsDate[actorId][key] = "10";
            df.actorLife[actorId] = new Dictionary<int, List<int>>();
        }
        df.mianActorId = 10001;
    }
}

public class ActorScore
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ShowActorScoreWindow(int actorId)
    {
    }
}

public class MassageWindow
{
    private void DoEvent()
    {
    }
}
