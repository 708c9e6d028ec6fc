// Stand-in for TNet's RCC attribute and UnityTools (Tasharen Networking): [RCC] marks a remote creation call (nothing
// calls it here, as no objects arrive over the network); UnityTools.Instantiate copies a prefab as Object.Instantiate does.
using System;
using UnityEngine;

namespace TNet
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RCC : Attribute { }

    public static class UnityTools
    {
        public static GameObject Instantiate(GameObject prefab)
        {
            if (prefab == null) return null;
            return UnityEngine.Object.Instantiate(prefab);
        }
    }
}
