/*
 * Keeps a shadow sprite on the ground beneath a bone, enlarging and fading it as the bone rises
 * above its starting height. Start records the baseline height, scale and alpha that Update
 * measures against.
 */
using UnityEngine;

public class ShadowController : MonoBehaviour
{
	public Transform SpineBone;
	private Quaternion _startSpineRotation;
	private Vector3 _startSpinePosition;
	private Transform _trans;
	private Vector3 _startScale;
	private static float YPos = 0.01f;
	private static float SizeCoef = 0.3f;
	private static float RotationCoef = 1;
	private SpriteRenderer _spriteRenderer;
	private float _startAlpha;
	private Color _color;

	// Use this for initialization
	void Start () 
	{
		_startSpineRotation = SpineBone.rotation;
		_startSpinePosition = SpineBone.position;
		_trans = transform;
		_startScale = transform.localScale;
		_spriteRenderer = GetComponent<SpriteRenderer>();
		_color = _spriteRenderer.color;
		_startAlpha = _color.a;
	}
	
	// Update is called once per frame
	void Update () 
	{
		Vector3 position = SpineBone.position;

		float sizeCoef = position.y - _startSpinePosition.y;
		var startSacle = _startScale;


		// A bone 2 units above its start gives 2 * 0.3 + 1 = 1.6, so the shadow's scale is
		// multiplied by 1.6.
		sizeCoef = sizeCoef * SizeCoef + 1;
		_trans.localScale = startSacle * sizeCoef;

		// Alpha falls with the square of the factor, so a factor of 1.6 leaves the starting alpha
		// divided by 2.56.
		_color.a = _startAlpha / (sizeCoef * sizeCoef);
		_spriteRenderer.color = _color;

		// Keeps the bone's x and z but holds the shadow at a fixed height.
		position.y = YPos;

		_trans.position = position;
	}
}
