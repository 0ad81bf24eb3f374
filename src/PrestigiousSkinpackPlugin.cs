/*
 * Adds one extra skin to each of eleven RoR2 character bodies, using materials and icons from an
 * asset bundle embedded in the assembly. Start loads the bundle, hooks Language.LoadStrings so the
 * skin names have display text, and puts the 32 bundled materials onto the game's HGStandard
 * shader. It also defers BodyCatalogInit until the body catalog is ready. That method switches off
 * SkinDef.Awake while eleven builders each create a SkinDef, fill its fields through
 * TryCatchThrow, append it to the body's ModelSkinController.skins and write that array back into
 * BodyCatalog.skins. The Engi skin depends on the turret skin built just before it, and each
 * builder catches and logs its own failure.
 */
using BepInEx;
using RoR2;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Rendering;
using MonoMod.RuntimeDetour.HookGen;

namespace PrestigiousSkinpack
{
    /// <summary>
    /// BepInEx reads this attribute to find and load the class. The first argument is the plugin's
    /// unique ID and the second its display name. Changing the ID makes it a different plugin to
    /// the loader and to anything that refers to it.
    /// </summary>
    [BepInPlugin("com.gallaria.PrestigiousSkinpack", "PrestigiousSkinpack", "1.4.2")]
    public class PrestigiousSkinpackPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Assigned in Start and read through InstanceLogger by the static methods, which have no
        /// instance of their own to reach Logger through. It is null until Start has run.
        /// </summary>
        internal static PrestigiousSkinpackPlugin Instance { get; private set; }
        /// <summary>
        /// The null-conditional access yields null rather than throwing while Instance is unset.
        /// Every use below comes from code that Start sets going after it has assigned Instance.
        /// </summary>
        internal static BepInEx.Logging.ManualLogSource InstanceLogger => Instance?.Logger;

        /// <summary>
        /// One bundle shared by every static method: ReplaceShaders and all eleven skin builders
        /// load their materials and sprites from it. It has to be assigned before any of them runs.
        /// </summary>
        private static AssetBundle assetBundle;
        /// <summary>
        /// Filled by LoadMaterialsWithReplacedShader with one entry per path it is given, so
        /// ReplaceShaders leaves 32 materials here. Because the field is static and readonly, the
        /// list object lasts for the whole process.
        /// </summary>
        private static readonly List<Material> materialsWithRoRShader = new List<Material>(); //all materials with a replaced shader

        /// <summary>
        /// Unity calls this once, before the component's first frame update. The order follows what
        /// each step needs: Instance comes before anything that might log, and the bundle comes
        /// before ReplaceShaders or BodyCatalogInit reads from it.
        /// </summary>
        private void Start()
        {
            Instance = this;

            // An embedded resource is named after the assembly's default namespace plus the
            // embedded file name. If the bundle file is renamed or no longer embedded,
            // GetManifestResourceStream finds nothing under this name and no skin material can
            // load.
            using (Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("PrestigiousSkinpack.gallariaprestigiousskinpack"))
            {
                // LoadFromStream is the synchronous form, so the bundle is ready by the time the
                // next lines use it.
                assetBundle = AssetBundle.LoadFromStream(manifestResourceStream);
            }

            // BodyCatalogInit needs FindBodyPrefab, FindBodyIndex and BodyCatalog.skins, and these
            // only hold data once the catalog has loaded. Registering the callback here runs it
            // when that happens instead of calling it straight from Start.
            BodyCatalog.availability.CallWhenAvailable(BodyCatalogInit);

            // MonoMod hook on Language.LoadStrings: the replacement receives the original method
            // as orig, plus the Language instance. The cast to a concrete Action type is needed
            // because Add takes any Delegate and has to see the exact signature. Nothing in this
            // class removes this hook again.
            HookEndpointManager.Add(typeof(Language).GetMethod(nameof(Language.LoadStrings)), (Action<Action<Language>, Language>)LanguageLoadStrings);

            // Reads materials from assetBundle, so this call must stay below the bundle load.
            ReplaceShaders();
        }

