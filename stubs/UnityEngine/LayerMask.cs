// Stand-in for UnityEngine.LayerMask: layer bit masks and the project's fixed table of layer names.
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        // Unity's built-in layers plus the ones the game's scripts name.
        static readonly string[] s_names = new string[32];

        static LayerMask()
        {
            s_names[0] = "Default"; s_names[1] = "TransparentFX"; s_names[2] = "Ignore Raycast";
            s_names[4] = "Water"; s_names[5] = "UI";
            s_names[8] = "Player"; s_names[9] = "Floor"; s_names[10] = "Slime"; s_names[11] = "HazardNoKill";
        }

        int m_mask;

        public static implicit operator int(LayerMask m) => m.m_mask;
        public static implicit operator LayerMask(int i) => new LayerMask { m_mask = i };

        public static int NameToLayer(string layerName) => Array.IndexOf(s_names, layerName);
        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? s_names[layer] ?? "" : "";
    }
}
