// The host's part: loads the mod as Unity Mod Manager does, draws its settings screen once (each argument
// is the label of a toggle the user clicks), then plays a short game on the game's stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using static UnityModManagerNet.UnityModManager;

// Info.json and the mod's assembly are both looked up next to the running executable, so the mod
// must be copied into the output folder.
var folder = AppContext.BaseDirectory;
// JsonSerializer matches property names case-sensitively by default, so the manifest's keys must
// be spelled Id, EntryMethod and AssemblyName exactly.
var info = JsonSerializer.Deserialize<ModInfo>(File.ReadAllText(Path.Combine(folder, "Info.json")));
var entry = new ModEntry(info, folder);
// EntryMethod is split at its last dot: "WheelOfLife.Main.Load" gives type "WheelOfLife.Main" and
// method "Load"; a name without a dot gives -1 and Substring throws.
var dot = info.EntryMethod.LastIndexOf('.');
// The entry method is static, so it is invoked with a null target; it must fill OnToggle, OnGUI
// and OnSaveGUI, which the next lines call without null checks.
Assembly.LoadFrom(Path.Combine(folder, info.AssemblyName))
    .GetType(info.EntryMethod.Substring(0, dot))
    .GetMethod(info.EntryMethod.Substring(dot + 1))
    .Invoke(null, new object[] { entry });
entry.OnToggle(entry, true);

Console.WriteLine("== settings screen");
// Each command-line argument queues one click; a toggle whose label matches flips once when OnGUI
// draws it.
GUILayout.clicks.UnionWith(args);
entry.OnGUI(entry);
entry.OnSaveGUI(entry);

// The new DateFile must be the shared instance, because NewGame and the mod's patches reach the
// world through DateFile.instance.
var df = DateFile.instance = new DateFile();
// Prints each key as key=value, or key=- when the actor lacks it, e.g. "61=10, 62=-".
string Show(int actorId, params int[] keys) =>
    string.Join(", ", keys.Select(key => key + "=" + (df.actorsDate[actorId].TryGetValue(key, out var v) ? v : "-")));

void ShowHeir() =>
    Console.WriteLine("heir: " + Show(10002, 101, 995, 996, 15, 16, 17, 551, 651) + ", 801: " + string.Join(",", df.actorLife[10002][801]));

Console.WriteLine("== main menu");
var menu = new MainMenu();
menu.CloseStartMask();
Console.WriteLine("showStartMassage: " + menu.showStartMassage);

Console.WriteLine("== new game, ability 6 chosen");
var newGame = new NewGame();
newGame.chooseAbility.Add(6);
Console.WriteLine("GetAbilityP: " + newGame.GetAbilityP());
newGame.SetNewGameDate();
Console.WriteLine("10001: " + Show(10001, 61, 62, 501, 601, 551, 651));
Console.WriteLine("10003: " + Show(10003, 61, 62, 501, 601, 551, 651, 101));
Console.WriteLine("enemyBorn: " + df.enemyBorn);

Console.WriteLine("== a month ends");
df.dayTime = 0;
Console.Write("dayTime: " + df.dayTime);
new UIDate().ChangeTime();
Console.WriteLine(" -> " + df.dayTime);
df.maxDayTime = 10;
Console.WriteLine("aged main actor's budget: " + df.maxDayTime + ", GetMaxDayTime: " + df.GetMaxDayTime());

Console.WriteLine("== 10001 dies, heir 10002");
df.RemoveActor(10001);
Console.WriteLine("10001 keeps: " + string.Join(",", df.actorsDate[10001].Keys));
// The heir is built by hand with every key set to "1", so values copied from 10001 by the obituary
// stand out.
df.actorsDate[10002] = new[] { 101, 995, 996, 15, 16, 17, 551, 651 }.ToDictionary(key => key, key => "1");
df.actorLife[10002] = new Dictionary<int, List<int>> { [801] = new List<int> { 20001 } };
df.mianActorId = 10002;
ShowHeir();

Console.WriteLine("== obituary of 10001");
new ActorScore().ShowActorScoreWindow(10001);
ShowHeir();
Console.WriteLine("10001 dead: " + df.deadActors.Contains(10001) + ", 20001 dead: " + df.deadActors.Contains(20001));