        /// <summary>
        /// Passes the game's HGStandard shader key and 32 bundle paths to
        /// LoadMaterialsWithReplacedShader. Each material path that the skin builders load for a
        /// renderer appears in this list exactly once. A material added to a skin but left out of
        /// here keeps whatever shader the bundle gave it.
        /// </summary>
        private static void ReplaceShaders()
        {
            // HGStandard is fetched by its Addressables key from the game's own content, not from
            // the bundle. The paths are grouped by skin folder, but their order has no effect
            // because each is handled on its own.
            LoadMaterialsWithReplacedShader("RoR2/Base/Shaders/HGStandard.shader",
                "Assets/Resources/PrestigiousSkinpack/Prestigious Rex/TreebotBotMesh/matTreebotBotMesh.mat", "Assets/Resources/PrestigiousSkinpack/Prestigious Rex/TreebotFlowerMesh/matTreebotFlowerMesh.mat",
                "Assets/Resources/PrestigiousSkinpack/Prestigious Rex/TreebotLeafletMesh/matTreebotLeafletMesh.mat", "Assets/Resources/PrestigiousSkinpack/Prestigious Rex/TreebotRootMesh/matTreebotRootMesh.mat",
                "Assets/Resources/PrestigiousSkinpack/Prestigious MUL-T/RebarMesh/matRebarMesh.mat", "Assets/Resources/PrestigiousSkinpack/Prestigious MUL-T/ToolbotMesh/matToolbotMesh.mat",
                "Assets/Resources/PrestigiousSkinpack/Prestigious Merc/MercMesh/matMercMesh.mat", "Assets/Resources/PrestigiousSkinpack/Prestigious Merc/MercSwordMesh/matMercSwordMesh.mat",
                "Assets/Resources/PrestigiousSkinpack/Prestigious Huntress/BowMesh/matBowMesh.mat", "Assets/Resources/PrestigiousSkinpack/Prestigious Huntress/BowString/matBowString.mat",
                "Assets/Resources/PrestigiousSkinpack/Prestigious Huntress/HuntressMesh/matHuntressMesh.mat", "Assets/Resources/PrestigiousSkinpack/Prestigious Huntress/HuntressScarfMesh/matHuntressScarfMesh.mat",
                "Assets/Resources/PrestigiousSkinpack/Prestigious Engi/EngiMesh/matEngiMesh.mat",
                "Assets/Resources/PrestigiousSkinpack/Prestigious Commando/CommandoMesh/matCommandoMesh.mat", "Assets/Resources/PrestigiousSkinpack/Prestigious Commando/GunMesh/matGunMesh.mat", "Assets/Resources/PrestigiousSkinpack/Prestigious Commando/GunMesh.001/matGunMesh.001.mat",
                "Assets/Resources/PrestigiousSkinpack/Prestigious Captain/Captain/matCaptain.mat", "Assets/Resources/PrestigiousSkinpack/Prestigious Captain/CaptainChestArmor/matCaptainChestArmor.mat",
                "Assets/Resources/PrestigiousSkinpack/Prestigious Captain/CaptainCoat/matCaptainCoat.mat", "Assets/Resources/PrestigiousSkinpack/Prestigious Captain/CaptainGunArm/matCaptainGunArm.mat",
                "Assets/Resources/PrestigiousSkinpack/Prestigious Captain/CaptainHat/matCaptainHat.mat", "Assets/Resources/PrestigiousSkinpack/Prestigious Captain/CaptainHead/matCaptainHead.mat",
                "Assets/Resources/PrestigiousSkinpack/Prestigious Captain/CaptainUndercoat/matCaptainUndercoat.mat",
                "Assets/Resources/PrestigiousSkinpack/Prestigious Artificer/MageCapeMesh/matMageCapeMesh.mat", "Assets/Resources/PrestigiousSkinpack/Prestigious Artificer/MageMesh/matMageMesh.mat",
                "Assets/Resources/PrestigiousSkinpack/Prestigious Acrid/CrocoMesh/matCrocoMesh.mat", "Assets/Resources/PrestigiousSkinpack/Prestigious Acrid/CrocoSpineMesh/matCrocoSpineMesh.mat",
                "Assets/Resources/PrestigiousSkinpack/Prestigious Acrid/Goo/matGoo.mat",
                "Assets/Resources/PrestigiousSkinpack/Prestigious Engi Turret/EngiTurretMesh/matEngiTurretMesh.mat",
                "Assets/Resources/PrestigiousSkinpack/Prestigious Loader/LoaderMechMesh/matLoaderMechMesh.mat",
                "Assets/Resources/PrestigiousSkinpack/Prestigious Loader/PilotFemaleFoldedOverJumpsuit/matPilotFemaleFoldedOverJumpsuit.mat",
                "Assets/Resources/PrestigiousSkinpack/Prestigious Loader/PilotFemaleMesh/matPilotFemaleMesh.mat"
                );
        }

        /// <summary>
        /// Loads one shader and assigns it to each named bundle material in turn. Through params a
        /// caller can pass any number of paths; with none, the shader still loads but the loop body
        /// never runs.
        /// </summary>
        private static void LoadMaterialsWithReplacedShader(string shaderPath, params string[] materialPaths)
        {
            // Addressables loads asynchronously. WaitForCompletion blocks here until the load
            // finishes, so the loop assigns the finished result rather than reading a handle that
            // is still pending.
            Shader shader = Addressables.LoadAssetAsync<Shader>(shaderPath).WaitForCompletion();
            // Paths are handled in the order given. A repeated path would get the same shader
            // again and be added to the list twice.
            foreach (string materialPath in materialPaths)
            {
                // LoadAsset returns null for a path the bundle doesn't contain. The shader
                // assignment below would then throw and end the loop, so every later path keeps
                // its original shader and the exception propagates out through ReplaceShaders into
                // Start.
                Material material = assetBundle.LoadAsset<Material>(materialPath);

                material.shader = shader; //this line replaces the shader on the material
                materialsWithRoRShader.Add(material);
            }
        }

        /// <summary>
        /// Calling orig first lets the game fill self with its own strings, and then the eleven
        /// SetStringByToken calls add or overwrite the skin-name tokens. If the order were
        /// reversed, anything the original load wrote to these tokens would win. The hook runs for
        /// every Language that loads, so all languages get these same English names.
        /// </summary>
        private static void LanguageLoadStrings(Action<Language> orig, Language self) //language tokens are the token that contain the names of every skin
        {
            orig(self);

            // Each token here must match, character for character, a nameToken set in one of the
            // builders below. A mismatch leaves that skin's token without this text.
            self.SetStringByToken("GALLARIA_SKIN_PRESTIGIOUS_REX_NAME", "Prestigious Rex"); //this is the english name for the token of the skin
            // The hyphen is part of the token, and the MUL-T builder's nameToken uses it the same
            // way.
            self.SetStringByToken("GALLARIA_SKIN_PRESTIGIOUS_MUL-T_NAME", "PREST-G");
            self.SetStringByToken("GALLARIA_SKIN_PRESTIGIOUS_MERC_NAME", "Prestigious Mercenary");
            self.SetStringByToken("GALLARIA_SKIN_PRESTIGIOUS_HUNTRESS_NAME", "Prestigious Huntress");
            self.SetStringByToken("GALLARIA_SKIN_PRESTIGIOUS_COMMANDO_NAME", "Prestigious Commando");
            self.SetStringByToken("GALLARIA_SKIN_PRESTIGIOUS_CAPTAIN_NAME", "Prestigious Captain");
            self.SetStringByToken("GALLARIA_SKIN_PRESTIGIOUS_ARTIFICER_NAME", "Prestigious Artificer");
            self.SetStringByToken("GALLARIA_SKIN_PRESTIGIOUS_ACRID_NAME", "Prestigious Acrid");
            self.SetStringByToken("GALLARIA_SKIN_PRESTIGIOUS_ENGI_TURRET_NAME", "DefaultName");
            self.SetStringByToken("GALLARIA_SKIN_PRESTIGIOUS_LOADER_NAME", "Prestigious Loader");
            self.SetStringByToken("GALLARIA_SKIN_PRESTIGIOUS_ENGI_NAME", "Prestigious Engineer");
        }

