// Stand-in for the Unity engine's audio, UI and touch-event types (no sound is made, nothing is
// drawn), and for its ad service, which only prints the placement it would show.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public AudioClip(string name) => this.name = name;
    }

    public class Sprite : Object
    {
        public Sprite(string name) => this.name = name;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float pitch = 1;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true after Play until Stop, even for a clip that does not loop, which in
        /// Unity turns false when the clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 delta;
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }
}

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        internal static bool ready;

        public static bool isSupported => true;
        public static void Initialize(string gameId, bool testMode) => ready = true;
        public static bool IsReady() => ready;
        public static void Show(string placementId) => System.Console.WriteLine("ad: " + placementId);
    }
}
