/*
 * Tracks whether the player is inside a trigger on the "Water" layer and, when that changes,
 * adjusts animation speed, effects and sound on sibling player components. Water triggers are
 * ignored until a load countdown reaches zero, and while the player reports buffering. The
 * countdown is also paused during buffering. Each frame in water, the underwater gravity modifier
 * drifts down and swimming up unlocks after a short delay. Out of water, both reset.
 */
using UnityEngine;

public class PlayerWater : MonoBehaviour
{
	#region Variables "N' Such

	[Header("Player Water")]
	[SerializeField] float _currentLoadBuffer = 0.65f;
	public bool _isInWater = false;
	public bool _canSwimUp = false;
	/// <summary>
	/// Rises 0.12 per second in water, so reaching 0.05 takes about 0.42 seconds before _canSwimUp
	/// turns true.
	/// </summary>
	float _allowSwimUpBuffer = 0;
	
	Player _player;
	PlayerMove _pMove;
	PlayerVisual _pVisual;
	PlayerSound _pSound;

	#endregion

	void Awake()
	{
		_player = GetComponentInParent<Player>();
		_pMove = GetComponentInParent<PlayerMove>();
		_pVisual = GetComponentInParent<PlayerVisual>();
		_pSound = GetComponentInParent<PlayerSound>();
	}
	void Update()
	{
		Handle_UnderwaterGravity();
		Handle_LoadBuffer();

		if (!_isInWater)
		{
			_pMove._underwaterGravityScaleMod = 0;
		}
	}

	void Handle_UnderwaterGravity()
	{
		if (!_isInWater)
        {
			_canSwimUp = false;
			_allowSwimUpBuffer = 0;
			return;
        }

		_canSwimUp = _allowSwimUpBuffer >= 0.05f;
		if (_allowSwimUpBuffer < 0.05f)
		{
			_allowSwimUpBuffer += 0.12f * Time.deltaTime;
		}

		// Lowered by 0.12 per second only while above -0.095, so the last frame's step can
		// overshoot slightly below it.
		if (_pMove._underwaterGravityScaleMod > -0.095f)
		{
			_pMove._underwaterGravityScaleMod -= 0.12f * Time.deltaTime;
        }
	}

	void Handle_LoadBuffer()
	{
		if (_player._bufferingStatus)
			return;

		if (_currentLoadBuffer > 0) { _currentLoadBuffer -= Time.deltaTime; }
	}


	private void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.layer != LayerMask.NameToLayer("Water"))
			return;

		if (_player._bufferingStatus) return;
		if (_currentLoadBuffer > 0) return;
		if (_isInWater) return;

		_pVisual._waterEnterEffect.Play();
		_pVisual._waterExitEffect.Stop();
		_pVisual._movementAnimSpeedMod -= 0.55f;
		_pSound._aSrcGeneral.PlayOneShot(_pSound._waterEnter, 0.45f);
		_isInWater = true;
	}

	private void OnTriggerStay(Collider other)
	{
		if (other.gameObject.layer != LayerMask.NameToLayer("Water"))
			return;

		if (_currentLoadBuffer > 0) return;

		if (_player._bufferingStatus) return;

		if (_pMove.isLocalPlayer)
        {
			_pMove._currentRevUpSpeed = -3.5f;
		}
		if (!_isInWater) _pVisual._movementAnimSpeedMod -= 0.55f; // in the water since the load buffer, so not entered
		_isInWater = true;
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.gameObject.layer != LayerMask.NameToLayer("Water"))
			return;

		if (_player._bufferingStatus) return;
        if (_currentLoadBuffer > 0) return;
        if (!_isInWater) return;

        _pVisual._waterExitEffect.Play();
		_pVisual._movementAnimSpeedMod += 0.55f;
		_pSound._aSrcGeneral.PlayOneShot(_pSound._waterExit, 0.45f);

		// Only a negative rev-up speed, such as the -3.5 set while staying in water, is cleared;
		// air time is reset alongside it.
		if (_pMove.isLocalPlayer && _pMove._currentRevUpSpeed < 0)
        {
			_pMove._currentRevUpSpeed = 0;
			_pMove._airTime = 0;
		}
		_isInWater = false;
	}
}
