// Stand-in for Unity's UnityEngine.LayerMask: a 32-bit layer mask with implicit int conversions, and a fixed layer
// table in place of the project's tag manager settings (Unity's built-ins plus the layer names the game's code uses;
// IVDefine.Layer's numbers 8, 9, 10 kept). NameToLayer matches exactly first, then ignoring case.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        static readonly string[] s_Layers = BuildTable();

        static string[] BuildTable()
        {
            var t = new string[32];
            t[0] = "Default";
            t[1] = "TransparentFX";
            t[2] = "Ignore Raycast";
            t[4] = "Water";
            t[5] = "UI";
            t[6] = "Onemesh";
            t[7] = "OB";
            t[8] = "Monster";
            t[9] = "Ground";
            t[10] = "Block";
            t[11] = "Ball";
            t[12] = "Hole";
            t[13] = "Green";
            t[14] = "OBmesh";
            t[15] = "Collisionmesh";
            t[16] = "CourseMesh";
            t[17] = "Terrain";
            return t;
        }

        int m_Mask;

        public static implicit operator int(LayerMask mask) => mask.m_Mask;

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            for (int i = 0; i < s_Layers.Length; i++)
                if (s_Layers[i] == layerName) return i;
            // The authored layer table is absent and the game's code spells one name two ways
            // ("OBMesh"/"OBmesh"), so a case-insensitive match is accepted next.
            for (int i = 0; i < s_Layers.Length; i++)
                if (s_Layers[i] != null && string.Equals(s_Layers[i], layerName, StringComparison.OrdinalIgnoreCase)) return i;
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null) throw new ArgumentNullException(nameof(layerNames));
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
