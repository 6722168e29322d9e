/*
 * Stand-in for the Unity engine's built-in components (the engine can't be had here): renderers
 * that keep what they would draw, audio that logs what it plays, particles and a 2D box collider
 * for the mouse messages.
 */
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public Vector2 size = new Vector2(1.44f, 2.18f);
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public class ParticleSystem : Component
    {
        public void Play()
        {
            Debug.Log("particles: " + gameObject.name);
        }
    }

    public class AudioClip : Object
    {
        /// <summary>Not Unity API: a clip with no sound, known by its name.</summary>
        public static AudioClip Named(string name)
        {
            return new AudioClip { name = name };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Debug.Log("audio: " + gameObject.name + (clip == null ? "" : " " + clip.name));
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            Debug.Log("audio: " + gameObject.name + (oneShot == null ? "" : " " + oneShot.name));
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class Collider2D : Behaviour
    {
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        public Vector2 offset;

        internal bool Contains(Vector3 point)
        {
            Vector3 scale = transform.lossyScale;
            Vector3 center = transform.position + (Vector3)offset;
            return Mathf.Abs(point.x - center.x) <= Mathf.Abs(size.x * scale.x) / 2
                && Mathf.Abs(point.y - center.y) <= Mathf.Abs(size.y * scale.y) / 2;
        }
    }
}
