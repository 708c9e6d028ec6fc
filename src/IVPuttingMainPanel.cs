using UnityEngine;
using UnityEngine.UI;

public class IVPuttingMainPanel : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Needs a Button on the same GameObject.
        GetComponent<Button>().onClick.AddListener(() =>
                {
                    IVUtil.ShowGameMenuPopup();
                });
    }
}
