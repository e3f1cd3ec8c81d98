// A plain stand-in for Unity's built-in parts and the Unity packages the game uses (UI, events,
// navigation, audio mixer, TextMeshPro, Cinemachine); it is not Unity. No renderer, no real physics:
// the parts hold their state so that the host can show it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A sphere of radius (scaled by the transform) that the host tests for overlaps.</summary>
    public class Collider : Component
    {
        public float radius = 0.5f;
        public bool isTrigger;
    }

    public enum AnimatorUpdateMode
    {
        Normal,
        UnscaledTime
    }

    public class RuntimeAnimatorController : Object { }

    public class Animator : Behaviour
    {
        public AnimatorUpdateMode updateMode;
        public RuntimeAnimatorController runtimeAnimatorController;
        /// <summary>Floats, bools, and the triggers set so far (as true).</summary>
        public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetTrigger(string name) => parameters[name] = true;
    }

    public class AudioClip : Object
    {
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        /// <summary>Seconds played since the last Play; the host advances it in real time.</summary>
        public float time;
        public bool isPlaying { get; private set; }
        /// <summary>Every clip given to PlayOneShot, in order.</summary>
        [NonSerialized] public List<AudioClip> oneShots = new List<AudioClip>();
        bool paused;

        public void Play()
        {
            time = 0;
            isPlaying = true;
            paused = false;
        }

        public void Pause()
        {
            paused |= isPlaying;
            isPlaying = false;
        }

        public void UnPause()
        {
            isPlaying |= paused;
            paused = false;
        }

        public void PlayOneShot(AudioClip clip) => oneShots.Add(clip);
    }

    public class LineRenderer : Component
    {
        [SerializeField] Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public void SetPositions(Vector3[] positions) => this.positions = (Vector3[])positions.Clone();
        public Vector3 GetPosition(int index) => positions[index];
    }

    public class Camera : Behaviour { }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public static class RectTransformUtility
    {
        /// <summary>Screen and canvas space are one here: the point relative to the rect's position.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - rect.anchoredPosition;
            return true;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Listeners added at run time are not copied by Instantiate.</summary>
    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => calls.Add(call);

        public void Invoke()
        {
            foreach (var call in calls.ToArray())
                call();
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized] readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => calls.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (var call in calls.ToArray())
                call(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    public class Outline : Behaviour { }

    public class Image : Behaviour
    {
        public float fillAmount = 1;
    }

    public class Scrollbar : Behaviour
    {
        [Serializable]
        public class ScrollEvent : Events.UnityEvent<float> { }

        public ScrollEvent onValueChanged = new ScrollEvent();
        [SerializeField] float _value;

        /// <summary>A new value is clamped to 0..1 and sent to onValueChanged.</summary>
        public float value
        {
            get => _value;
            set
            {
                value = Mathf.Clamp(value, 0, 1);
                if (value == _value)
                    return;
                _value = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class PointerEventData { }
}

namespace UnityEngine.AI
{
    /// <summary>Moves its object straight toward the destination at speed, facing the way it moves.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public Vector3 destination;
        internal bool hasPath;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            hasPath = true;
            return true;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text = "";
    }
}

namespace Cinemachine
{
    [Serializable]
    public struct LensSettings
    {
        public float OrthographicSize;
    }

    public class CinemachineVirtualCamera : UnityEngine.MonoBehaviour
    {
        public UnityEngine.Transform Follow;
        public LensSettings m_Lens;
    }
}
