/*
 * Positions a camera relative to the midpoint of the followed transforms, keeping the framing it
 * had when following began and turning and stretching it as the first two transforms turn and move
 * apart. Each frame, Update runs FollowMethod to compute a target pose and then UpdateMethod to
 * ease toward it. Both are delegates that can be swapped at runtime. Static helpers use the single
 * instance stored in Awake to snap the camera, report its rotation since start, or hand control to
 * an Animator.
 */
using System.Collections.Generic;
using UnityEngine;


public class CameraFollower : MonoBehaviour
{
    private static CameraFollower _instance;
    [System.NonSerialized]
    public static List<Transform> FollowedTransforms = new List<Transform>();

    private bool _initialized;

    private static float _cameraRotationSmoothTime = 0.5f;
    private static float _cameraMinDistance = 2f;
    private static float _lowDistanceThreshold = 1f;

    private static Vector3 _startCameraEuler = Vector3.zero;

    private System.Action FollowMethod, UpdateMethod;

    private Vector3 _initialOffsetFromMidPoint;
    private Vector3 _initialOffsetFromMidPointNormalized;
    /// <summary>
    /// Camera distance beyond the minimum per unit of separation: an offset of 6, a minimum of 2
    /// and a separation of 4 give 1, so a later separation of 8 puts the camera 10 away.
    /// </summary>
    private float _initialDistanceCoefficient;
    private Quaternion _initialCameraRotation, _initialRelativeDirectionRotation;

    private Vector3 _targetPosition;
    private Quaternion _targetRotation;



    [SerializeField]
    private float _cameraPositionSmoothTime = 0.5f;
    private Vector3 _currentCameraVelocity = Vector3.zero;
    private Vector3 _currentCameraRotationalVelocity = Vector3.zero;


    void Awake()
    {
        _instance = this;
        _startCameraEuler = transform.eulerAngles;
        FollowMethod = FollowOne;
        UpdateMethod = SmoothUpdateCameraPos;
    }

    // Update is called once per frame
    void Update()
    {
        // Nothing moves while time is paused.
        if (Time.deltaTime == 0) return;
        if (FollowedTransforms.Count > 1)
        {
            FollowMethod();
        }
        else
        {
            // Clearing this makes the next valid pair recapture the framing from the camera's
            // current pose.
            _initialized = false;
            return;
        }

        UpdateMethod();
    }

    void SmoothUpdateCameraPos()
    {
        transform.position = Vector3.SmoothDamp(transform.position, _targetPosition, ref _currentCameraVelocity, _cameraPositionSmoothTime);

        Vector3 target = _targetRotation.eulerAngles;
        Vector3 current = transform.rotation.eulerAngles;

        // Each Euler angle is damped on its own, and SmoothDampAngle takes the short way across
        // the 0/360 wrap.
        current.x = Mathf.SmoothDampAngle(current.x, target.x, ref _currentCameraRotationalVelocity.x, _cameraRotationSmoothTime);
        current.y = Mathf.SmoothDampAngle(current.y, target.y, ref _currentCameraRotationalVelocity.y, _cameraRotationSmoothTime);
        current.z = Mathf.SmoothDampAngle(current.z, target.z, ref _currentCameraRotationalVelocity.z, _cameraRotationSmoothTime);

        transform.rotation = Quaternion.Euler(current);
    }

    void FollowOne()
    {
        // This overrides the static starting value of 1 on every call.
        _lowDistanceThreshold = 0.1f;
        _cameraMinDistance = 2f;
        Vector3 sumPos = Vector3.zero;
        foreach (Transform trans in FollowedTransforms)
        {
            sumPos += trans.position;
        }
        // The midpoint is raised one unit above the average position.
        Vector3 midPos = sumPos / FollowedTransforms.Count + Vector3.up;

        Vector3 directionVector = FollowedTransforms[1].position - FollowedTransforms[0].position;

        float distance = directionVector.magnitude;


        // When the first two transforms nearly coincide, their direction is undefined, so the
        // targets keep their last values.
        if (distance > _lowDistanceThreshold)
        {
            Quaternion relativeDirectionRotation = Quaternion.LookRotation(directionVector);

            if (!_initialized)
            {
                _initialOffsetFromMidPoint = transform.position - midPos;
                _initialOffsetFromMidPointNormalized = _initialOffsetFromMidPoint.normalized;
                _initialDistanceCoefficient = (_initialOffsetFromMidPoint.magnitude - _cameraMinDistance) / distance;

                _initialCameraRotation = transform.rotation;
                _initialRelativeDirectionRotation = relativeDirectionRotation;

                _targetPosition = transform.position;
                _targetRotation = transform.rotation;
                _initialized = true;
            }

            // Applies to the captured camera rotation the same turn the pair's direction has made
            // since capture.
            _targetRotation = (relativeDirectionRotation * Quaternion.Inverse(_initialRelativeDirectionRotation)) * _initialCameraRotation;
            // Turns the captured offset direction by the same amount, with its length growing
            // linearly with the separation.
            _targetPosition = midPos + (_targetRotation * Quaternion.Inverse(_initialCameraRotation)) * _initialOffsetFromMidPointNormalized * (_initialDistanceCoefficient * distance + _cameraMinDistance);

            float cameraDistanceDelta = (_targetPosition - transform.position).magnitude;

            // Far targets get a shorter smooth time: a gap of 5 gives 0.1, and a gap of 1 or less
            // gives 0.5.
            _cameraPositionSmoothTime = cameraDistanceDelta > 1 ? 0.5f / cameraDistanceDelta : 0.5f;
            _cameraRotationSmoothTime = _cameraPositionSmoothTime;
        }
    }

    void NoAction()
    {

    }


    void EnableCameraFollower()
    {
        UpdateMethod = SmoothUpdateCameraPos;
    }


    public static void TeleportToTarget()
    {
        // Update recomputes the targets first. It also applies one smoothing step, which the lines
        // below overwrite.
        _instance.Update();
        _instance._currentCameraVelocity = Vector3.zero;
        _instance._currentCameraRotationalVelocity = Vector3.zero;
        _instance.transform.rotation = _instance._targetRotation;
        _instance.transform.position = _instance._targetPosition;
    }

    public static Vector3 GetDeltaEuler()
    {
        return _instance.transform.eulerAngles - _startCameraEuler;
    }

    public static void PlayAnimation(string stateName)
    {
        if (!_instance) return;
        Animator anim = _instance.gameObject.GetComponent<Animator>();
        if (anim.HasState(0, Animator.StringToHash(stateName)))
        {
            anim.Play(stateName, 0);
            // FollowMethod still updates the targets, but the camera no longer moves toward them
            // until EnableCameraFollower restores smoothing.
            _instance.UpdateMethod = _instance.NoAction;
        }
    }

}
