// Stand-in for MonoMod's HookEndpointManager: hands each hook on to Harmony. Hooks have the form
// (orig, self) of a method without arguments; hooks on one method chain, the last added outermost.
using System;
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;

namespace MonoMod.RuntimeDetour.HookGen
{
    public static class HookEndpointManager
    {
        private static readonly Harmony harmony = new Harmony("MonoMod.RuntimeDetour.HookGen");
        private static readonly Dictionary<MethodBase, List<Delegate>> hooks = new Dictionary<MethodBase, List<Delegate>>();
        [ThreadStatic]
        private static MethodBase runningOriginal;

        public static void Add(MethodBase method, Delegate hookDelegate)
        {
            if (!hooks.TryGetValue(method, out List<Delegate> chain))
            {
                chain = hooks[method] = new List<Delegate>();
                harmony.Patch(method, new HarmonyMethod(typeof(HookEndpointManager).GetMethod(nameof(Prefix), BindingFlags.NonPublic | BindingFlags.Static)));
            }
            chain.Add(hookDelegate);
        }

        // Takes away the hook equal to the given delegate.
        public static void Remove(MethodBase method, Delegate hookDelegate)
        {
            if (hooks.TryGetValue(method, out List<Delegate> chain))
            {
                chain.Remove(hookDelegate);
            }
        }

        // Runs the hooks in place of the method; the method's own body runs when the innermost
        // hook calls orig, and at once when no hook is left.
        private static bool Prefix(MethodBase __originalMethod, object __instance)
        {
            List<Delegate> chain = hooks[__originalMethod];
            if (runningOriginal == __originalMethod || chain.Count == 0)
            {
                runningOriginal = null;
                return true;
            }
            Run(__originalMethod, chain.ToArray(), chain.Count - 1, __instance);
            return false;
        }

        private static void Run(MethodBase method, Delegate[] chain, int level, object self)
        {
            if (level < 0)
            {
                runningOriginal = method;
                method.Invoke(self, null);
                return;
            }
            Type selfType = chain[level].GetType().GetGenericArguments()[1];
            object orig = typeof(HookEndpointManager).GetMethod(nameof(Orig), BindingFlags.NonPublic | BindingFlags.Static)
                .MakeGenericMethod(selfType).Invoke(null, new object[] { method, chain, level - 1 });
            chain[level].DynamicInvoke(orig, self);
        }

        private static Action<T> Orig<T>(MethodBase method, Delegate[] chain, int level)
        {
            return self => Run(method, chain, level, self);
        }
    }
}
