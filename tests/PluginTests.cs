/*
 * Checks the plugin against the stub host. Each test builds bodies with Host, starts the plugin,
 * and usually makes the body catalog available. It then inspects the catalog, the models'
 * ModelSkinController skins, the plugin's private asset bundle and the console text captured by
 * Log. Every StartPlugin call registers a new shader and replaces the catalog's bodies and
 * availability, so each test sees only its own start. NewSkin treats the last skin that has a
 * nameToken as the plugin's, because Host's own skins never set one.
 */
using PrestigiousSkinpack;
using RoR2;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;

// The plugin, the catalog and the hooks are static: run the tests one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PluginTests
{
    /// <summary>
    /// Each StartPlugin registers a new Shader object, so Assert.Same compares against the one from
    /// the latest start.
    /// </summary>
    private static Shader GameShader => Addressables.LoadAssetAsync<Shader>(Host.ShaderKey).WaitForCompletion();

    /// <summary>
    /// The stub bundle gives one object per listed path, so loading a path again here yields the
    /// very material the plugin used.
    /// </summary>
    private static AssetBundle Bundle => (AssetBundle)typeof(PrestigiousSkinpackPlugin)
        .GetField("assetBundle", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

    /// <summary>
    /// A name missing from the catalog gives index -1 and so an empty array, not an exception.
    /// </summary>
    private static SkinDef[] Skins(string bodyName) => BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex(bodyName));

    /// <summary>
    /// Null means the plugin's skin was not added to that body.
    /// </summary>
    private static SkinDef NewSkin(string bodyName) => Skins(bodyName).LastOrDefault(s => s.nameToken != null);

    // What the plugin and the engine write to the console while the action runs.
    private static string Log(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            // The previous writer is put back even when the action throws, so a failed assertion
            // does not leave later output captured.
            Console.SetOut(console);
        }
        return log.ToString();
    }

    private static string StartAndMakeCatalogAvailable(GameObject[] bodies)
    {
        return Log(() =>
        {
            Host.StartPlugin(bodies);
            // MakeAvailable runs the callbacks queued during start, so the skin building and its
            // log lines are captured as well.
            BodyCatalog.availability.MakeAvailable();
        });
    }

    [Fact]
    public void StartLoadsTheBundleAndGivesEveryListedMaterialTheGameShader()
    {
        Host.StartPlugin(Host.MakeBodies());

        // The embedded resource is the stub bundle's text list of paths, one per line, so
        // splitting on newlines gives every listed asset.
        string[] listed = new StreamReader(typeof(PrestigiousSkinpackPlugin).Assembly
            .GetManifestResourceStream("PrestigiousSkinpack.gallariaprestigiousskinpack")).ReadToEnd()
            .Split('\n').Where(path => path.EndsWith(".mat")).ToArray();
        Assert.Equal(32, listed.Length);
        Assert.All(listed, path => Assert.Same(GameShader, Bundle.LoadAsset<Material>(path).shader));
    }

    [Fact]
    public void EachBodyGetsItsSkinLastOnceTheCatalogIsAvailable()
    {
        GameObject[] bodies = Host.MakeBodies();
        Host.StartPlugin(bodies);
        // No body has a skin with a nameToken yet, which shows the plugin waits for the catalog
        // before adding skins.
        Assert.All(Host.Bodies, body => Assert.Null(NewSkin(body.name)));

        string log = Log(BodyCatalog.availability.MakeAvailable);

        Assert.DoesNotContain("Failed", log);
        foreach (GameObject body in bodies)
        {
            GameObject model = body.GetComponent<ModelLocator>().modelTransform.gameObject;
            SkinDef[] controllerSkins = model.GetComponent<ModelSkinController>().skins;
            SkinDef skin = controllerSkins.Last();
            Assert.StartsWith("Prestigious", skin.name);
            // The same SkinDef must end both the controller's array and the catalog's array, so
            // both were updated.
            Assert.Same(skin, Skins(body.name).Last());
            Assert.Same(model, skin.rootObject);
            Assert.NotNull(skin.icon);

            // Host gives Merc, Commando and Engi two game skins, and their new skin builds on the
            // second (index 1); the rest build on their only skin (index 0). EngiTurretBody has no
            // game skin, so its base skins are empty.
            int baseIndex = body.name == "MercBody" || body.name == "CommandoBody" || body.name == "EngiBody" ? 1 : 0;
            Assert.Equal(body.name == "EngiTurretBody" ? Array.Empty<SkinDef>() : new[] { controllerSkins[baseIndex] }, skin.baseSkins);

            string[] rendererNames = Host.Bodies.Single(b => b.name == body.name).renderers;
            // Renderer infos follow the order Host lists the renderers: MercBody gives MercMesh,
            // then MercSwordMesh.
            Assert.Equal(rendererNames, skin.rendererInfos.Select(info => info.renderer.name));
            foreach (CharacterModel.RendererInfo info in skin.rendererInfos)
            {
                // A material's name is its bundle path, which holds the renderer's name between
                // slashes.
                Assert.Contains($"/{info.renderer.name}/", info.defaultMaterial.name);
                Assert.Same(Bundle.LoadAsset<Material>(info.defaultMaterial.name), info.defaultMaterial);
                Assert.Same(GameShader, info.defaultMaterial.shader);
            }
        }

        // Merc's skin has exactly one mesh replacement, and its mesh is null.
        SkinDef.MeshReplacement mercMesh = Assert.Single(NewSkin("MercBody").meshReplacements);
        Assert.Null(mercMesh.mesh);
        SkinDef.MinionSkinReplacement turret = Assert.Single(NewSkin("EngiBody").minionSkinReplacements);
        Assert.Same(BodyCatalog.FindBodyPrefab("EngiTurretBody"), turret.minionBodyPrefab);
        Assert.Same(NewSkin("EngiTurretBody"), turret.minionSkin);
    }

    [Fact]
    public void SkinNamesAreSetAfterTheGamesOwnStringsEachTimeALanguageLoads()
    {
        StartAndMakeCatalogAvailable(Host.MakeBodies());
        Language english = new Language(new Dictionary<string, string> { ["COMMANDO_BODY_NAME"] = "Commando" });
        Language french = new Language(new Dictionary<string, string> { ["COMMANDO_BODY_NAME"] = "Commando FR" });

        foreach (Language language in new[] { english, french, english })
        {
            language.LoadStrings();

            // The game's own string must survive each load, and the plugin's names must return on
            // every load, including English again after French.
            Assert.NotEqual("COMMANDO_BODY_NAME", language.GetLocalizedStringByToken("COMMANDO_BODY_NAME"));
            Assert.Equal("Prestigious Mercenary", language.GetLocalizedStringByToken("GALLARIA_SKIN_PRESTIGIOUS_MERC_NAME"));
            Assert.All(Host.Bodies, body =>
            {
                string token = NewSkin(body.name).nameToken;
                // A lookup equal to its token would mean the table lacks the token.
                Assert.NotEqual(token, language.GetLocalizedStringByToken(token));
            });
        }
    }

    [Fact]
    public void ASkinThatFailsAtAFieldIsReportedAndLeftOutWhileTheOthersAreAdded()
    {
        // MercBody gets one game skin instead of two, so its skin's base-skin lookup at index 1
        // runs out of range.
        GameObject[] bodies = Host.Bodies
            .Select(b => Host.MakeBody(b.name, b.name == "MercBody" ? 1 : b.skins, b.renderers)).ToArray();

        string log = StartAndMakeCatalogAvailable(bodies);

        Assert.Contains("Failed to add \"Prestigious Merc\" skin to \"MercBody\"", log);
        Assert.Contains("Field causing issue: Base Skins", log);
        Assert.Contains("IndexOutOfRangeException", log);
        // The failed skin is left off both the catalog and the controller, while 10 of the 11
        // bodies still get theirs.
        Assert.Single(Skins("MercBody"));
        Assert.Single(bodies[2].GetComponent<ModelLocator>().modelTransform.gameObject.GetComponent<ModelSkinController>().skins);
        Assert.Equal(10, Host.Bodies.Count(body => NewSkin(body.name) != null));
    }

    [Fact]
    public void WithoutTheTurretBodyItsSkinFailsWithTheExceptionsMessageAndTheEngineerAtItsMinion()
    {
        // Leaving EngiTurretBody out of the catalog breaks two skins: the turret's own skin and
        // Engi's, whose minion replacement needs the turret, so 11 minus 2 leaves 9.
        string log = StartAndMakeCatalogAvailable(Host.MakeBodies().Where(b => b.name != "EngiTurretBody").ToArray());

        Assert.Contains("Failed to add \"Prestigious Engi Turret\" skin to \"EngiTurretBody\"", log);
        Assert.Contains($"Field causing issue: {new NullReferenceException().Message}", log);
        Assert.Contains("Failed to add \"Prestigious Engi\" skin to \"EngiBody\"", log);
        Assert.Contains("Field causing issue: Minion Skin Replacements", log);
        Assert.Null(NewSkin("EngiBody"));
        Assert.Equal(9, Host.Bodies.Count(body => NewSkin(body.name) != null));
    }

    [Fact]
    public void SkinDefAwakeIsQuietWhileTheSkinsAreBuiltAndRunsAgainAfterwards()
    {
        string log = StartAndMakeCatalogAvailable(Host.MakeBodies());
        // No rootObject error appears while the skins are built, but a fresh CreateInstance
        // afterwards logs it, so whatever quiets Awake is undone after building.
        Assert.DoesNotContain("rootObject", log);

        Assert.Contains("rootObject", Log(() => ScriptableObject.CreateInstance<SkinDef>()));
    }
}
