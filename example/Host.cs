// The mod loader's and the game's part of starting the plugin, as a stand-in host: the game's
// shader and bodies, and the plugin added to a game object and started.
using PrestigiousSkinpack;
using RoR2;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AddressableAssets;

public static class Host
{
    public const string ShaderKey = "RoR2/Base/Shaders/HGStandard.shader";

    // Each body that src names, how many skins the game gives it, and the renderers src looks up.
    public static readonly (string name, int skins, string[] renderers)[] Bodies =
    {
        ("TreebotBody", 1, new[] { "TreebotBotMesh", "TreebotFlowerMesh", "TreebotLeafletMesh", "TreebotRootMesh" }),
        ("ToolbotBody", 1, new[] { "RebarMesh", "ToolbotMesh" }),
        ("MercBody", 2, new[] { "MercMesh", "MercSwordMesh" }),
        ("HuntressBody", 1, new[] { "BowMesh", "BowString", "HuntressMesh", "HuntressScarfMesh" }),
        ("CommandoBody", 2, new[] { "CommandoMesh", "GunMesh", "GunMesh.001" }),
        ("CaptainBody", 1, new[] { "Captain", "CaptainChestArmor", "CaptainCoat", "CaptainGunArm", "CaptainHat", "CaptainHead", "CaptainUndercoat" }),
        ("MageBody", 1, new[] { "MageCapeMesh", "MageMesh" }),
        ("CrocoBody", 1, new[] { "CrocoMesh", "CrocoSpineMesh", "Goo" }),
        ("EngiTurretBody", 0, new[] { "EngiTurretMesh" }),
        ("LoaderBody", 1, new[] { "LoaderMechMesh", "PilotFemaleFoldedOverJumpsuit", "PilotFemaleMesh" }),
        ("EngiBody", 2, new[] { "EngiMesh" }),
    };

    // A body prefab whose model holds the game's skins and one child object a renderer.
    public static GameObject MakeBody(string bodyName, int skinCount, string[] rendererNames)
    {
        GameObject model = new GameObject("mdl" + bodyName);
        foreach (string rendererName in rendererNames)
        {
            GameObject child = new GameObject(rendererName);
            child.AddComponent<Renderer>();
            child.transform.SetParent(model.transform);
        }
        // The game's skins are assets with their fields already set.
        model.AddComponent<ModelSkinController>().skins = Enumerable.Range(0, skinCount)
            .Select(i => new SkinDef { name = $"skin{bodyName}{i}", rootObject = model }).ToArray();

        GameObject body = new GameObject(bodyName);
        body.AddComponent<ModelLocator>().modelTransform = model.transform;
        return body;
    }

    public static GameObject[] MakeBodies()
    {
        return Bodies.Select(b => MakeBody(b.name, b.skins, b.renderers)).ToArray();
    }

    // Registers the game's shader, gives the catalog its bodies (not yet available), then adds
    // the plugin to a game object and runs its Start, as the mod loader and the engine do.
    public static void StartPlugin(GameObject[] bodies)
    {
        Addressables.Register(ShaderKey, new Shader { name = ShaderKey });
        BodyCatalog.availability = new ResourceAvailability();
        BodyCatalog.SetBodyPrefabs(bodies);

        PrestigiousSkinpackPlugin plugin = new GameObject("BepInEx_Manager").AddComponent<PrestigiousSkinpackPlugin>();
        typeof(PrestigiousSkinpackPlugin).GetMethod("Start", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugin, null);
    }
}
