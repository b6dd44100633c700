// Stand-in for Unity's asset types: blank placeholders for art (no pixels, no sound) and text assets.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        internal Sprite() { }
    }

    public sealed class AudioClip : Object
    {
        internal AudioClip() { }
    }

    public class Material : Object
    {
        Color m_Color = Color.white;

        internal Material() { }

        /// <summary>
        /// Only the name and colour are copied here, whereas Unity's copy constructor also takes
        /// the source's shader and all its properties.
        /// </summary>
        public Material(Material source)
        {
            name = source.name;
            m_Color = source.m_Color;
        }

        public Color color { get => m_Color; set => m_Color = value; }
    }

    public sealed class Font : Object
    {
        public Font() { }
    }

    public class RuntimeAnimatorController : Object
    {
        internal RuntimeAnimatorController() { }
    }

    public sealed class Mesh : Object
    {
        readonly Dictionary<int, List<Vector2>> m_UVs = new Dictionary<int, List<Vector2>>();

        public Mesh() { }

        internal Mesh(Mesh source)
        {
            name = source.name;
            foreach (KeyValuePair<int, List<Vector2>> channel in source.m_UVs)
                m_UVs[channel.Key] = new List<Vector2>(channel.Value);
        }

        public void GetUVs(int channel, List<Vector2> uvs)
        {
            uvs.Clear();
            if (m_UVs.TryGetValue(channel, out List<Vector2> stored)) uvs.AddRange(stored);
        }

        public void SetUVs(int channel, List<Vector2> uvs)
        {
            m_UVs[channel] = new List<Vector2>(uvs);
        }
    }

    public class TextAsset : Object
    {
        readonly string m_Text;

        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Text = text ?? ""; }

        public string text => m_Text;

        public override string ToString() => m_Text;
    }
}
