/*
 * On Awake, parents the elements pivot under either the front or the back pivot, depending on
 * IVPuttingSettings.CourseType, and records that pivot as active. The public property lets other
 * code replace the active pivot without any reparenting.
 */
using UnityEngine;
using Velsalio;

public class IVGreenPivotController : MonoBehaviour
{
    [SerializeField] GameObject _frontPivotGameObject;
    [SerializeField] GameObject _backPivotGameObject;
    [SerializeField] GameObject _elementsPivotGameObject;
    
    GameObject _activePivotGameObject;
    public GameObject ActivePivotGameObject
    {
        set { _activePivotGameObject = value; }
        get { return _activePivotGameObject; }
    }

    private void Awake()
    {
        // Any course type other than FRONT uses the back pivot.
        if (IVPuttingSettings.CourseType == CourseType.FRONT)
        {
            _elementsPivotGameObject.transform.SetParent(_frontPivotGameObject.transform);
            _activePivotGameObject = _frontPivotGameObject;
        }
        else
        {
            _elementsPivotGameObject.transform.SetParent(_backPivotGameObject.transform);
            _activePivotGameObject = _backPivotGameObject;
        }
    }
}
