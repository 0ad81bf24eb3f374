// Starts the plugin as the mod loader does, then plays the game's start-up and prints each
// body's skins.
using RoR2;
using System;
using System.Collections.Generic;
using System.Linq;

public static class Program
{
    public static void Main()
    {
        // The plugin starts before the catalog is made available, so its skin building waits among
        // the catalog's callbacks until MakeAvailable runs them on the next line.
        Host.StartPlugin(Host.MakeBodies());
        BodyCatalog.availability.MakeAvailable();
        Language english = new Language(new Dictionary<string, string> { ["COMMANDO_BODY_NAME"] = "Commando" });
        // Lookups come after LoadStrings so that the table holds what was set during loading. A
        // token the table lacks comes back unchanged.
        english.LoadStrings();

        // A body missing from the catalog gets index -1 and so an empty skin list rather than an
        // error.
        foreach ((string name, int _, string[] _) in Host.Bodies)
        {
            Console.WriteLine(name);
            foreach (SkinDef skin in BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex(name)))
            {
                // Host's game skins set only name and rootObject, so a missing nameToken marks
                // them and they print by name alone.
                if (skin.nameToken == null)
                {
                    Console.WriteLine($"  {skin.name}");
                    continue;
                }
                Console.WriteLine($"  {skin.name}: \"{english.GetLocalizedStringByToken(skin.nameToken)}\", base skin: {string.Join(", ", skin.baseSkins.Select(s => s.name))}");
                foreach (CharacterModel.RendererInfo info in skin.rendererInfos)
                {
                    // The ?. leaves the parentheses empty for a material without a shader.
                    Console.WriteLine($"    {info.renderer.name}: {info.defaultMaterial.name} ({info.defaultMaterial.shader?.name})");
                }
                foreach (SkinDef.MeshReplacement replacement in skin.meshReplacements)
                {
                    // A replacement with a null mesh prints "none".
                    Console.WriteLine($"    mesh on {replacement.renderer.name}: {replacement.mesh?.name ?? "none"}");
                }
                foreach (SkinDef.MinionSkinReplacement replacement in skin.minionSkinReplacements)
                {
                    Console.WriteLine($"    minion {replacement.minionBodyPrefab.name}: {replacement.minionSkin.name}");
                }
            }
        }
    }
}
