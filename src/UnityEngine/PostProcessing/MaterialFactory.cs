/*
 * Caches one Material per shader name. The first Get for a name builds it from Shader.Find, and
 * later calls return that same instance. Dispose destroys every cached material and empties the
 * cache.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine.PostProcessing
{
    public sealed class MaterialFactory : IDisposable
    {
        Dictionary<string, Material> m_Materials;

        public MaterialFactory()
        {
            m_Materials = new Dictionary<string, Material>();
        }

        public Material Get(string shaderName)
        {
            Material material;

            if (!m_Materials.TryGetValue(shaderName, out material))
            {
                var shader = Shader.Find(shaderName);

                // An unknown shader name throws rather than returning null, and nothing is cached
                // for it.
                if (shader == null)
                    throw new ArgumentException(string.Format("Shader not found ({0})", shaderName));

                // The name keeps only the text after the last "/": "Hidden/Post FX/Bloom" becomes
                // "PostFX - Bloom". A name without "/" is kept whole, since -1 + 1 gives index 0.
                // DontSave keeps the material out of saved scenes, which is why Dispose has to
                // destroy it.
                material = new Material(shader)
                {
                    name = string.Format("PostFX - {0}", shaderName.Substring(shaderName.LastIndexOf("/") + 1)),
                    hideFlags = HideFlags.DontSave
                };

                m_Materials.Add(shaderName, material);
            }

            return material;
        }

        public void Dispose()
        {
            // Clean up regular materials

            foreach (var kvp in m_Materials)
            {
                var material = kvp.Value;
                GraphicsUtils.Destroy(material);
            }

            // After clearing, a later Get builds a fresh material instead of returning a destroyed
            // one.
            m_Materials.Clear();
        }
    }
}
