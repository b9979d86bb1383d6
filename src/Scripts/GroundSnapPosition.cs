/*
 * Each frame, sphere-casts downward from this object in its own physics scene to find ground, then
 * moves and turns a target transform to the hit point and surface normal, showing its renderer
 * only while ground is found. When a main player exists in another scene, the target is
 * deactivated and no cast runs.
 */
using UnityEngine;

public class GroundSnapPosition : MonoBehaviour
{
    [SerializeField] private Transform _transformObject = null;
    [SerializeField] private Renderer _objectRend = null;

    [SerializeField] private float _groundDetectRadius = 1.25f;
    [SerializeField] private float _groundDetectLength = 10.5f;
    [SerializeField] private float _groundDetectionAdjust = 1.5f;

    [SerializeField] private Vector3 _snapPositionAdjust = Vector3.zero;

    [SerializeField] private bool _snapToGround = true;
    [SerializeField] private bool _applyRotationAngle = true;

    [SerializeField] private bool _useLocalPosition = false;
    [SerializeField] private bool _useLocalRotation = false;
    private Vector3 _hitPointNormal;

    // Update is called once per frame
    void Update()
    {
        //Check to see if instance contains a player and if our indicator and player is on the same scene.
        if (Player._mainPlayer)
        {
            // Keeps indicators in other loaded scenes hidden; with no main player this check is
            // skipped and the target keeps its last active state.
            if (gameObject.scene != Player._mainPlayer.gameObject.scene)
            {
                _transformObject.gameObject.SetActive(false);
                return;
            }
            _transformObject.gameObject.SetActive(true);
        }

        //scan for ground.
        if (gameObject.scene.GetPhysicsScene().SphereCast(transform.position + new Vector3(0, _groundDetectionAdjust, 0),
                                    _groundDetectRadius, Vector3.down, out var _hitInfo, _groundDetectLength, LayerMask.GetMask("Default", "Ground")))
        {
            // The cast starts _groundDetectionAdjust above the object and runs _groundDetectLength
            // down, so defaults 1.5 and 10.5 reach 9 units below the pivot, plus the 1.25 sphere
            // radius.
            _hitPointNormal = _hitInfo.normal;

            if (_objectRend)
            {
                _objectRend.enabled = true;
            }

            if (_applyRotationAngle)
            {
                if (_useLocalRotation)
                {
                    // LookRotation aims the target's forward axis along the surface normal,
                    // pointing it out of the ground.
                    _transformObject.localRotation = Quaternion.LookRotation(_hitPointNormal);
                }
                else
                {
                    if (_hitPointNormal != Vector3.zero)
                    {
                        _transformObject.rotation = Quaternion.LookRotation(_hitPointNormal);
                    }
                }
            }

            if (_snapToGround)
            {
                if (_useLocalPosition)
                {
                    _transformObject.position = _hitInfo.point;
                    // The offset is added after the world snap, so it is measured in the parent's
                    // space rather than world space.
                    _transformObject.localPosition += _snapPositionAdjust;
                }
                else
                {
                    _transformObject.position = _hitInfo.point + _snapPositionAdjust;
                }
            }
        }
        else if (_objectRend)
        {
            // Hidden when no ground is in range; the target keeps its last position and rotation.
            _objectRend.enabled = false;
        }

    }
}