        //this section is purely here because the skin controller logs errors. Not sure why.
        #region Logger Fix
        private static void Nothing(Action<SkinDef> orig, SkinDef self) { }
        #endregion

        /// <summary>
        /// Brackets the eleven builders between adding and removing a hook on SkinDef.Awake, so the
        /// hook is active only while they run. Each builder catches its own exceptions, so one skin
        /// that fails to build doesn't stop the ones after it. Removing the hook is the last step
        /// here.
        /// </summary>
        private static void BodyCatalogInit() //this is the method you should call everything inside of
        {
            #region To Ignore Log Error
            // Awake is non-public, so it is looked up by reflection with the NonPublic and
            // Instance flags; nameof can't name a private member of another type. The MethodInfo
            // is kept in a local so the same method can be unhooked at the end.
            MethodInfo awakeMethod = typeof(SkinDef).GetMethod("Awake", BindingFlags.NonPublic | BindingFlags.Instance); //get private method
            // Nothing has an empty body and never calls orig, so while this hook is on,
            // SkinDef.Awake's own code doesn't run at all. ScriptableObject.CreateInstance calls
            // Awake on the new object, so each CreateInstance<SkinDef> inside the builders goes
            // through Nothing instead.
            HookEndpointManager.Add(awakeMethod, (Action<Action<SkinDef>, SkinDef>)Nothing); //hook it
            #endregion

            // Each builder repeats the same steps for one body: find the model, fill the SkinDef
            // fields, then append the skin and store the array in the catalog. They differ only in
            // names, paths, base skin index, and the extra fields in the Merc and Engi skins.
            AddTreebotBodyPrestigiousRexSkin();
            AddToolbotBodyPrestigiousMULTSkin();
            AddMercBodyPrestigiousMercSkin();
            AddHuntressBodyPrestigiousHuntressSkin();
            AddCommandoBodyPrestigiousCommandoSkin();
            AddCaptainBodyPrestigiousCaptainSkin();
            AddMageBodyPrestigiousArtificerSkin();
            AddCrocoBodyPrestigiousAcridSkin();
            // Must run before AddEngiBodyPrestigiousEngiSkin. The Engi skin's minion replacement
            // searches the turret body's catalog skins for the name "Prestigious Engi Turret",
            // which only exists once this builder has appended it.
            AddEngiTurretBodyPrestigiousEngiTurretSkin();
            AddLoaderBodyPrestigiousLoaderSkin();
            AddEngiBodyPrestigiousEngiSkin();


            #region To Ignore Log Error (Part 2)
            // Two delegates to the same static method compare equal, which lets this new cast name
            // the hook added above. Once it is removed, Awake runs normally for any SkinDef
            // created afterwards.
            HookEndpointManager.Remove(awakeMethod, (Action<Action<SkinDef>, SkinDef>)Nothing); //unhook
            #endregion
        }

        //these next few methods are where most of the skin stuff is. I recommend reading up on the comments and on skins to better understand what is happening
        #region Prestigious Rex
        private static void AddTreebotBodyPrestigiousRexSkin()
        {
            // bodyName must exactly match a body prefab name in the catalog. It and skinName are
            // declared outside the try so the catch block can still report them.
            string bodyName = "TreebotBody"; //name of the body you want to clone
            string skinName = "Prestigious Rex";

            // Everything that can fail sits inside this try: a missing prefab, component or
            // renderer, or any field wrapped by TryCatchThrow. A failure skips the append at the
            // end, so the controller never receives a half-built skin.
            try
            {
                // Runs through the Awake hook that BodyCatalogInit installed, so SkinDef's own
                // Awake body is skipped for this object.
                SkinDef skin = ScriptableObject.CreateInstance<SkinDef>(); //create new skin

                // A failure in these lookups reaches the catch without going through
                // TryCatchThrow. Its own message, not a field label, is then what gets logged as
                // the field.
                GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName); //prefab of the body you want to clone
                ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>(); //component that will tell you the model of a body
                // ModelLocator leads from the body prefab to its model transform. The renderers,
                // the skin controller and rootObject all come from that model, not from the body
                // prefab itself.
                GameObject model = modelLocator.modelTransform.gameObject; //get the model

                // The controller's skins array holds the skins offered for this body. It is read
                // for the base skin now, and the new skin is appended to it at the end of the try.
                ModelSkinController skinController = model.GetComponent<ModelSkinController>(); //used to add skins to a body
                // Passing true also returns renderers on inactive children, so the name lookups
                // below can still find parts that start hidden.
                Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true); //get all renderers of a model, including children. this is used later so never forget to add this!

