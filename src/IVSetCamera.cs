/*
 * Places the camera relative to its parent. SetCameraPos puts it 5 units from the parent's origin
 * at angle dir, 1.5 up, and turned to yaw dir. For example, dir 90 gives x -5, z 0, facing +x
 * toward the origin.
 */
using UnityEngine;

/// <summary>
/// IVSetCamera
/// </summary>
public class IVSetCamera : MonoBehaviour
{
	[SerializeField]
	public Transform _pivot;
	Vector3 _ballpos;
	Vector3 _targetpos;
	Vector3 _offset;

	[SerializeField]
	Transform _trans;

	float _camXpos;
	float _camZpos;

	void Awake()
	{
		_trans = transform;
		_pivot = _trans.parent != null ? _trans.parent : _trans;
	}

	void Start()
	{
	}

	public void SetCameraPos(int dir)
	{
		_camXpos = Mathf.Sin(dir * Mathf.Deg2Rad) * -5f;
		_camZpos = Mathf.Cos(dir * Mathf.Deg2Rad) * -5f;
		transform.localPosition = new Vector3(_camXpos, 1.5f, _camZpos);
		transform.localEulerAngles = new Vector3(0f, (float)dir, transform.localEulerAngles.z);
	}
}
