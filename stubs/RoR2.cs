// Stand-in for the game's RoR2 API: the body catalog, skins and languages, with only the members
// that the plugin and its host use.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Rendering;

namespace RoR2
{
    public enum BodyIndex
    {
        None = -1
    }

    public class ResourceAvailability
    {
        private Action onAvailable;

        private bool available;

        // Runs the action at once when available, else when MakeAvailable is called.
        public void CallWhenAvailable(Action callback)
        {
            if (available)
            {
                callback();
            }
            else
            {
                onAvailable += callback;
            }
        }

        public void MakeAvailable()
        {
            available = true;
            Action callbacks = onAvailable;
            onAvailable = null;
            callbacks?.Invoke();
        }
    }

    public static class BodyCatalog
    {
        private static GameObject[] bodyPrefabs = Array.Empty<GameObject>();

        public static ResourceAvailability availability = new ResourceAvailability();

        public static SkinDef[][] skins = Array.Empty<SkinDef[]>();

        // The game's part: gives the catalog its bodies, each with the skins of its model.
        public static void SetBodyPrefabs(GameObject[] newBodyPrefabs)
        {
            bodyPrefabs = newBodyPrefabs;
            skins = new SkinDef[newBodyPrefabs.Length][];
            for (int i = 0; i < newBodyPrefabs.Length; i++)
            {
                GameObject model = newBodyPrefabs[i].GetComponent<ModelLocator>()?.modelTransform?.gameObject;
                skins[i] = model?.GetComponent<ModelSkinController>()?.skins ?? Array.Empty<SkinDef>();
            }
        }

        public static GameObject FindBodyPrefab(string bodyName)
        {
            return Array.Find(bodyPrefabs, prefab => prefab.name == bodyName);
        }

        public static BodyIndex FindBodyIndex(GameObject bodyPrefab)
        {
            return (BodyIndex)Array.IndexOf(bodyPrefabs, bodyPrefab);
        }

        public static BodyIndex FindBodyIndex(string bodyName)
        {
            return FindBodyIndex(FindBodyPrefab(bodyName));
        }

        public static SkinDef[] GetBodySkins(BodyIndex bodyIndex)
        {
            return bodyIndex >= 0 && (int)bodyIndex < skins.Length ? skins[(int)bodyIndex] : Array.Empty<SkinDef>();
        }
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform;
    }

    public class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins = Array.Empty<SkinDef>();
    }

    public class CharacterModel : MonoBehaviour
    {
        public struct RendererInfo
        {
            public Renderer renderer;
            public Material defaultMaterial;
            public ShadowCastingMode defaultShadowCastingMode;
            public bool ignoreOverlays;
        }
    }

    public class UnlockableDef : ScriptableObject
    {
    }

    public class SkinDef : ScriptableObject
    {
        public SkinDef[] baseSkins;
        public Sprite icon;
        public string nameToken;
        public UnlockableDef unlockableDef;
        public GameObject rootObject;
        public CharacterModel.RendererInfo[] rendererInfos;
        public GameObjectActivation[] gameObjectActivations;
        public MeshReplacement[] meshReplacements;
        public ProjectileGhostReplacement[] projectileGhostReplacements;
        public MinionSkinReplacement[] minionSkinReplacements;

        // The game checks a new skin here and logs an error while it has no root object.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Awake()
        {
            if (rootObject == null)
            {
                Debug.LogError($"SkinDef \"{name}\" has no rootObject.");
            }
        }

        public struct GameObjectActivation
        {
        }

        public struct MeshReplacement
        {
            public Renderer renderer;
            public Mesh mesh;
        }

        public struct MinionSkinReplacement
        {
            public GameObject minionBodyPrefab;
            public SkinDef minionSkin;
        }

        public struct ProjectileGhostReplacement
        {
        }
    }

    public class Language
    {
        private readonly Dictionary<string, string> ownStrings;
        private Dictionary<string, string> stringsByToken = new Dictionary<string, string>();

        public Language(Dictionary<string, string> ownStrings)
        {
            this.ownStrings = ownStrings;
        }

        // Reloads the language's own strings, replacing what the table held.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadStrings()
        {
            // This copies the dictionary given to the constructor, whereas the game's Language
            // reads its strings from its language files.
            stringsByToken = new Dictionary<string, string>(ownStrings);
        }

        public void SetStringByToken(string token, string localizedString)
        {
            stringsByToken[token] = localizedString;
        }

        public string GetLocalizedStringByToken(string token)
        {
            return stringsByToken.TryGetValue(token, out string text) ? text : token;
        }
    }
}
