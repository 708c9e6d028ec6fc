/*
 * Holds an Inspector-assigned GameObject reference in its public Screen field.
 */
using UnityEngine;

public class ScreenPointer : MonoBehaviour
{
    public GameObject Screen;    
}
