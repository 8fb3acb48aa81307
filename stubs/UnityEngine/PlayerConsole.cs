// Part of the stand-in player (stubs/Player): the commands a person types instead of touching
// the screen. show [path], click <path>, type <path> <text>, send <object> <method> <arg>
// (UnitySendMessage from the phone's side). A path is the names from a root object down.
using System;
using System.IO;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class PlayerConsole
    {
        public static void Execute(string line, TextWriter output)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 3);
            string command = words[0];
            string path = words.Length > 1 ? words[1] : "";
            string rest = words.Length > 2 ? words[2] : "";
            GameObject go = FindPath(path);
            if (command == "show")
            {
                if (path == "")
                {
                    foreach (GameObject root in Engine.Roots)
                    {
                        Show(root, root.name, output);
                    }
                }
                else if (go != null)
                {
                    Show(go, path, output);
                }
                else
                {
                    output.WriteLine("show: nothing at " + path);
                }
            }
            else if (command == "click")
            {
                Button button = Active<Button>(go);
                if (button != null)
                {
                    button.onClick.Invoke();
                }
                else
                {
                    output.WriteLine("click: no active button at " + path);
                }
            }
            else if (command == "type")
            {
                InputField field = Active<InputField>(go);
                if (field != null)
                {
                    field.text = rest;
                    field.onEndEdit.Invoke(rest);
                }
                else
                {
                    output.WriteLine("type: no active input field at " + path);
                }
            }
            else if (command == "send")
            {
                string[] args = rest.Split(new[] { ' ' }, 2);
                if (go == null || !Send(go, args[0], args.Length > 1 ? args[1] : ""))
                {
                    output.WriteLine("send: no method " + args[0] + " on " + path);
                }
            }
            else if (command != "")
            {
                output.WriteLine("commands: show [path] | click <path> | type <path> <text> | send <object> <method> <arg>");
            }
        }

        // 路径第一段是根物体的名字
        internal static GameObject FindPath(string path)
        {
            if (path == "")
            {
                return null;
            }
            string[] parts = path.Split(new[] { '/' }, 2);
            foreach (GameObject root in Engine.Roots)
            {
                if (root.name == parts[0])
                {
                    Transform t = parts.Length > 1 ? root.transform.Find(parts[1]) : root.transform;
                    if (t != null)
                    {
                        return t.gameObject;
                    }
                }
            }
            return null;
        }

        private static T Active<T>(GameObject go) where T : Component
        {
            return go != null && go.activeInHierarchy ? go.GetComponent<T>() : null;
        }

        private static void Show(GameObject go, string path, TextWriter output)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            string shown = "";
            foreach (Component c in go.components)
            {
                if (c is Button)
                {
                    shown += " Button";
                }
                else if (c is InputField)
                {
                    shown += " InputField \"" + ((InputField)c).text + "\"" + (((InputField)c).isFocused ? " focused" : "");
                }
                else if (c is Text)
                {
                    shown += " Text \"" + ((Text)c).text + "\"";
                }
                else if (c is TextMesh)
                {
                    shown += " TextMesh \"" + ((TextMesh)c).text + "\"";
                }
                else if (c is Image)
                {
                    shown += " Image fill=" + ((Image)c).fillAmount.ToString("0.00");
                }
                else if (c is ParticleSystem)
                {
                    shown += " ParticleSystem";
                }
            }
            RectTransform rect = go.transform as RectTransform;
            if (rect != null && (rect.anchoredPosition.x != 0 || rect.anchoredPosition.y != 0))
            {
                shown += " at " + rect.anchoredPosition;
            }
            if (shown != "")
            {
                output.WriteLine(path + ":" + shown);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Show(child.gameObject, path + "/" + child.name, output);
            }
        }

        // UnitySendMessage：调用物体上脚本的同名单参数方法
        private static bool Send(GameObject go, string method, string arg)
        {
            bool found = false;
            foreach (Component c in go.components.ToArray())
            {
                MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(string) }, null);
                if (m != null)
                {
                    Engine.Invoke(m, c, new object[] { arg });
                    found = true;
                }
            }
            return found;
        }
    }
}
