// Stand-in for the BepInEx mod loader: the plugin base class, its attribute, and the UnpatchSelf of
// the loader's own Harmony build, which Lib.Harmony lacks.
namespace BepInEx
{
    public class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
    }

    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class BepInPluginAttribute : System.Attribute
    {
        public BepInPluginAttribute(string guid, string name, string version)
        {
            Name = name;
            Version = version;
        }

        public string Name { get; }
        public string Version { get; }
    }
}

namespace HarmonyLib
{
    public static class HarmonyExtensions
    {
        public static void UnpatchSelf(this Harmony harmony)
        {
            harmony.UnpatchAll(harmony.Id);
        }
    }
}
