// Stand-in for Unity's audio, animation and render parts. Nothing is heard or drawn: AudioSource
// keeps its state and prints what starts, stops, pauses or resumes playing; Animator keeps its
// parameters and plays clips by name for their length, firing the clips' AnimationEvents;
// TextMesh, SpriteRenderer, Sprite, Texture2D, ParticleSystem and Camera keep state.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool mute;
        public float volume = 1;
        public float pitch = 1;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            // isPlaying turns true even with no clip set, unlike Unity, where nothing starts
            // without a clip.
            isPlaying = true;
            Say((loop ? " (loop)" : "") + (mute ? " (muted)" : ""));
        }

        private void Say(string state)
        {
            Debug.Log("Audio " + name + ": " + (clip == null ? "(none)" : clip.name) + state);
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            // isPlaying stays as it was here, unlike Unity, where it reads true while a one-shot
            // plays.
            Debug.Log("Audio " + name + ": " + (oneShot == null ? "(none)" : oneShot.name) + (mute ? " (muted)" : ""));
        }

        public void Stop()
        {
            isPlaying = false;
            Say(" (stop)");
        }

        public void Pause()
        {
            isPlaying = false;
            Say(" (pause)");
        }

        public void UnPause()
        {
            isPlaying = clip != null;
            Say(" (unpause)");
        }
    }

    public class AnimationEvent
    {
        public string functionName;
        public float time;
    }

    public class AnimationClip : Object
    {
        public float length = 1;
        internal readonly List<AnimationEvent> events = new List<AnimationEvent>();

        public void AddEvent(AnimationEvent evt)
        {
            events.Add(evt);
        }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1;
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        private AnimationClip current;
        private float clipTime;

        public void SetInteger(string name, int value)
        {
            parameters[name] = value;
        }

        public void SetBool(string name, bool value)
        {
            parameters[name] = value;
        }

        public void Play(string stateName)
        {
            current = null;
            clipTime = 0;
            foreach (AnimationClip clip in runtimeAnimatorController.animationClips)
            {
                if (clip.name == stateName)
                {
                    current = clip;
                }
            }
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration)
        {
            // The transition length is ignored and the new clip starts at once, unlike Unity,
            // which blends between states.
            Play(stateName);
        }

        public void Rebind()
        {
            current = null;
            parameters.Clear();
        }

        // 片段播到头就停；经过的事件以 SendMessage 的方式调到本物体的脚本上
        private void Update()
        {
            if (current == null)
            {
                return;
            }
            float last = clipTime;
            clipTime += Time.deltaTime * speed;
            foreach (AnimationEvent evt in current.events.ToArray())
            {
                if (evt.time >= last && evt.time < clipTime)
                {
                    SendMessage(evt.functionName);
                }
            }
            if (clipTime >= current.length)
            {
                current = null;
            }
        }

        private void SendMessage(string method)
        {
            foreach (Component c in gameObject.components.ToArray())
            {
                MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    Engine.Invoke(m, c, null);
                }
            }
        }
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Texture2D : Object
    {
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The rect and pivot are ignored in this stub, unlike Unity, which uses them to cut
            // and place the sprite.
            return new Sprite { name = texture == null ? "" : texture.name };
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class ParticleSystem : Component
    {
        public void Play()
        {
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public float aspect = 9f / 16f;

        // 正交投影：相机位置在视口中心
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            return new Vector3(d.x / (2 * orthographicSize * aspect) + 0.5f, d.y / (2 * orthographicSize) + 0.5f, d.z);
        }
    }
}
