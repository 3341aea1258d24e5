// Stand-in for Unity's cameras, physics and render objects (UnityEngine is not rebuilt here): no
// renderer, only the plain geometry and the values that scripts set and read.
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Looks along +z, one world unit a pixel, the screen's centre at the camera's position.
    /// </summary>
    public class Camera : Behaviour
    {
        public int cullingMask = -1;

        public static Camera main
        {
            get { return Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<Camera>()).FirstOrDefault(c => c.enabled); }
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(transform.position + new Vector3(position.x - Screen.width / 2f, position.y - Screen.height / 2f, 0), new Vector3(0, 0, 1));
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return transform.position + new Vector3(position.x - Screen.width / 2f, position.y - Screen.height / 2f, position.z);
        }
    }

    /// <summary>A box around its object's position.</summary>
    public class Collider : Component
    {
        public Vector3 size = Vector3.one;
    }

    public static class Physics
    {
        /// <summary>The nearest active collider on a layer in the mask that the ray meets.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            float Nearest = float.PositiveInfinity;
            foreach (Collider Collider in Engine.objects.Where(o => o.activeInHierarchy && (layerMask & (1 << o.layer)) != 0).SelectMany(o => o.GetComponents<Collider>()))
            {
                float Distance;
                if (Hit(ray, Collider.transform.position, Collider.size, maxDistance, out Distance) && Distance < Nearest)
                {
                    Nearest = Distance;
                    hitInfo = new RaycastHit { collider = Collider, distance = Distance, point = ray.origin + ray.direction * Distance };
                }
            }
            return hitInfo.collider != null;
        }

        static bool Hit(Ray ray, Vector3 center, Vector3 size, float max, out float near)
        {
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] c = { center.x, center.y, center.z }, s = { size.x, size.y, size.z };
            near = 0;
            float far = max;
            for (int i = 0; i < 3; i++)
            {
                float Min = c[i] - s[i] / 2, Max = c[i] + s[i] / 2;
                if (d[i] == 0)
                {
                    if (o[i] < Min || o[i] > Max) return false;
                    continue;
                }
                float t1 = (Min - o[i]) / d[i], t2 = (Max - o[i]) / d[i];
                near = System.Math.Max(near, System.Math.Min(t1, t2));
                far = System.Math.Min(far, System.Math.Max(t1, t2));
                if (near > far) return false;
            }
            return true;
        }
    }

    public class Material : Object
    {
        public int renderQueue = 2000;

        // Stand-in only: a material of its own; Unity makes one from a shader.
        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            renderQueue = source.renderQueue;
        }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        Material mMaterial;

        /// <summary>The renderer's own copy of sharedMaterial, made on first use.</summary>
        public Material material
        {
            get
            {
                if (mMaterial is null && !(sharedMaterial is null)) mMaterial = new Material(sharedMaterial);
                return mMaterial;
            }
            set { mMaterial = sharedMaterial = value; }
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            this.format = format;
        }

        /// <summary>A texture sized from a PNG header; null when the bytes are not a PNG.</summary>
        internal static Texture2D FromPng(byte[] Data)
        {
            byte[] Signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            if (Data == null || Data.Length < 24 || !Data.Take(8).SequenceEqual(Signature)) return null;
            return new Texture2D(BigEndian(Data, 16), BigEndian(Data, 20));
        }

        static int BigEndian(byte[] Data, int Offset)
        {
            return Data[Offset] << 24 | Data[Offset + 1] << 16 | Data[Offset + 2] << 8 | Data[Offset + 3];
        }
    }

    public class GUITexture : Behaviour
    {
        public Texture texture;
        public Rect pixelInset;
    }
}
