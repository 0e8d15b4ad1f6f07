// Stand-in for UnityEngine.Material and Shader (Unity engine is not here): plain holders of shader properties, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, float> s_GlobalFloats = new Dictionary<string, float>();

        public static void SetGlobalFloat(string name, float value) { s_GlobalFloats[name] = value; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>();

        public Material() { }

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            foreach (var p in source.m_Properties)
                m_Properties[p.Key] = p.Value;
        }

        public Shader shader { get; set; }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        T Get<T>(string name) { return m_Properties.TryGetValue(name, out object v) && v is T t ? t : default; }

        public void SetColor(string name, Color value) { m_Properties[name] = value; }
        public Color GetColor(string name) { return Get<Color>(name); }
        public void SetFloat(string name, float value) { m_Properties[name] = value; }
        public float GetFloat(string name) { return Get<float>(name); }
        public void SetVector(string name, Color value) { m_Properties[name] = value; }
        public void SetTexture(string name, Texture value) { m_Properties[name] = value; }
    }
}
