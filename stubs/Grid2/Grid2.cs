// Stand-in for the Grid2 component (an outside asset that projects a dotted grid on the green): it keeps its spacing
// and projector object and draws nothing.
using UnityEngine;

public class Grid2 : MonoBehaviour
{
    /// <summary>Distance between grid lines in world units (1 m or 1 yard as the game sets it).</summary>
    public float GridSpacing = 1f;
    /// <summary>The object that carries the projector; a child named "Projector" is made when none is set.</summary>
    public GameObject projector;

    public Transform Transform => transform;

    void Awake()
    {
        if (projector == null)
        {
            projector = new GameObject("Projector");
            projector.transform.SetParent(transform, false);
        }
    }

    public void Draw() { }
}
