// Stand-in for the DynamicTextElement component (a 3D text element from an outside asset): it keeps the text it is
// given and draws nothing.
using UnityEngine;

public class DynamicTextElement : MonoBehaviour
{
    [SerializeField] string m_Text = "";

    public string Text
    {
        get => m_Text;
        set => m_Text = value ?? "";
    }
}
