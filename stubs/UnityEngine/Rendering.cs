/*
 * Stands in for the Unity engine: cameras, renderers, materials, textures, sprites, particle
 * systems and canvases. Nothing is drawn (there is no screen); each keeps its state.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] RenderTexture m_TargetTexture;
        int m_renderCount;

        // The enabled camera tagged MainCamera, else the first enabled camera.
        public static Camera main
        {
            // Unlike Unity, which gives null when no enabled camera is tagged MainCamera, this
            // falls back to the first enabled camera.
            get
            {
                Camera first = null;
                foreach (GameObject go in Engine.s_objects)
                {
                    Camera camera = go.GetComponent<Camera>();
                    if (camera != null && camera.isActiveAndEnabled && Engine.CanRun(go))
                    {
                        if (go.CompareTag("MainCamera"))
                        {
                            return camera;
                        }
                        first = first ?? camera;
                    }
                }
                return first;
            }
        }

        public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }

        // Nothing is drawn: the count of renders is all that a render leaves.
        public void Render()
        {
            m_renderCount++;
        }
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            // Always gives a new shader with the given name; Unity's Shader.Find gives null for a
            // name it does not know.
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        [SerializeField] Shader m_shader;
        [SerializeField] List<string> m_names = new List<string>();
        [SerializeField] List<Color> m_colors = new List<Color>();

        Material()
        {
        }

        public Material(Shader shader)
        {
            m_shader = shader;
        }


        public Material(Material source)
        {
            name = source.name;
            m_shader = source.m_shader;
            m_names.AddRange(source.m_names);
            m_colors.AddRange(source.m_colors);
        }

        public void SetColor(string name, Color value)
        {
            int index = m_names.IndexOf(name);
            if (index < 0)
            {
                m_names.Add(name);
                m_colors.Add(value);
            }
            else
            {
                m_colors[index] = value;
            }
        }
    }

    public class Renderer : Component
    {
        [SerializeField] Material m_Material;
        [SerializeField] bool m_Enabled = true;
        bool m_instanced;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        // As in Unity, reading material gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (!m_instanced && m_Material != null)
                {
                    m_Material = new Material(m_Material) { name = m_Material.name + " (Instance)" };
                    m_instanced = true;
                }
                return m_Material;
            }
            set
            {
                m_Material = value;
                m_instanced = true;
            }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] Transform m_RootBone;

        public Transform rootBone { get { return m_RootBone; } set { m_RootBone = value; } }
    }

    public class LineRenderer : Renderer
    {
    }

    public class Texture : Object
    {
        [SerializeField] internal int m_width;
        [SerializeField] internal int m_height;

        public int width { get { return m_width; } }
        public int height { get { return m_height; } }
    }

    public class Texture2D : Texture
    {
        byte[] m_data;

        public Texture2D(int width, int height)
        {
            m_width = width;
            m_height = height;
        }

        // Keeps the encoded image; the size is read from a PNG or JPEG header. Other data is refused.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24)
            {
                return false;
            }
            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                m_width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                m_height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            else if (data[0] == 0xFF && data[1] == 0xD8)
            {
                ReadJpegSize(data);
            }
            else
            {
                return false;
            }
            m_data = data;
            return true;
        }

        void ReadJpegSize(byte[] data)
        {
            int i = 2;
            while (i + 9 < data.Length && data[i] == 0xFF)
            {
                byte marker = data[i + 1];
                int length = (data[i + 2] << 8) | data[i + 3];
                if (marker >= 0xC0 && marker <= 0xC3)
                {
                    m_height = (data[i + 5] << 8) | data[i + 6];
                    m_width = (data[i + 7] << 8) | data[i + 8];
                    return;
                }
                i += 2 + length;
            }
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            m_width = width;
            m_height = height;
        }
    }

    public class Sprite : Object
    {
    }

    public class ParticleSystem : Component
    {
        [SerializeField] float m_duration = 5f;
        [SerializeField] Color m_startColor = Color.white;
        /// <summary>
        /// A new system here is not playing until Play is called; in Unity a particle system plays
        /// on its own at start by default.
        /// </summary>
        bool m_playing;

        public struct MinMaxGradient
        {
            public Color color;

            public MinMaxGradient(Color color)
            {
                this.color = color;
            }

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        // Like Unity's module: a handle whose properties read and write the particle system.
        public struct MainModule
        {
            readonly ParticleSystem m_system;

            internal MainModule(ParticleSystem system)
            {
                m_system = system;
            }

            public float duration { get { return m_system.m_duration; } }

            public MinMaxGradient startColor
            {
                get { return new MinMaxGradient(m_system.m_startColor); }
                set { m_system.m_startColor = value.color; }
            }
        }

        public MainModule main { get { return new MainModule(this); } }

        public bool isPlaying { get { return m_playing; } }

        public void Play() { m_playing = true; }
        public void Stop() { m_playing = false; }
    }

    public class Canvas : Behaviour
    {
        [SerializeField] int m_SortingOrder;

        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
    }

    // Editor drawing in the scene view: nothing to draw here.
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }
}
