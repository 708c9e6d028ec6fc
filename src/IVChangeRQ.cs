using UnityEngine;

public class IVChangeRQ : MonoBehaviour
{
    public int _RenderQueue = 3000;

    public MeshRenderer[] _MR;

    // Start is called before the first frame update
    void Start()
    {
        // Replaces any renderers assigned in the inspector with those on this object; accessing
        // material gives each renderer its own instance, so the queue change does not touch the
        // shared asset.
        _MR = gameObject.GetComponents<MeshRenderer>();

        for(int i = 0 ; i < _MR.Length ; i++)
        {
            _MR[i].material.renderQueue = _RenderQueue;
        }

    }

}
