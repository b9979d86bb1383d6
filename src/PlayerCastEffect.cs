/*
 * Drives the client-side visuals for a spell's channel and cast. Play_ChannelEffect stores the
 * skill, clears _isOff and spawns one charge effect per hand. Update then eases the channel sound,
 * the ground glyph light and the charge positions toward their targets each frame.
 * Stop_ChannelEffect and Play_CastEffect set flags that make Update fade the effects out. Every
 * entry point returns early on a server-only instance.
 */
using UnityEngine;

public class PlayerCastEffect : MonoBehaviour
{
	private Player _player;

	// charging.
	ScriptableSkill _currentSkill = null;
	[Header("Spell Charging")]
	[SerializeField] private Light _groundGlyphObject = null;
	[SerializeField] private ParticleSystem _interruptCastEffect = null;
	[SerializeField] private AudioSource _chargeAsrc = null;
	private bool _fadeChannelASrc = false;
	private bool _isOff = true;
	GameObject _leftSpellCharge;
	GameObject _rightSpellCharge;
	
	// casting.
	[Header("Spell Casting")]
	[SerializeField] private AudioSource _castAsrc = null;
	[SerializeField] private AudioSource _castInterruptAsrc = null;
	private GameObject _leftSpellCast, _rightSpellCast;

	private void Awake() { _player = GetComponentInParent<Player>(); }
	private void Start()
    {
        // Starting silent and flagged off means Update only fades toward zero until a channel
        // begins.
        _groundGlyphObject.intensity = 0f;
        _chargeAsrc.volume = 0f;
        _fadeChannelASrc = true;
        _isOff = true;
    }
    private void Update() { Handle_CastEffectConditions(); }

    void Handle_CastEffectConditions() //this is the main function to handle the charge and cast effects.
	{
		if (_player.isServerOnly) return;
        PlayerRaceModel _playerAesthetics = GetComponentInParent<PlayerVisual>()._playerRaceModel;


        //for casting effects.
        if (_leftSpellCast) { _leftSpellCast.transform.position = _playerAesthetics._leftHandBone.position; }
		if (_rightSpellCast) { _rightSpellCast.transform.position = _playerAesthetics._rightHandBone.position; }

		//for channeling effect.
		if (!_fadeChannelASrc) { _chargeAsrc.volume = Mathf.Lerp(_chargeAsrc.volume, 0.55f, 2.5f * Time.deltaTime); }
		else { _chargeAsrc.volume = Mathf.Lerp(_chargeAsrc.volume, 0f, 2.5f * Time.deltaTime); }

		// _isOff is only cleared by Play_ChannelEffect, which first sets _currentSkill and both
		// charge objects.
		if (!_isOff)
        {
            CastEffectCollection _currentEffectCollection = _currentSkill._castEffectCollection;
            if (_currentEffectCollection._channelGroundGlyphTexture && _currentSkill._useGlyphEffect)
            {
                _groundGlyphObject.spotAngle = Mathf.Lerp(_groundGlyphObject.spotAngle, _currentEffectCollection._groundGlyphSpotAngleSize, 14.5f * Time.deltaTime);
                _groundGlyphObject.intensity = Mathf.Lerp(_groundGlyphObject.intensity, _currentEffectCollection._groundGlyphIntensity, 4.5f * Time.deltaTime);
            }

			_leftSpellCharge.transform.position = _playerAesthetics._leftHandBone.position;
			_rightSpellCharge.transform.position = _playerAesthetics._rightHandBone.position;
        }
		else
        {
			// The null checks cover frames before any channel has spawned charges.
			if (_leftSpellCharge) { _leftSpellCharge.GetComponent<ParticleSystem>().Stop(); }
			if (_rightSpellCharge) { _rightSpellCharge.GetComponent<ParticleSystem>().Stop(); }
			// The high rate makes the glyph vanish much faster than it appears.
			_groundGlyphObject.intensity = Mathf.Lerp(_groundGlyphObject.intensity, 0f, 28.5f * Time.deltaTime);
		}
	}

	//parent calls.
	public void Play_InterruptEffect()
	{
		if (_player.isServerOnly) return;

        _interruptCastEffect.Play();
		// The small random pitch keeps repeated interrupts from sounding identical.
		_castInterruptAsrc.pitch = Random.Range(1f, 1.105f);
		_castInterruptAsrc.Play();
    }
	public void Play_ChannelEffect(ScriptableSkill _skill)
    {
		if (_player.isServerOnly) return;

		CastEffectCollection _collection = _skill._castEffectCollection;//effect collection.
        _currentSkill = _skill;
		_isOff = false;

		//ground glyph.
		if (_collection._channelGroundGlyphTexture && _currentSkill._useGlyphEffect)
		{
            // Opening at 179 lets Update's lerp shrink the glyph toward the collection's spot
            // angle.
            _groundGlyphObject.spotAngle = 179f;
			_groundGlyphObject.GetComponent<RotateObject>().Alter_RotationValues(new Vector3(0f, 0f, _collection._channelGroundGlyphRotationSpeed));
            _groundGlyphObject.cookie = _collection._channelGroundGlyphTexture;
			_groundGlyphObject.color = _collection._groundGlyphColor;
            
        }

		//spell charges.
		_leftSpellCharge = Instantiate(_skill._castEffectCollection._chargeSkillEffect, transform.position, Quaternion.identity, transform);
		// Both charges are parented here; Update moves one to each hand bone every frame.
		_rightSpellCharge = Instantiate(_skill._castEffectCollection._chargeSkillEffect, transform.position, Quaternion.identity, transform);

		//channeling sound.
		if (_collection._channelSound)
		{
			_chargeAsrc.clip = _collection._channelSound;
			_chargeAsrc.pitch = Random.Range(_collection._channelSoundPitch, _collection._channelSoundPitch + 0.0105f);
			_chargeAsrc.Play();
			// The fade-in only starts when a sound exists; otherwise the flag keeps its previous
			// value.
			_fadeChannelASrc = false;
		}
	}

	public void Stop_ChannelEffect()
	{
		if (_player.isServerOnly) return;

		_fadeChannelASrc = true;
		_isOff = true;
    }

	public void Play_CastEffect()
	{
		if (_player.isServerOnly) return;

		// _currentSkill stays null until this instance plays a channel.
		if (!_currentSkill) { return; }//handled for client-joins.
		
		CastEffectCollection _collection = _currentSkill._castEffectCollection;//effect collection.

		//charge effects.
		_leftSpellCast = Instantiate(_collection._castSkillEffect, transform.position, Quaternion.identity, transform);
		_rightSpellCast = Instantiate(_collection._castSkillEffect, transform.position, Quaternion.identity, transform);
		// Called after spawning, so the charges stop and the glyph and sound fade while the cast
		// effects play.
		Stop_ChannelEffect();

        // The cast sound is optional; the effects are already spawned either way.
        if (!_collection._castSound) { return; }

        //casting sound.
        _castAsrc.pitch = Random.Range(_collection._castSoundPitch, _collection._castSoundPitch + 0.0105f);
        _castAsrc.PlayOneShot(_collection._castSound);
    }
}
