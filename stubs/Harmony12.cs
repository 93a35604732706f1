// Stand-in for the Harmony 1.2 that Unity Mod Manager bundles (namespace Harmony12):
// hands on to Harmony 2 (the Lib.Harmony package), which does the patching.
using System;
using System.Reflection;

namespace Harmony12
{
    /// <summary>
    /// Marks a patch class; Harmony 2's PatchAll finds it as its own attribute
    /// </summary>
    public class HarmonyPatch : HarmonyLib.HarmonyPatch
    {
        public HarmonyPatch(Type declaringType, string methodName) : base(declaringType, methodName)
        {
        }
    }

    public class HarmonyInstance
    {
        private readonly HarmonyLib.Harmony harmony;

        private HarmonyInstance(string id)
        {
            harmony = new HarmonyLib.Harmony(id);
        }

        public static HarmonyInstance Create(string id)
        {
            return new HarmonyInstance(id);
        }

        public void PatchAll(Assembly assembly)
        {
            harmony.PatchAll(assembly);
        }
    }
}
