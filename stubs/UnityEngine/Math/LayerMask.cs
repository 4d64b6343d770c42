// Stand-in for UnityEngine's LayerMask (layer bits over a fixed table of the layer names the games use).
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    [Serializable, JsonConverter(typeof(LayerMaskJson))]
    public struct LayerMask
    {
        /// <summary>
        /// Layer names come from this fixed table, while Unity reads them from the project's layer
        /// settings, so renaming a layer there changes nothing here; unnamed slots hold empty
        /// strings.
        /// </summary>
        static readonly string[] Names = {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Collision_Field", "Collision_Wall", "Collision_bullet", "Hit", "WheelStop", "Characters", "Pc0", "Pc1",
            "Pc2", "Pc3", "Enemy", "Field", "ActionTarget", "Contactable", "CameraOverlapCollision", "UI 3D",
            "", "", "", "", "", "", "", "" };
        int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask m) => m.m_Mask;
        public static implicit operator LayerMask(int v) => new LayerMask { m_Mask = v };
        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? Names[layer] : "";
        public static int NameToLayer(string name) => string.IsNullOrEmpty(name) ? -1 : Array.IndexOf(Names, name);
        public static int GetMask(params string[] names)
        {
            int m = 0;
            foreach (string n in names) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }

    // A mask is written as its number; it reads a number or an object holding one (e.g. {"m_Bits": 256}).
    class LayerMaskJson : JsonConverter<LayerMask>
    {
        public override void WriteJson(JsonWriter w, LayerMask v, JsonSerializer s) => w.WriteValue(v.value);
        public override LayerMask ReadJson(JsonReader r, Type t, LayerMask e, bool has, JsonSerializer s)
        {
            JToken j = JToken.Load(r);
            if (j is JObject o) foreach (var p in o.Properties()) if (p.Value.Type == JTokenType.Integer) return (int)p.Value;
            return j.Type == JTokenType.Integer ? (int)j : 0;
        }
    }
}
