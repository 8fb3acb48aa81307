// Stand-in for Unity's platform services: Application, Debug (prints), PlayerPrefs (a JSON file
// under PERSISTENT_DATA_PATH), JsonUtility, Display, the Android bridge (AndroidJavaClass,
// AndroidJavaObject: the phone is not here, calls print themselves) and UnityWebRequest (a real
// HTTP GET).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".typing-race");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Engine.quitRequested = true;
        }

        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL " + url);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    public static class PlayerPrefs
    {
        private static string loadedFrom;
        private static Dictionary<string, string> values;

        // 每次用到时按当前的 persistentDataPath 取文件
        private static Dictionary<string, string> Values
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (file != loadedFrom)
                {
                    loadedFrom = file;
                    values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static string GetString(string key, string defaultValue)
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        public static void Save()
        {
            File.WriteAllText(loadedFrom, JsonSerializer.Serialize(Values));
        }
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj)
        {
            return JsonSerializer.Serialize(obj, obj.GetType(), options);
        }

        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, options);
        }
    }

    public class Display
    {
        public static Display main = new Display();
        public int systemHeight = 1920;
    }

    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject : IDisposable
    {
        private readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        // 对象字段：手机上的对象都“存在”，其余为默认值
        public T Get<T>(string fieldName)
        {
            return Field<T>(fieldName);
        }

        public T GetStatic<T>(string fieldName)
        {
            return Field<T>(fieldName);
        }

        private T Field<T>(string fieldName)
        {
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className + "." + fieldName) : default(T);
        }

        public void Call(string methodName, params object[] args)
        {
            Call<object>(methodName, args);
        }

        // runOnUiThread 之类传入的 AndroidJavaRunnable 直接执行
        public T Call<T>(string methodName, params object[] args)
        {
            Debug.Log("Android " + className + "." + methodName + "(" + string.Join(", ", args) + ")");
            foreach (object arg in args)
            {
                AndroidJavaRunnable runnable = arg as AndroidJavaRunnable;
                if (runnable != null)
                {
                    runnable();
                }
            }
            return default(T);
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private readonly UnityWebRequest request;
        private readonly Task<HttpResponseMessage> task;

        internal UnityWebRequestAsyncOperation(UnityWebRequest request, Task<HttpResponseMessage> task)
        {
            this.request = request;
            this.task = task;
        }

        internal override bool Tick()
        {
            if (!task.IsCompleted)
            {
                return false;
            }
            if (task.IsFaulted || task.IsCanceled)
            {
                request.isNetworkError = true;
                request.error = task.Exception == null ? "Request timeout" : task.Exception.GetBaseException().Message;
            }
            else
            {
                HttpResponseMessage response = task.Result;
                request.downloadHandler.text = response.Content.ReadAsStringAsync().Result;
                request.isHttpError = (int)response.StatusCode >= 400;
                request.error = request.isHttpError ? "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase : null;
            }
            isDone = true;
            return true;
        }
    }

    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        public string url { get; private set; }
        public string error { get; internal set; }
        public bool isHttpError { get; internal set; }
        public bool isNetworkError { get; internal set; }
        public DownloadHandler downloadHandler { get; private set; }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest { url = uri, downloadHandler = new DownloadHandler() };
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            return new UnityWebRequestAsyncOperation(this, Task.Run(() => client.GetAsync(url)));
        }

        public void Dispose()
        {
        }
    }
}
