/*
 * Drifts a text object upward each frame and, once it has lived past its lifetime, starts a hide
 * animation and destroys the object after that clip's length.
 */
using UnityEngine;
using UnityEngine.UI;

public class FloatingText : MonoBehaviour
{
    [SerializeField]
    private float LifeTime = 2.0f;
    [SerializeField]
    private float FloatingSpeed = 0.05f;

    private float _timeExists;
    private bool _isHided;

    private void Awake()
    {
        _isHided = false;
    }

    void Update()
    {
        _timeExists += Time.deltaTime;
        transform.Translate(0, FloatingSpeed * Time.deltaTime, 0);
        if (_timeExists > LifeTime && !_isHided)
            HideText();
    }

    public void SetGradient(Gradient gradient)
    {
        var gradientUI = GetComponent<UGUI_FontGradient>();
        gradientUI.SetColors(gradient.Evaluate(0), gradient.Evaluate(1));

    }

    public void HideText()
    {
        // Set before fading so that Update starts the hide only once, not on every frame after the
        // lifetime.
        _isHided = true;
        var anim = GetComponent<Animation>();
        anim.CrossFade("FloatingTextHide");
        Destroy(gameObject, anim["FloatingTextHide"].length);
    }

}
