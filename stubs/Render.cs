/*
 * Stand-ins for what Unity draws and plays: audio, particles, materials, text meshes, cameras,
 * canvas, UI (Text, Image, Button.onClick, Slider, InputField) and the standard image effects.
 * They keep their values, count plays and emits, and do nothing else.
 */
using UnityEngine.Events;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public int plays;
        public void Play() => plays++;
    }

    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency = 5000;
    }

    public class ParticleSystem : Component
    {
        public int emitted;
        public void Emit(int count) => emitted += count;
    }

    public class Material
    {
        public string name = "";
        public Color color = Color.white;
        Color tint;

        public void SetColor(string property, Color value) { if (property == "_Color") color = value; else tint = value; }
        public Color GetColor(string property) => property == "_Color" ? color : tint;
    }

    public class Renderer : Behaviour
    {
        public Material[] materials = { new Material() };
        public Material material { get => materials[0]; set => materials[0] = value; }
    }

    public class MeshRenderer : Renderer { }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class Camera : Behaviour
    {
        public float farClipPlane = 1000;

        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
    }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }

    public class Sprite : Object { }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        UnityAction listeners;
        public void AddListener(UnityAction call) => listeners += call;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Slider : Behaviour
    {
        public float value;
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }
}

namespace UnityStandardAssets.ImageEffects
{
    public class Antialiasing : UnityEngine.Behaviour { }
    public class Tonemapping : UnityEngine.Behaviour { }
    public class ScreenOverlay : UnityEngine.Behaviour { }
}
