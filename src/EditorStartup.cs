using UnityEngine;

#if UNITY_EDITOR
using UnityEditor.SceneManagement;
#endif

public class EditorStartup : MonoBehaviour
{
}
