// Stand-in for Unity's UI (UnityEngine.UI: Text, Image, Button, InputField), its events
// (UnityEngine.Events: UnityEvent with runtime listeners and persistent calls set in a prefab)
// and UnityEngine.EventSystems. Nothing is drawn; the stand-in player reads and presses them.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class PersistentCall
    {
        public GameObject target;
        public string methodName;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField]
        private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        internal void AddPersistent(GameObject target, string methodName)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
        }

        // 与检视面板设置的调用一样：调用目标物体上脚本的公有方法
        protected void InvokePersistent(object[] args)
        {
            foreach (PersistentCall call in m_PersistentCalls)
            {
                if (call.target == null)
                {
                    continue;
                }
                // Unlike Unity, which stores each persistent call's target object and method
                // signature, this stub calls only the first component on the target GameObject
                // with a public instance method of that name and as many parameters as the event
                // passes.
                foreach (Component c in call.target.components.ToArray())
                {
                    MethodInfo m = c.GetType().GetMethod(call.methodName, BindingFlags.Instance | BindingFlags.Public);
                    if (m != null && m.GetParameters().Length == args.Length)
                    {
                        Engine.Invoke(m, c, args);
                        break;
                    }
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (UnityAction<T0> call in listeners.ToArray())
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public float fillAmount = 1;
    }

    public class Button : UIBehaviour
    {
        [Serializable]
        public class ButtonClickedEvent : Events.UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class InputField : UIBehaviour
    {
        [Serializable]
        public class SubmitEvent : Events.UnityEvent<string>
        {
        }

        public string text = "";
        public bool shouldHideMobileInput;
        public SubmitEvent onEndEdit = new SubmitEvent();
        public bool isFocused { get; private set; }

        /// <summary>
        /// This stub sets isFocused at once; Unity's InputField becomes focused only on its next
        /// update.
        /// </summary>
        public void ActivateInputField()
        {
            isFocused = true;
        }
    }
}