                #region Skin Fields
                // TryCatchThrow tags any exception with "Icon" so the catch can report which field
                // broke. A path missing from the bundle doesn't throw: LoadAsset returns null and
                // the skin simply has no icon.
                TryCatchThrow("Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\PrestigiousSkinpack\\Icons\\Prestigious RexIcon.png")); //add icon to skin and load it from the asset bundle
                skin.name = skinName; //the name of the skin
                // The display text for this token is set in LanguageLoadStrings, so the two
                // strings must stay identical.
                skin.nameToken = "GALLARIA_SKIN_PRESTIGIOUS_REX_NAME"; //change these
                skin.rootObject = model; //model. This is what gets replaced when you equip the skin
                // skins[0] must exist at this point; if the skins array were empty, the index
                // would throw and TryCatchThrow would report it as "Base Skins". The array is read
                // before the new skin is appended, so the base can never be the new skin itself.
                TryCatchThrow("Base Skins", () => skin.baseSkins = new SkinDef[] { skinController.skins[0] }); //This is what skins you want the skin to match. Default skin is always skinController.skins[0] but for some skins, you want to use different models like Loader frog, so i used skinController.skins[1]. This is here so when you use the skin, all your items and stuffs match your skin
                TryCatchThrow("Unlockable Name", () => skin.unlockableDef = null); //FOR MOD DEVELOPERS: UNLOCKING SKINS HAS BEEN REMOVED AS IT HAS BECOME VERY INCONSISTENT AND BUGGED. You should avoid using this field. It will cause issues.
                TryCatchThrow("Game Object Activations", () => skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>()); //This is to activate any objects that you want when using the skin. For example, I used this to change the shoulder armour of certain skins on certain survivors. If you dont use this but use different meshes, the new meshes wont show up since it doesn't reset your armour on it's own
                // Each RendererInfo pairs one named renderer on the model with a material from the
                // bundle. First throws when no renderer has the name. For example, if the model's
                // "TreebotRootMesh" renderer were renamed, the whole array would fail, be reported
                // as "Renderer Infos", and the Rex skin would not be added.
                TryCatchThrow("Renderer Infos", () => skin.rendererInfos = new CharacterModel.RendererInfo[] {
                new CharacterModel.RendererInfo
                {
                    // These bundle paths also appear in ReplaceShaders, which gives the materials
                    // the HGStandard shader, so keep the spellings identical in both places. An
                    // unknown path doesn't throw here; it only leaves defaultMaterial null.
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PrestigiousSkinpack/Prestigious Rex/TreebotBotMesh/matTreebotBotMesh.mat"),
                    defaultShadowCastingMode = ShadowCastingMode.On, //shadows. Most skins have this on
                    ignoreOverlays = false, //allows you to disable overlays such as enemy burning
                    renderer = renderers.First(r => r.name == "TreebotBotMesh") //THIS IS THE MOST IMPORTANT LINE WHEN SETTING A MATERIAL. Renderers are the components that tell the game what you want to look at and they have names. So you want to access the renderer by name. If you dont change the renderer, the material wont show up (obviously)
                },
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PrestigiousSkinpack/Prestigious Rex/TreebotFlowerMesh/matTreebotFlowerMesh.mat"),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                    renderer = renderers.First(r => r.name == "TreebotFlowerMesh")
                },
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PrestigiousSkinpack/Prestigious Rex/TreebotLeafletMesh/matTreebotLeafletMesh.mat"),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                    renderer = renderers.First(r => r.name == "TreebotLeafletMesh")
                },
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PrestigiousSkinpack/Prestigious Rex/TreebotRootMesh/matTreebotRootMesh.mat"),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                    renderer = renderers.First(r => r.name == "TreebotRootMesh")
                },
                });
                // Array.Empty<T> returns a shared, cached zero-length array, so these three
                // assignments allocate nothing and leave the fields empty rather than null.
                TryCatchThrow("Mesh Replacements", () => skin.meshReplacements = Array.Empty<SkinDef.MeshReplacement>()); //avoid using this unless you are necessary. This allows you to replace meshes. For example, if you wanted to change the mesh of Engineer's pet cannon to something, you would use rendererInfo field for that renderer to change the material, but then you would use this field to change the mesh, since a pet cannon has no mesh, only materials.
                TryCatchThrow("Minion Skin Replacements", () => skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>()); //This allows you to change the skin of a summon such as beetles or drones. I suggest reading comments and using an decompiler to better understand this field
                TryCatchThrow("Projectile Ghost Replacements", () => skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>()); //This allows you to change projectiles. Projectiles store every single meshes on them, so you will have to use the decompiler to view the projectile object and make a bunch of mesh replacements
                #endregion

                // Array.Resize allocates a new array one element longer, copies the old entries
                // over and stores it back through ref. For example, a controller with 2 skins gets
                // a 3-element array, and the next line puts the new skin at index 2.
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin; //finally. Add the skin to the list of skins
                // Resize replaced the array object, so the catalog's entry for this body must also
                // be pointed at the new array, or the controller and BodyCatalog.skins would
                // disagree. FindBodyIndex returns a BodyIndex enum, which is cast to int to index
                // the array.
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins; //assigns the modified skin list to the actual game body
            }
            catch (Exception e)
            {
                // skinName and bodyName say which builder failed, since all eleven use the same
                // log text.
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                // When the failure came through TryCatchThrow, Message is the label it was given,
                // such as "Renderer Infos" or "Base Skins".
                InstanceLogger.LogWarning($"Field causing issue: {e.Message}");
                // InnerException is the original error that TryCatchThrow wrapped, with its own
                // type, message and stack trace.
                InstanceLogger.LogError(e.InnerException);
            }
        }
        #endregion
        #region Prestigious MUL-T
        /// <summary>
        /// Same steps as the Rex builder, for ToolbotBody: two renderer infos, base skin 0, and no
        /// mesh, minion or projectile changes.
        /// </summary>
        private static void AddToolbotBodyPrestigiousMULTSkin()
        {
            string bodyName = "ToolbotBody";
            string skinName = "Prestigious MUL-T";

            try
            {
                SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();

                GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                GameObject model = modelLocator.modelTransform.gameObject;

                ModelSkinController skinController = model.GetComponent<ModelSkinController>();
                Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);

                #region Skin Fields
                TryCatchThrow("Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\PrestigiousSkinpack\\Icons\\Prestigious MUL-TIcon.png"));
                skin.name = skinName;
                skin.nameToken = "GALLARIA_SKIN_PRESTIGIOUS_MUL-T_NAME";
                skin.rootObject = model;
                TryCatchThrow("Base Skins", () => skin.baseSkins = new SkinDef[] { skinController.skins[0] });
                TryCatchThrow("Unlockable Name", () => skin.unlockableDef = null);
                TryCatchThrow("Game Object Activations", () => skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>());
                TryCatchThrow("Renderer Infos", () => skin.rendererInfos = new CharacterModel.RendererInfo[] {
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PrestigiousSkinpack/Prestigious MUL-T/RebarMesh/matRebarMesh.mat"),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                    renderer = renderers.First(r => r.name == "RebarMesh")
                },
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PrestigiousSkinpack/Prestigious MUL-T/ToolbotMesh/matToolbotMesh.mat"),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                    renderer = renderers.First(r => r.name == "ToolbotMesh")
                },
                });
                TryCatchThrow("Mesh Replacements", () => skin.meshReplacements = Array.Empty<SkinDef.MeshReplacement>());
                TryCatchThrow("Minion Skin Replacements", () => skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>());
                TryCatchThrow("Projectile Ghost Replacements", () => skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>());
                #endregion

                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                InstanceLogger.LogWarning($"Field causing issue: {e.Message}");
                InstanceLogger.LogError(e.InnerException);
            }
        }
        #endregion
        #region Prestigious Mercenary
        /// <summary>
        /// Follows the Rex pattern for MercBody, with two differences: the base skin is index 1
        /// instead of 0, and a mesh replacement sets the mesh of one renderer to null.
        /// </summary>
        private static void AddMercBodyPrestigiousMercSkin()
        {
            string bodyName = "MercBody";
            string skinName = "Prestigious Merc";

            try
            {
                SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();

                GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                GameObject model = modelLocator.modelTransform.gameObject;

                ModelSkinController skinController = model.GetComponent<ModelSkinController>();
                Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);

                #region Skin Fields
                TryCatchThrow("Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\PrestigiousSkinpack\\Icons\\Prestigious MercIcon.png"));
                skin.name = skinName;
                skin.nameToken = "GALLARIA_SKIN_PRESTIGIOUS_MERC_NAME";
                skin.rootObject = model;
                // Index 1 needs the controller to hold at least two skins already; with only one,
                // the index throws and the skin fails as "Base Skins".
                TryCatchThrow("Base Skins", () => skin.baseSkins = new SkinDef[] { skinController.skins[1] }); //merc has only 2 skins. Default which overrides shoulder pauldrons with no pauldrons and airborne merc, which doesn't have swords so we need to use the default skin. That way the shoulders actually change back when unequipping. Try using the airborne merc to see what i mean
                TryCatchThrow("Unlockable Name", () => skin.unlockableDef = null);
                TryCatchThrow("Game Object Activations", () => skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>());
                TryCatchThrow("Renderer Infos", () => skin.rendererInfos = new CharacterModel.RendererInfo[] {
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PrestigiousSkinpack/Prestigious Merc/MercMesh/matMercMesh.mat"),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                    renderer = renderers.First(r => r.name == "MercMesh")
                },
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PrestigiousSkinpack/Prestigious Merc/MercSwordMesh/matMercSwordMesh.mat"),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                    renderer = renderers.First(r => r.name == "MercSwordMesh")
                },
                });
                // This is the only builder that puts an entry into meshReplacements; every other
                // one assigns an empty array.
                TryCatchThrow("Mesh Replacements", () => skin.meshReplacements = new SkinDef.MeshReplacement[]
                {
                new SkinDef.MeshReplacement
                {
                    // The renderer here is chosen by its position in the renderers array, not by
                    // name as in the renderer infos. It is whichever renderer
                    // GetComponentsInChildren lists first, so a change to the model's hierarchy
                    // changes which renderer gets the null mesh.
                    mesh = null, //some skins have 2 meshes such as MUL-T, but merc doesnt. So i just use null to hide the original mesh. This chose which mesh to hide
                    renderer = renderers[0]
                }
                });
                TryCatchThrow("Minion Skin Replacements", () => skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>());
                TryCatchThrow("Projectile Ghost Replacements", () => skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>());
                #endregion

                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                InstanceLogger.LogWarning($"Field causing issue: {e.Message}");
                InstanceLogger.LogError(e.InnerException);
            }
        }
        #endregion
        #region Prestigious Huntress
        /// <summary>
        /// Same pattern for HuntressBody, with four renderer infos including the bow string, and
        /// base skin 0.
        /// </summary>
        private static void AddHuntressBodyPrestigiousHuntressSkin()
        {
            string bodyName = "HuntressBody";
            string skinName = "Prestigious Huntress";

            try
            {
                SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();

                GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                GameObject model = modelLocator.modelTransform.gameObject;

                ModelSkinController skinController = model.GetComponent<ModelSkinController>();
                Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);

                #region Skin Fields
                TryCatchThrow("Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\PrestigiousSkinpack\\Icons\\Prestigious HuntressIcon.png"));
                skin.name = skinName;
                skin.nameToken = "GALLARIA_SKIN_PRESTIGIOUS_HUNTRESS_NAME";
                skin.rootObject = model;
                TryCatchThrow("Base Skins", () => skin.baseSkins = new SkinDef[] { skinController.skins[0] });
                TryCatchThrow("Unlockable Name", () => skin.unlockableDef = null);
                TryCatchThrow("Game Object Activations", () => skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>());
                TryCatchThrow("Renderer Infos", () => skin.rendererInfos = new CharacterModel.RendererInfo[] {
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PrestigiousSkinpack/Prestigious Huntress/BowMesh/matBowMesh.mat"),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                    renderer = renderers.First(r => r.name == "BowMesh")
                },
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PrestigiousSkinpack/Prestigious Huntress/BowString/matBowString.mat"),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                    renderer = renderers.First(r => r.name == "BowString")
                },
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PrestigiousSkinpack/Prestigious Huntress/HuntressMesh/matHuntressMesh.mat"),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                    renderer = renderers.First(r => r.name == "HuntressMesh")
                },
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PrestigiousSkinpack/Prestigious Huntress/HuntressScarfMesh/matHuntressScarfMesh.mat"),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                    renderer = renderers.First(r => r.name == "HuntressScarfMesh")
                },
                });
                TryCatchThrow("Mesh Replacements", () => skin.meshReplacements = Array.Empty<SkinDef.MeshReplacement>());
                TryCatchThrow("Minion Skin Replacements", () => skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>());
                TryCatchThrow("Projectile Ghost Replacements", () => skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>());
                #endregion

                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                InstanceLogger.LogWarning($"Field causing issue: {e.Message}");
                InstanceLogger.LogError(e.InnerException);
            }
        }
        #endregion
        #region Prestigious Commando
        /// <summary>
        /// Builds the Commando skin from three renderers. "GunMesh" and "GunMesh.001" are separate
        /// renderers on the model, each matched by its exact name including the dot.
        /// </summary>
        private static void AddCommandoBodyPrestigiousCommandoSkin()
        {
            string bodyName = "CommandoBody";
            string skinName = "Prestigious Commando";

            try
            {
                SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();

                GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                GameObject model = modelLocator.modelTransform.gameObject;

                ModelSkinController skinController = model.GetComponent<ModelSkinController>();
                Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);

                #region Skin Fields
                TryCatchThrow("Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\PrestigiousSkinpack\\Icons\\Prestigious CommandoIcon.png"));
                skin.name = skinName;
                skin.nameToken = "GALLARIA_SKIN_PRESTIGIOUS_COMMANDO_NAME";
                skin.rootObject = model;
                TryCatchThrow("Base Skins", () => skin.baseSkins = new SkinDef[] { skinController.skins[1] }); //Dont use skin 0, it makes details like pauldrons go back to original. Uses neo instead
                TryCatchThrow("Unlockable Name", () => skin.unlockableDef = null);
                TryCatchThrow("Game Object Activations", () => skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>());
                TryCatchThrow("Renderer Infos", () => skin.rendererInfos = new CharacterModel.RendererInfo[] {
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PrestigiousSkinpack/Prestigious Commando/CommandoMesh/matCommandoMesh.mat"),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                    renderer = renderers.First(r => r.name == "CommandoMesh")
                },
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PrestigiousSkinpack/Prestigious Commando/GunMesh/matGunMesh.mat"),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                    renderer = renderers.First(r => r.name == "GunMesh")
                },
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PrestigiousSkinpack/Prestigious Commando/GunMesh.001/matGunMesh.001.mat"),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                    renderer = renderers.First(r => r.name == "GunMesh.001")
                },
                });
                TryCatchThrow("Mesh Replacements", () => skin.meshReplacements = Array.Empty<SkinDef.MeshReplacement>());
                TryCatchThrow("Minion Skin Replacements", () => skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>());
                TryCatchThrow("Projectile Ghost Replacements", () => skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>());
                #endregion

                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                InstanceLogger.LogWarning($"Field causing issue: {e.Message}");
                InstanceLogger.LogError(e.InnerException);
            }
        }
        #endregion
        #region Prestigious Captain
        /// <summary>
        /// Has the largest renderer set of all the builders: seven renderer infos. Each must find
        /// its renderer by name, or the whole skin is dropped.
        /// </summary>
        private static void AddCaptainBodyPrestigiousCaptainSkin()
        {
            string bodyName = "CaptainBody";
            string skinName = "Prestigious Captain";

            try
            {
                SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();

                GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                GameObject model = modelLocator.modelTransform.gameObject;

                ModelSkinController skinController = model.GetComponent<ModelSkinController>();
                Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);

                #region Skin Fields
                TryCatchThrow("Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\PrestigiousSkinpack\\Icons\\Prestigious CaptainIcon.png"));
                skin.name = skinName;
                skin.nameToken = "GALLARIA_SKIN_PRESTIGIOUS_CAPTAIN_NAME";
                skin.rootObject = model;
                TryCatchThrow("Base Skins", () => skin.baseSkins = new SkinDef[] { skinController.skins[0] }); 
                TryCatchThrow("Unlockable Name", () => skin.unlockableDef = null);
                TryCatchThrow("Game Object Activations", () => skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>());
                TryCatchThrow("Renderer Infos", () => skin.rendererInfos = new CharacterModel.RendererInfo[] {
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PrestigiousSkinpack/Prestigious Captain/Captain/matCaptain.mat"),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                    renderer = renderers.First(r => r.name == "Captain")
                },
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PrestigiousSkinpack/Prestigious Captain/CaptainChestArmor/matCaptainChestArmor.mat"),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                    renderer = renderers.First(r => r.name == "CaptainChestArmor")
                },
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PrestigiousSkinpack/Prestigious Captain/CaptainCoat/matCaptainCoat.mat"),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                    renderer = renderers.First(r => r.name == "CaptainCoat")
                },
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PrestigiousSkinpack/Prestigious Captain/CaptainGunArm/matCaptainGunArm.mat"),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                    renderer = renderers.First(r => r.name == "CaptainGunArm")
                },
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PrestigiousSkinpack/Prestigious Captain/CaptainHat/matCaptainHat.mat"),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                    renderer = renderers.First(r => r.name == "CaptainHat")
                },
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PrestigiousSkinpack/Prestigious Captain/CaptainHead/matCaptainHead.mat"),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                    renderer = renderers.First(r => r.name == "CaptainHead")
                },
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PrestigiousSkinpack/Prestigious Captain/CaptainUndercoat/matCaptainUndercoat.mat"),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                    renderer = renderers.First(r => r.name == "CaptainUndercoat")
                },
                });
                TryCatchThrow("Mesh Replacements", () => skin.meshReplacements = Array.Empty<SkinDef.MeshReplacement>());
                TryCatchThrow("Minion Skin Replacements", () => skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>());
                TryCatchThrow("Projectile Ghost Replacements", () => skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>());
                #endregion

                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                InstanceLogger.LogWarning($"Field causing issue: {e.Message}");
                InstanceLogger.LogError(e.InnerException);
            }
        }
        #endregion
        #region Prestigious Artificer
        /// <summary>
        /// MageBody's skin: cape and body renderers, with base skin 0.
        /// </summary>
        private static void AddMageBodyPrestigiousArtificerSkin()
        {
            string bodyName = "MageBody";
            string skinName = "Prestigious Artificer";

            try
            {
                SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();

                GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                GameObject model = modelLocator.modelTransform.gameObject;

                ModelSkinController skinController = model.GetComponent<ModelSkinController>();
                Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);

                #region Skin Fields
                TryCatchThrow("Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\PrestigiousSkinpack\\Icons\\Prestigious ArtificerIcon.png"));
                skin.name = skinName;
                skin.nameToken = "GALLARIA_SKIN_PRESTIGIOUS_ARTIFICER_NAME";
                skin.rootObject = model;
                TryCatchThrow("Base Skins", () => skin.baseSkins = new SkinDef[] { skinController.skins[0] });
                TryCatchThrow("Unlockable Name", () => skin.unlockableDef = null);
                TryCatchThrow("Game Object Activations", () => skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>());
                TryCatchThrow("Renderer Infos", () => skin.rendererInfos = new CharacterModel.RendererInfo[] {
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PrestigiousSkinpack/Prestigious Artificer/MageCapeMesh/matMageCapeMesh.mat"),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                    renderer = renderers.First(r => r.name == "MageCapeMesh")
                },
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PrestigiousSkinpack/Prestigious Artificer/MageMesh/matMageMesh.mat"),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                    renderer = renderers.First(r => r.name == "MageMesh")
                },
                });
                TryCatchThrow("Mesh Replacements", () => skin.meshReplacements = Array.Empty<SkinDef.MeshReplacement>());
                TryCatchThrow("Minion Skin Replacements", () => skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>());
                TryCatchThrow("Projectile Ghost Replacements", () => skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>());
                #endregion

                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                InstanceLogger.LogWarning($"Field causing issue: {e.Message}");
                InstanceLogger.LogError(e.InnerException);
            }
        }
        #endregion
        #region Prestigious Acrid
        /// <summary>
        /// CrocoBody's skin, which sets a material on the "Goo" renderer as well as on the body and
        /// spine.
        /// </summary>
        private static void AddCrocoBodyPrestigiousAcridSkin()
        {
            string bodyName = "CrocoBody";
            string skinName = "Prestigious Acrid";

            try
            {
                SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();

                GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                GameObject model = modelLocator.modelTransform.gameObject;

                ModelSkinController skinController = model.GetComponent<ModelSkinController>();
                Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);

                #region Skin Fields
                TryCatchThrow("Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\PrestigiousSkinpack\\Icons\\Prestigious AcridIcon.png"));
                skin.name = skinName;
                skin.nameToken = "GALLARIA_SKIN_PRESTIGIOUS_ACRID_NAME";
                skin.rootObject = model;
                TryCatchThrow("Base Skins", () => skin.baseSkins = new SkinDef[] { skinController.skins[0] });
                TryCatchThrow("Unlockable Name", () => skin.unlockableDef = null);
                TryCatchThrow("Game Object Activations", () => skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>());
                TryCatchThrow("Renderer Infos", () => skin.rendererInfos = new CharacterModel.RendererInfo[] {
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PrestigiousSkinpack/Prestigious Acrid/CrocoMesh/matCrocoMesh.mat"),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                    renderer = renderers.First(r => r.name == "CrocoMesh")
                },
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PrestigiousSkinpack/Prestigious Acrid/CrocoSpineMesh/matCrocoSpineMesh.mat"),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                    renderer = renderers.First(r => r.name == "CrocoSpineMesh")
                },
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PrestigiousSkinpack/Prestigious Acrid/Goo/matGoo.mat"),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                    renderer = renderers.First(r => r.name == "Goo")
                },
                });
                TryCatchThrow("Mesh Replacements", () => skin.meshReplacements = Array.Empty<SkinDef.MeshReplacement>());
                TryCatchThrow("Minion Skin Replacements", () => skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>());
                TryCatchThrow("Projectile Ghost Replacements", () => skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>());
                #endregion

                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                InstanceLogger.LogWarning($"Field causing issue: {e.Message}");
                InstanceLogger.LogError(e.InnerException);
            }
        }
        #endregion
        #region Prestigious Engi Turret
        /// <summary>
        /// Builds the turret skin that the Engi skin later uses as its minion replacement, so it
        /// must be in the catalog before AddEngiBodyPrestigiousEngiSkin runs. Unlike the other
        /// builders, it sets no base skin.
        /// </summary>
        private static void AddEngiTurretBodyPrestigiousEngiTurretSkin()
        {
            string bodyName = "EngiTurretBody";
            // The Engi builder finds this skin by comparing SkinDef.name with this exact string.
            // Renaming it here breaks that lookup unless both places change together.
            string skinName = "Prestigious Engi Turret";

            try
            {
                SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();

                GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                GameObject model = modelLocator.modelTransform.gameObject;

                ModelSkinController skinController = model.GetComponent<ModelSkinController>();
                Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);

                #region Skin Fields
                TryCatchThrow("Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\PrestigiousSkinpack\\Icons\\Prestigious Engi TurretIcon.png"));
                skin.name = skinName;
                skin.nameToken = "GALLARIA_SKIN_PRESTIGIOUS_ENGI_TURRET_NAME";
                skin.rootObject = model;
                TryCatchThrow("Base Skins", () => skin.baseSkins = Array.Empty<SkinDef>()); //Engi turret has no base skins
                TryCatchThrow("Unlockable Name", () => skin.unlockableDef = null);
                TryCatchThrow("Game Object Activations", () => skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>());
                TryCatchThrow("Renderer Infos", () => skin.rendererInfos = new CharacterModel.RendererInfo[] {
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PrestigiousSkinpack/Prestigious Engi Turret/EngiTurretMesh/matEngiTurretMesh.mat"),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                    renderer = renderers.First(r => r.name == "EngiTurretMesh")
                },
                });
                TryCatchThrow("Mesh Replacements", () => skin.meshReplacements = Array.Empty<SkinDef.MeshReplacement>());
                TryCatchThrow("Minion Skin Replacements", () => skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>());
                TryCatchThrow("Projectile Ghost Replacements", () => skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>());
                #endregion

                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                // Writing the new array into BodyCatalog.skins, which GetBodySkins reads, is what
                // lets the Engi builder find this skin.
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                InstanceLogger.LogWarning($"Field causing issue: {e.Message}");
                InstanceLogger.LogError(e.InnerException);
            }
        }
        #endregion
        #region Prestigious Loader
        /// <summary>
        /// LoaderBody's skin: one mech renderer and two pilot renderers, with base skin 0.
        /// </summary>
        private static void AddLoaderBodyPrestigiousLoaderSkin()
        {
            string bodyName = "LoaderBody";
            string skinName = "Prestigious Loader";

            try
            {
                SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();

                GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                GameObject model = modelLocator.modelTransform.gameObject;

                ModelSkinController skinController = model.GetComponent<ModelSkinController>();
                Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);

                #region Skin Fields
                TryCatchThrow("Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\PrestigiousSkinpack\\Icons\\Prestigious LoaderIcon.png"));
                skin.name = skinName;
                skin.nameToken = "GALLARIA_SKIN_PRESTIGIOUS_LOADER_NAME";
                skin.rootObject = model;
                TryCatchThrow("Base Skins", () => skin.baseSkins = new SkinDef[] { skinController.skins[0] });
                TryCatchThrow("Unlockable Name", () => skin.unlockableDef = null);
                TryCatchThrow("Game Object Activations", () => skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>());
                TryCatchThrow("Renderer Infos", () => skin.rendererInfos = new CharacterModel.RendererInfo[] {
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PrestigiousSkinpack/Prestigious Loader/LoaderMechMesh/matLoaderMechMesh.mat"),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                    renderer = renderers.First(r => r.name == "LoaderMechMesh")
                },
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PrestigiousSkinpack/Prestigious Loader/PilotFemaleFoldedOverJumpsuit/matPilotFemaleFoldedOverJumpsuit.mat"),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                    renderer = renderers.First(r => r.name == "PilotFemaleFoldedOverJumpsuit")
                },
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PrestigiousSkinpack/Prestigious Loader/PilotFemaleMesh/matPilotFemaleMesh.mat"),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                    renderer = renderers.First(r => r.name == "PilotFemaleMesh")
                },
                });
                TryCatchThrow("Mesh Replacements", () => skin.meshReplacements = Array.Empty<SkinDef.MeshReplacement>());
                TryCatchThrow("Minion Skin Replacements", () => skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>());
                TryCatchThrow("Projectile Ghost Replacements", () => skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>());
                #endregion

                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                InstanceLogger.LogWarning($"Field causing issue: {e.Message}");
                InstanceLogger.LogError(e.InnerException);
            }
        }
        #endregion
        #region Prestigious Engi
        /// <summary>
        /// Engi skin with a single renderer info and the only non-empty minion replacement in this
        /// class. That replacement ties the engineer's turrets to the turret skin built just
        /// before.
        /// </summary>
        private static void AddEngiBodyPrestigiousEngiSkin()
        {
            string bodyName = "EngiBody";
            string skinName = "Prestigious Engi";

            try
            {
                SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();

                GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                GameObject model = modelLocator.modelTransform.gameObject;

                ModelSkinController skinController = model.GetComponent<ModelSkinController>();
                Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);

                #region Skin Fields
                TryCatchThrow("Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\PrestigiousSkinpack\\Icons\\Prestigious EngiIcon.png"));
                skin.name = skinName;
                skin.nameToken = "GALLARIA_SKIN_PRESTIGIOUS_ENGI_NAME";
                skin.rootObject = model;
                // Base skin index 1, so EngiBody's controller must already hold two skins when
                // this runs.
                TryCatchThrow("Base Skins", () => skin.baseSkins = new SkinDef[] { skinController.skins[1] });
                TryCatchThrow("Unlockable Name", () => skin.unlockableDef = null);
                TryCatchThrow("Game Object Activations", () => skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>());
                TryCatchThrow("Renderer Infos", () => skin.rendererInfos = new CharacterModel.RendererInfo[] {
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PrestigiousSkinpack/Prestigious Engi/EngiMesh/matEngiMesh.mat"),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false,
                    renderer = renderers.First(r => r.name == "EngiMesh")
                },
                });
                TryCatchThrow("Mesh Replacements", () => skin.meshReplacements = Array.Empty<SkinDef.MeshReplacement>());
                // The lookup runs inside TryCatchThrow. If the turret skin is missing because its
                // builder failed, First throws, the error is labelled "Minion Skin Replacements",
                // and the Engi skin is not added either.
                TryCatchThrow("Minion Skin Replacements", () => skin.minionSkinReplacements = new SkinDef.MinionSkinReplacement[]
                {
                new SkinDef.MinionSkinReplacement
                {
                    // Both minionBodyPrefab and the body index passed to GetBodySkins come from
                    // the name "EngiTurretBody", the same body the turret builder changed.
                    minionBodyPrefab = BodyCatalog.FindBodyPrefab("EngiTurretBody"),
                    minionSkin = BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex("EngiTurretBody")).First(s => s.name == "Prestigious Engi Turret") //This replaces the minion skin for this skin
                }
                }); //this is used to change the minion's skin. You will need to make another skin for that minion if this doesn't work. For example, to change beetle to match you can just use the default beetle and no need to add a beetle skin but for something like the engi turret or gunner drone, you will need to make a prestigious engi turret and gunner drone skin, and this uses the prestigious engi turret skin
                TryCatchThrow("Projectile Ghost Replacements", () => skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>());
                #endregion

                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                InstanceLogger.LogWarning($"Field causing issue: {e.Message}");
                InstanceLogger.LogError(e.InnerException);
            }
        }
        #endregion

        /// <summary>
        /// Runs action, and on failure rethrows a new Exception whose Message is the label and
        /// whose InnerException is the original. This lets the builders' catch blocks log the field
        /// name apart from the cause. Because it rethrows, the first field that fails ends the
        /// whole builder, and later fields are never attempted.
        /// </summary>
        private static void TryCatchThrow(string message, Action action)
        {
            try
            {
                // The null-conditional invoke skips a null delegate instead of throwing, so a null
                // action does nothing.
                action?.Invoke();
            }
            catch (Exception e)
            {
                // Wrapping keeps the original exception as InnerException, so its type and stack
                // trace still reach the log through the builders' catch.
                throw new Exception(message, e);
            }
        }
    }
}
