/*
 * Scrolls the renderer's main texture leftward by a fixed step each frame, so drift speed follows
 * frame rate.
 */
using UnityEngine;

public class IVSkyOffset : MonoBehaviour
{
	private Vector2 offset;
	private Renderer rend;

	public float rotateSpeed = 1.0f;

	void Start ()
	{
		rend = this.GetComponent<Renderer>();
	}

	void Update ()
	{
		offset.x -= rotateSpeed * 0.00001f;
		rend.material.SetTextureOffset( "_MainTex", offset );
	}
}
