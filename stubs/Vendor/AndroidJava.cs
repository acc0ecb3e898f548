// Stand-in for UnityEngine's AndroidJavaObject and AndroidJavaClass (JNI bridge; plain: calls are logged and give
// default values, or a new plain AndroidJavaObject where one is asked for, so chained calls go on).
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        protected readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            Debug.Log("AndroidJavaObject: new " + className);
        }

        public void Call(string methodName, params object[] args)
        {
            Debug.Log("AndroidJavaObject: " + className + "." + methodName);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Debug.Log("AndroidJavaObject: " + className + "." + methodName);
            return Result<T>(methodName);
        }

        public T GetStatic<T>(string fieldName)
        {
            Debug.Log("AndroidJavaObject: " + className + "." + fieldName);
            return Result<T>(fieldName);
        }

        private T Result<T>(string member)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(className + "." + member);
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
