// Stand-in for UnityEngine's AndroidJavaClass/AndroidJavaObject (headless engine for this project):
// just the launching intent, whose extras the host sets in EngineHost.IntentExtras.
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public T Call<T>(string methodName, params object[] args)
        {
            object r = methodName switch
            {
                "getIntent" or "getExtras" => new AndroidJavaObject(),
                "hasExtra" => EngineHost.IntentExtras.ContainsKey((string)args[0]),
                "getString" => EngineHost.IntentExtras.TryGetValue((string)args[0], out string s) ? s : null,
                _ => throw new System.NotSupportedException(methodName)
            };
            return (T)r;
        }

        public T GetStatic<T>(string fieldName) => (T)(object)new AndroidJavaObject();
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }
    }
}
