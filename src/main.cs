using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace WheelOfLife
{
    /// <summary>
    /// 插件设置
    /// </summary>
    public class Settings : UnityModManagerNet.UnityModManager.ModSettings
    {
    	/// <summary>
    	/// skipBetaInfo 跳过测试版警告
    	/// lockTime 时间停止
    	/// lockAgeTime 太乙是我强
    	/// SuperNewActor 陌上人如玉，公子世无双新开局
    	/// SameTaiwu_looks 容貌不变（只针对死灵转生）
    	/// SameTaiwu_gay 男生女相不变（只针对死灵转生）
    	/// SameTaiwu_trait 特性不变（只针对死灵转生）
    	/// SameTaiwu_balance 资质均衡不变（只针对死灵转生）
    	/// SameTaiwu_stand 立场不变（只针对死灵转生）
    	/// WheelOfLife 六道轮回复活（只针对死灵转生）
    	/// SuperNewActor_balance 新开局资质均衡
    	/// SuperNewActor_hard 新开局困难（敌人翻倍）
    	/// </summary>
        public bool skipBetaInfo = false;
        public bool lockTime = false;
        public bool lockAgeTime = false;
        public bool SuperNewActor = false;
        public bool SameTaiwu_looks = false;
        public bool SameTaiwu_gay = false;
        public bool SameTaiwu_trait = false;
        public bool SameTaiwu_balance = false;
        public bool SameTaiwu_stand = false;
        public bool WheelOfLife = false;
        /// <summary>
        /// SuperNewActor_balance is the only flag that defaults to true, so the balance step runs
        /// whenever SuperNewActor is on. OnGUI has no toggle for it, so it changes only through the
        /// saved settings.
        /// </summary>
        public bool SuperNewActor_balance = true;
        public bool SuperNewActor_hard = false;

        public override void Save(UnityModManagerNet.UnityModManager.ModEntry modEntry)
        {
            // Writes this instance through Unity Mod Manager's generic settings helper. OnSaveGUI
            // calls it with the current in-memory values.
            UnityModManagerNet.UnityModManager.ModSettings.Save<Settings>(this, modEntry);
        }
    }
    public static class Main
    {
        /// <summary>
        /// Set only by OnToggle. Every patch below tests it before anything else, so the patches
        /// stay installed but do nothing while it is false.
        /// </summary>
        public static bool enabled;
        private static UnityModManagerNet.UnityModManager.ModEntry.ModLogger logger;
        /// <summary>
        /// Resolved once in Load by reflection as a non-public instance method. A null result is
        /// only logged.
        /// </summary>
        private static MethodInfo MassageWindow_DoEvent;
        /// <summary>
        /// Assigned in Load after PatchAll. Each patch that reads it tests enabled first, and the
        /// &amp;&amp; short-circuits, so settings is not touched while enabled is false.
        /// </summary>
        private static Settings settings;

        /// <summary>
        /// 添加各类Harmony统一接口
        /// </summary>
        [Harmony12.HarmonyPatch(typeof(DateFile), "RemoveActor")]
        private static class define_deadActorsDate
        {
            //设置死亡数据素材
            private static void Prefix(ref int[] ___deadActorsDate)
            {
                if (Main.enabled)
                {
                    // While enabled, each RemoveActor call overwrites the private deadActorsDate
                    // field with this fixed key list before the original body runs. The keys are
                    // used exactly as given.
                    ___deadActorsDate = new[] { 997, 5, 0, 29, 2, 30, 1, 3, 11, 15, 16,
                        17, 19, 20, 25, 26, 12, 13, 61, 62, 63, 64, 65, 66, 305, 401,
                        402, 403, 404, 405, 406, 407, 501, 502, 503, 504, 505, 506,
                        507, 508, 509, 510, 511, 512, 513, 514, 515, 516, 601, 602,
                        603, 604, 605, 606, 607, 608, 609, 610, 611, 612, 613, 614,
                        706, 901, 995, 996, 101
                    };
                }
            }

        }
        [Harmony12.HarmonyPatch(typeof(ActorScore), "ShowActorScoreWindow")]
        private static class Same_taiwu_forever
        {
            //讣告牌打开接口
            private static void Prefix(ref int actorId)
            {
                // Runs before the score window opens. actorId is not modified, so the window still
                // shows the same actor; the id -1 and a missing DateFile skip the rebirth copy.
                if (Main.enabled && Main.settings.WheelOfLife && DateFile.instance != null && actorId != -1)
                {
                    SameTaiwu(actorId); //特化死灵转生
                }
            }
        }

        [Harmony12.HarmonyPatch(typeof(DateFile), "GetMaxDayTime")]
        public static class Max_Day_Time_Hook
        {
            private static void Postfix(ref int __result)
            {
                if (Main.enabled && DateFile.instance != null)
                {
                    if (Main.settings.lockAgeTime)
                    {
                        // Raises the result of GetMaxDayTime to a floor of 30. For example, 20
                        // becomes 30, while 40 is left as is.
                        if (__result < 30)
                        {
                            __result = 30;
                        }
                    }
                }
            }
        }

        [Harmony12.HarmonyPatch(typeof(UIDate), "ChangeTime")]
        private static class Max_Day_Time__nochange_Hook
        {
            private static bool Prefix()
            {
                if (Main.enabled && DateFile.instance != null && Main.settings.lockTime)
                {
                    // Lifts dayTime to 30 before ChangeTime runs. For example, 12 becomes 30 and a
                    // value of 45 is left alone.
                    if (DateFile.instance.dayTime < 30)
                    {
                        DateFile.instance.dayTime = 30;
                    }
                }
                // Always returns true, so the original ChangeTime runs after the adjustment.
                return true;
            }
        }

        [Harmony12.HarmonyPatch(typeof(MainMenu), "CloseStartMask")]
        public static class MainMenu_CloseStartMask_Patch
        {
            private static void Prefix(MainMenu __instance, ref bool ___showStartMassage)
            {
                // Clears the private showStartMassage field before CloseStartMask runs, so the
                // original method sees it as false.
                if (Main.enabled && Main.settings.skipBetaInfo)
                    ___showStartMassage = false;
            }
        }

        [Harmony12.HarmonyPatch(typeof(NewGame), "GetAbilityP")]
        public static class LockAbilityNum_For_NewGame_GetAbilityP
        {
            /// <summary>
            /// Replaces every GetAbilityP result with 10, whatever its inputs.
            /// </summary>
            private static void Postfix(ref int __result)
            {
                if (Main.enabled && Main.settings.SuperNewActor)
                    __result = 10;
            }
        }

        [Harmony12.HarmonyPatch(typeof(NewGame), "SetNewGameDate")]
        public static class SuperActor_For_NewGame_SetNewGameDate
        {
            private static void Postfix(ref List<int> ___chooseAbility)
            {
                if (Main.enabled)
                {
                    if (Main.settings.SuperNewActor)
                    {
                        // Actor 10003 is edited only when the chosen abilities include 6, and it
                        // gets a floor of 85. Actor 10001 is always edited, with a floor of 95.
                        // Features are applied before abilities in both cases.
                        if (___chooseAbility.Count > 0 && ___chooseAbility.Contains(6))
                        {
                            ProcessingFeatureDate(10003);
                            ProcessingAbilityDate(10003, 85);
                        }
                        ProcessingFeatureDate(10001);
                        ProcessingAbilityDate(10001, 95);
                    }

                    if (Main.settings.SuperNewActor && Main.settings.SuperNewActor_balance)
                    {
                        ProcessingDevelopmentDate(10001);
                        if (___chooseAbility.Contains(6))
                            ProcessingDevelopmentDate(10003);
                    }

                    // This does not depend on SuperNewActor: enemyBorn becomes 3 whenever the hard
                    // flag is set.
                    if (Main.settings.SuperNewActor_hard)
                        DateFile.instance.enemyBorn = 3;
                }
            }

            private static void ProcessingFeatureDate(int actorId)
            {
                // Only actor 10003 gets "|165" appended to its key-101 string. Any other id, or an
                // id missing from actorsDate, leaves the data unchanged.
                if (DateFile.instance.actorsDate.TryGetValue(actorId, out var feature))
                    if (actorId == 10003)
                        feature[101] += "|165";
                // Runs on every call, found or not, so the cache no longer holds a value computed
                // before the edit.
                DateFile.instance.actorsFeatureCache.Remove(actorId);
            }

            private static void ProcessingDevelopmentDate(int actorId)
            {
                // An actor missing from actorsDate is silently skipped. Otherwise keys 551 and 651
                // are both set to "2".
                if (DateFile.instance.actorsDate.TryGetValue(actorId, out var development))
                {
                    development[551] = "2"; //爆裂
                    development[651] = "2"; //奇诡
                }
            }

            private static void ProcessingAbilityDate(int actorId, int rnum)
            {
                // Keys listed here are forced high in the first pass. Key 62 appears twice, so it
                // is rolled twice and the second roll stands.
                var betterAbDates = new List<int>();
                betterAbDates.Add(61);
                betterAbDates.Add(62);
                betterAbDates.Add(62);
                betterAbDates.Add(63);
                betterAbDates.Add(64);
                betterAbDates.Add(65);
                betterAbDates.Add(507);
                betterAbDates.Add(509);
                betterAbDates.Add(510);
                betterAbDates.Add(511);
                betterAbDates.Add(512);
                betterAbDates.Add(513);
                betterAbDates.Add(514);
                betterAbDates.Add(515);
                betterAbDates.Add(601);
                betterAbDates.Add(602);
                betterAbDates.Add(603);
                betterAbDates.Add(609);

                if (DateFile.instance.actorsDate.TryGetValue(actorId, out var ability))
                {
                    for (int i = 0; i < betterAbDates.Count; i++)
                    {
                        // Random.Range with ints excludes the upper bound, so each value lands in
                        // rnum..100. With rnum 95, that is 95 to 100.
                        ability[betterAbDates[i]] = UnityEngine.Random.Range(rnum, 101).ToString();
                    }
                    // Any key from 61 to 66 still below 51 is rerolled into 50..rnum-1, for
                    // example 50 to 94 for rnum 95. Keys set in the first pass are already at
                    // least 85 and so are untouched. A missing key throws KeyNotFoundException,
                    // and a non-numeric string makes int.Parse throw.
                    for (var i = 61; i <= 66; i++)
                    {
                        if (int.Parse(ability[i]) < 51)
                            ability[i] = UnityEngine.Random.Range(50, rnum).ToString();
                    }
                    // Same reroll rule applied to keys 501 to 516.
                    for (var j = 501; j <= 516; j++)
                    {
                        if (int.Parse(ability[j]) < 51)
                            ability[j] = UnityEngine.Random.Range(50, rnum).ToString();
                    }
                    // Same reroll rule applied to keys 601 to 614.
                    for (var k = 601; k <= 614; k++)
                    {
                        if (int.Parse(ability[k]) < 51)
                            ability[k] = UnityEngine.Random.Range(50, rnum).ToString();
                    }
                    // If key 13 is below 50, it is rerolled into 50 to 59, and key 12 is
                    // recomputed as key 13 minus key 11. For example, 13 = 55 and 11 = 20 gives 12
                    // = "35".
                    if (int.Parse(ability[13]) < 50)
                    {
                        ability[13] = UnityEngine.Random.Range(50, 60).ToString();
                        ability[12] = (int.Parse(ability[13]) - int.Parse(ability[11])).ToString();
                    }
                }
            }

        }

        /// <summary>
        /// 插件设置初始化
        /// </summary>
        public static bool Load(UnityModManagerNet.UnityModManager.ModEntry modEntry)
        {
            // Patches every HarmonyPatch class in this assembly under the mod's id. This happens
            // before settings is loaded.
            Harmony12.HarmonyInstance.Create(modEntry.Info.Id).PatchAll(Assembly.GetExecutingAssembly());
            settings = UnityModManagerNet.UnityModManager.ModSettings.Load<Settings>(modEntry);
            logger = modEntry.Logger;
            MassageWindow_DoEvent = typeof(MassageWindow).GetMethod("DoEvent", BindingFlags.NonPublic | BindingFlags.Instance);
            modEntry.OnToggle = OnToggle;
            modEntry.OnGUI = OnGUI;
            modEntry.OnSaveGUI = OnSaveGUI;

            // A failed reflection lookup is only logged. Load still returns true, so the mod loads
            // regardless.
            if (MassageWindow_DoEvent == null) logger.Log("获取MassageWindow.DoEvent失败");
            return true;
        }
        /// <summary>
        /// 插件设置功能切换
        /// </summary>
        public static bool OnToggle(UnityModManagerNet.UnityModManager.ModEntry modEntry, bool value)
        {
            // Accepts every toggle. The patches read this flag on each call, so switching takes
            // effect immediately without unpatching.
            enabled = value;
            return true;
        }
        private static void OnSaveGUI(UnityModManagerNet.UnityModManager.ModEntry modEntry)
        {
            // Persists whatever OnGUI has written into settings so far.
            settings.Save(modEntry);
        }

        /// <summary>
        /// 插件设置界面
        /// </summary>
        public static void OnGUI(UnityModManagerNet.UnityModManager.ModEntry modEntry)
        {
            // OnGUI is immediate-mode, so it runs on every GUI pass. Each toggle writes straight
            // into settings, which takes effect at once, but the value survives a restart only
            // after OnSaveGUI saves it.
            GUILayout.BeginHorizontal("Box");
            {
                GUILayout.BeginVertical("Box");
                {
                    settings.skipBetaInfo = GUILayout.Toggle(settings.skipBetaInfo, "跳过游戏开始Beta提示");
                    GUILayout.Label("新开局设定");
                    settings.SuperNewActor = GUILayout.Toggle(settings.SuperNewActor, "陌上人如玉，公子世无双");
                    settings.SuperNewActor_hard = GUILayout.Toggle(settings.SuperNewActor_hard, "新开局极难难度");
                    GUILayout.Label("\r游戏具体设定");
                    GUILayout.BeginHorizontal();
                    settings.lockTime = GUILayout.Toggle(settings.lockTime, "时间停止");
                    settings.lockAgeTime = GUILayout.Toggle(settings.lockAgeTime, "老骥伏枥");
                    GUILayout.EndHorizontal();
                    GUILayout.Label("\r六道轮回具体设定");
                    settings.WheelOfLife = GUILayout.Toggle(settings.WheelOfLife, "六道轮回");
                    GUILayout.BeginHorizontal();
                    settings.SameTaiwu_looks = GUILayout.Toggle(settings.SameTaiwu_looks, "容貌不变");
                    settings.SameTaiwu_gay = GUILayout.Toggle(settings.SameTaiwu_gay, "男生女相不变");
                    settings.SameTaiwu_balance = GUILayout.Toggle(settings.SameTaiwu_balance, "资质均衡不变");
                    settings.SameTaiwu_stand = GUILayout.Toggle(settings.SameTaiwu_stand, "立场不变");
                    settings.SameTaiwu_trait = GUILayout.Toggle(settings.SameTaiwu_trait, "特性不变");
                    GUILayout.EndHorizontal();
                }
                GUILayout.EndVertical();
            }
            GUILayout.EndHorizontal();
        }
        
        /// <summary>
        /// 死灵转生界面参数
        /// </summary>
        public static void SameTaiwu(int Old_actorId)
        {
            var df = DateFile.instance;
            // The current main actor becomes the target of the rebirth; the dead actor passed in
            // is the source.
            int new_MianActorID = df.MianActorID();
            logger.Log("actorId: " + Old_actorId + " ==> " + new_MianActorID);
            if (!df.deadActors.Contains(Old_actorId))
            {
                logger.Log("old actor is not dead!");
                return;
            }

            Dictionary<int, string> new_actor, old_actor;
            
            // Both actors must exist in actorsDate. Each enabled flag copies its keys from the old
            // record into the new one, overwriting the new values.
            if (df.actorsDate.TryGetValue(new_MianActorID, out new_actor) &&
                df.actorsDate.TryGetValue(Old_actorId, out old_actor))
            {
                if (Main.settings.SameTaiwu_trait) //特性
                    new_actor[101] = old_actor[101];
                if (Main.settings.SameTaiwu_looks) //基础容貌
                {
                    new_actor[995] = old_actor[995];
                    new_actor[996] = old_actor[996];
                    new_actor[15] = old_actor[15];
                }
                if (Main.settings.SameTaiwu_gay) //男生女相
                    new_actor[17] = old_actor[17];
                if (Main.settings.SameTaiwu_balance) //资质均衡
                {
                    // The balance option sets fixed "2" values rather than copying them from the
                    // old actor.
                    new_actor[551] = "2";
                    new_actor[651] = "2"; //爆裂，奇诡
                }
                if (Main.settings.SameTaiwu_stand)
                    new_actor[16] = old_actor[16]; //是否正派
                
                /*--------------- 轮回部分 ---------------*/
                if (Main.settings.WheelOfLife)
                {
                    // The caller runs this only when WheelOfLife is set. Any ids already stored
                    // under key 801 for the new actor are marked dead, with no duplicates added,
                    // before that entry is dropped. The actorLife indexer throws if the new actor
                    // has no entry at all.
                    if (df.actorLife[new_MianActorID].ContainsKey(801))
                    {
                        foreach (var actorId in df.actorLife[new_MianActorID][801])
                        {
                            if (!df.deadActors.Contains(actorId))
                                df.deadActors.Add(actorId); //Dead!
                        }
                        df.actorLife[new_MianActorID].Remove(801); //Obliviate #1
                    }
                    var list = new List<int>(df.GetLifeDateList(Old_actorId, 801, false));
                    list.Add(Old_actorId);
                    df.actorLife[new_MianActorID].Add(801, list); //Obliviate #2
                    df.deadActors.Remove(Old_actorId); //Cleanup zone
                }
            }
            df.actorsFeatureCache.Remove(new_MianActorID);
        }
    }
}
