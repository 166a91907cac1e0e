// Stand-in for UnityEngine's Material and Shader: a shader plus named colors and textures.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, Color> mColors = new Dictionary<string, Color>();
        readonly Dictionary<string, Texture> mTextures = new Dictionary<string, Texture>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        /// <summary>A copy of source: its shader, name, colors and textures.</summary>
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            mColors = new Dictionary<string, Color>(source.mColors);
            mTextures = new Dictionary<string, Texture>(source.mTextures);
        }

        public Shader shader { get; set; }

        /// <summary>The "_Color" property; white until set.</summary>
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        /// <summary>The "_MainTex" property.</summary>
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        Color GetColor(string name)
        {
            Color value;
            return mColors.TryGetValue(name, out value) ? value : Color.white;
        }

        public void SetColor(string name, Color value) { mColors[name] = value; }

        public Texture GetTexture(string name)
        {
            Texture value;
            return mTextures.TryGetValue(name, out value) ? value : null;
        }

        public void SetTexture(string name, Texture value) { mTextures[name] = value; }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> msShaders = new Dictionary<string, Shader>();

        /// <summary>The shader of that name, the same object on every call.</summary>
        public static Shader Find(string name)
        {
            Shader shader;
            if (!msShaders.TryGetValue(name, out shader))
            {
                shader = new Shader();
                shader.name = name;
                msShaders[name] = shader;
            }
            return shader;
        }
    }
}
