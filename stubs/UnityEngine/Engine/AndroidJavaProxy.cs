// Stand-in for Unity's UnityEngine.AndroidJavaProxy: keeps the Java interface name; nothing calls it on this platform.
namespace UnityEngine
{
    public class AndroidJavaProxy
    {
        public readonly string javaInterfaceName;

        public AndroidJavaProxy(string javaInterface)
        {
            javaInterfaceName = javaInterface;
        }
    }
}
