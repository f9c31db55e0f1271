// Stand-in for the Unity engine's assets: blank Sprite, Font, AudioClip, and Material placeholders, and ScriptableObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        public Sprite() { }
    }

    public sealed class Font : Object
    {
        public Font() { }
    }

    public sealed class AudioClip : Object
    {
        public AudioClip() { }
    }

    public class Material : Object
    {
        Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        public Material() { }

        /// <summary>
        /// This copies only name, color, main texture and texture offsets, whereas Unity's copy
        /// takes every shader property of the source.
        /// </summary>
        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            mainTexture = source.mainTexture;
            offsets = new Dictionary<string, Vector2>(source.offsets);
        }

        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }

        public Vector2 GetTextureOffset(string name)
        {
            Vector2 v;
            return offsets.TryGetValue(name, out v) ? v : Vector2.zero;
        }

        public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Messages.Send(so, "Awake");
            Messages.Send(so, "OnEnable");
            return so;
        }
    }
}
