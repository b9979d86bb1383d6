/*
 * Drives one pooled projectile from enable to return. OnEnable resets the runtime copies of speed
 * and lifetime. FixedUpdate schedules a one-time launch and checks for ground, while Update counts
 * down lifetime and can follow a parent. Hits arrive through OnTriggerEnter or the public
 * Projectile_CollideCallback, which can also stretch lifetime and speed. Every stop path goes
 * through Init_StopProjectile, which runs once per activation, freezes the body, fires stop
 * effects and delayed spawns, and hands the object back to PoolManager after 3.5 seconds. Visual
 * and audio changes happen only when the main player shares this object's scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class ProjectileObject : MonoBehaviour
{
    private Rigidbody _rb = null;
    private DamageCollider _dmgCollider = null;

    [Header("Spawn Conditions")]
    [SerializeField] private bool _delaySpawnsOnAwake = true;
    [SerializeField] private bool _delaySpawnsOnStop = false;
    /// <summary>
    /// Each entry is spawned from the pool after its _timeDelay, either on enable or on stop
    /// depending on the flags, and the name of _objectToSpawn is used as the pool key.
    /// </summary>
    public DelaySpawn[] _delaySpawns;
    [SerializeField] private bool _endSpawnsOnStop = false;

    [Header("Projectile Transform")]
    public Transform _parentTransform = null;
    public Vector3 _offsetPosition = Vector3.zero;
    public bool _applyPositionToParent = false;
    public bool _applyRotationToParent = true;


    [Header("Projectile Speed")]
    [SerializeField] private float _projectileForwardSpeed = 125f;
    [SerializeField] private float _forwardSpeedModifyOnCollide = 0f;
    [SerializeField] private float _timeBeforeMovement = 0f;
    [SerializeField] private bool _stackSpeedModify = false;
    [SerializeField] private bool _alwaysKinematic = false;
    /// <summary>
    /// Runtime copies of the serialized speed and lifetime. OnEnable restores them, so collision
    /// modifiers from an earlier pooled use do not carry over.
    /// </summary>
    private float _currentProjectileForwardSpeed = 0f;
    private bool _speedModfied = false;
    /// <summary>
    /// _isStopped blocks lifetime, physics and trigger handling until the next OnEnable.
    /// _initMovement marks that the launch velocity has been applied.
    /// </summary>
    private bool _isStopped = false;
    private bool _initMovement = false;

    [Header("Projectile Gravity")]
    [SerializeField] private float _gravity = 0f;
    [SerializeField] private float _projectileUpwardsForce = 0f;

    [Header("Projectile Lifetime")]
    [SerializeField] private float _projectileLifetime = 4.5f;
    [SerializeField] private float _lifeTimeModifyOnCollide = 0f;
    [SerializeField] private bool _stackLifeTimeModify = true;
    private float _currentLifetimeValue = 0f;
    private bool _lifeTimeModified  = false;

    [Header("Projectile Collision Callback")]
    [SerializeField] private bool _stopOnGroundCollide = true;
    [SerializeField] private bool _stopOnEntityCollide = true;
    [SerializeField] private bool _disableDamageColliderOnStop = false;
    [SerializeField] private bool _stopIfOnSeperateScene = false;
    [SerializeField] private bool _stopVelocityOnEntityCollide = false;

    [Header("Projectile Visual")]
    [SerializeField] private GameObject _projectileVisual = null;
    [SerializeField] private GameObject[] _visualsToHideOnStopped;
    [SerializeField] private ParticleSystem _projectileOnStopEffect = null;
    private ParticleSystem[] _particleCache;

    [Header("Camera Shake")]
    [SerializeField] private float _distanceToShakeCamera = 0f;

    [Header("Projectile Audio")]
    [SerializeField] private AudioSource _aSrcOnStop = null;
    private AudioSource[] _aSrcCache;

    #region MonoBehaviours
    private void OnValidate()
    {
        // Keeps the spawn flags exclusive: awake wins over stop, and ending spawns on stop clears
        // spawning on stop, because StopAllCoroutines in Init_StopProjectile would cancel spawns
        // started just before it.
        if(_delaySpawnsOnAwake)
            _delaySpawnsOnStop = false;

        if (_delaySpawnsOnStop)
            _delaySpawnsOnAwake = false;

        if (_endSpawnsOnStop)
            _delaySpawnsOnStop = false;

        // Negative delays are clamped to zero so the Invoke in FixedUpdate always gets a
        // non-negative time.
        if (_timeBeforeMovement < 0f)
            _timeBeforeMovement = 0f;
    }

    public virtual void Awake()
    {
        // Components are looked up once here, and OnEnable and the stop logic reuse them on every
        // trip through the pool.
        _rb = GetComponent<Rigidbody>();
        _dmgCollider = GetComponentInChildren<DamageCollider>();
        _aSrcCache = GetComponentsInChildren<AudioSource>();
        _particleCache = GetComponentsInChildren<ParticleSystem>();
    }

    public virtual void OnEnable()
    {
        // When the main player is in another scene, this disables the audio, stops the playOnAwake
        // particles and hides the main visual. Projectiles simulated in other loaded scenes
        // therefore stay silent and unseen. Without a main player none of this runs.
        if(Player._mainPlayer)
        {
            for(int i =0 ; i < _aSrcCache.Length; i++)
            {
                _aSrcCache[i].enabled = Player._mainPlayer.gameObject.scene == gameObject.scene;
            }

            for(int i = 0; i < _particleCache.Length; i++)
            {
                if (_particleCache[i].main.playOnAwake && Player._mainPlayer.gameObject.scene != gameObject.scene)
                {
                    _particleCache[i].Stop();
                }
            }

            if (_projectileVisual)
            {
                _projectileVisual.SetActive(Player._mainPlayer.gameObject.scene == gameObject.scene);
            }

            // Visuals hidden by the last stop are restarted: objects with a particle system are
            // replayed and all others are reactivated.
            if (_visualsToHideOnStopped.Length > 0)
            {
                for(int i = 0; i < _visualsToHideOnStopped.Length; i++)
                {
                    if (_visualsToHideOnStopped[i].GetComponent<ParticleSystem>())
                    {
                        _visualsToHideOnStopped[i].GetComponent<ParticleSystem>().Play();
                    }
                    else
                    {
                        _visualsToHideOnStopped[i].SetActive(true);
                    }
                }
            }
        }

        _currentProjectileForwardSpeed = _projectileForwardSpeed;
        _currentLifetimeValue = _projectileLifetime;
        _speedModfied = false;
        _lifeTimeModified = false;

        // The collider must be re-enabled here, because Update stops the projectile whenever
        // _disableCollider is still set from a previous use.
        if (_dmgCollider)
        {
            _dmgCollider._pooledBuffers.Clear();
            _dmgCollider._disableCollider = false;
        }

        if (!_alwaysKinematic)
            _rb.isKinematic = false;

        _rb.velocity = Vector3.zero;
        // The offset is added to whatever position the object has at enable time, not to the
        // parent's position.
        transform.position += _offsetPosition;

        _isStopped = false;
        _initMovement = false;

        if (_delaySpawnsOnAwake)
            Init_DelaySpawns();
        
        // The shake fires once at spawn, only if the main player is within _distanceToShakeCamera.
        // A value of zero turns it off.
        if(_distanceToShakeCamera > 0f)
        {
            if (Player._mainPlayer)
            {
                var _distanceToShake = Vector3.Distance(transform.position, Player._mainPlayer.transform.position);

                if (_distanceToShake <= _distanceToShakeCamera)
                {
                    CameraFunction._current.MyShaker.Shake(CameraFunction._current.ShakePreset,null);
                }
            }
        }
    }

    void Init_DelaySpawns()
    {
        for (int i = 0; i < _delaySpawns.Length; i++)
        {
            StartCoroutine(SpawnDelay_Object(i));
        }
    }

    IEnumerator SpawnDelay_Object(int _index)
    {
        // Each spawned object takes this projectile's position and rotation at the moment its
        // delay ends. It inherits _parentTransform as the owner for both its ProjectileObject and
        // its DamageCollider.
        yield return new WaitForSeconds(_delaySpawns[_index]._timeDelay);

        var _skillObj = PoolManager._current.RequestObject(_delaySpawns[_index]._objectToSpawn.name, 0f);
        _skillObj.transform.SetPositionAndRotation(transform.position, transform.rotation);

        ProjectileObject _projectileObj = _skillObj.GetComponent<ProjectileObject>();
        _projectileObj._parentTransform = _parentTransform;

        DamageCollider _subDmgCollider = _skillObj.GetComponentInChildren<DamageCollider>();
        _subDmgCollider._parentObject = _projectileObj._parentTransform.gameObject;
        _subDmgCollider.Get_ParentObjectInfo(_projectileObj._parentTransform.gameObject);

        _skillObj.transform.SetParent(_parentTransform);
        _skillObj.transform.SetParent(null);
    }

    public virtual void Update()
    {
        Handle_ProjectileLifetime();

        // Following the parent forces the body to kinematic every frame, so physics does not fight
        // the direct position writes.
        if (_parentTransform && _applyPositionToParent)
        {
            _rb.isKinematic = true;
            transform.position = _parentTransform.position + _offsetPosition;
        }

        // A damage collider that was disabled elsewhere, or by the stop itself, ends the
        // projectile. Repeated calls return at once through the _isStopped guard.
        if (_dmgCollider && _dmgCollider._disableCollider)
        {
            Init_StopProjectile();
        }

        if (_parentTransform && _parentTransform.gameObject.scene != gameObject.scene && _stopIfOnSeperateScene)
        {
            Init_StopProjectile();
        }
    }

    void Handle_ProjectileLifetime()
    {
        // A lifetime of zero or less means the projectile never expires by time. Example: a
        // lifetime of 4.5 counts down by frame time and stops the projectile after about 4.5
        // seconds, and a collision bonus of 2 received with 1.0 left gives 3.0 more.
        if(_projectileLifetime <= 0f || _isStopped)
        {
            return;
        }
        else
        {
            if(_currentLifetimeValue > 0f)
            {
                _currentLifetimeValue -= Time.deltaTime;
            }

            if(_currentLifetimeValue <= 0f)
            {
                Init_StopProjectile();
            }
        }
    }

    public virtual void FixedUpdate()
    {
        if (_isStopped)
        {
            return;
        }

        // Gravity is applied only after launch, as a velocity change. Inside FixedUpdate,
        // Time.deltaTime equals the fixed step, so with _gravity 10 and a 0.02 step the body gains
        // 0.2 of downward speed each step.
        if (_initMovement)
        {
            _rb.AddForce(_gravity * Time.deltaTime * Vector3.down, ForceMode.VelocityChange);
        }

        var _collideLayer = LayerMask.GetMask("Ground");
        var _pScene = gameObject.scene.GetPhysicsScene();

        // The forward ray starts 3.5 units behind the projectile and runs 6.5 units, covering from
        // 3.5 behind to 3 ahead. This catches ground that was crossed between physics steps.
        if (_pScene.Raycast(
            transform.position + (-transform.forward * 3.5f),
            transform.forward,
            6.5f,
            _collideLayer) && _stopOnGroundCollide)
        {
            Init_StopProjectile();
        }

        // The downward check applies only to falling projectiles (_gravity above zero) and stops
        // them within 1.5 units of the ground.
        if (_pScene.Raycast(
            transform.position, 
            Vector3.down, 
            1.5f,
            _collideLayer) && _stopOnGroundCollide && _gravity > 0f)
        {
            Init_StopProjectile();
        }

        // Negative collision modifiers can push the runtime speed below zero, so it is clamped
        // before Init_Movement reads it.
        if (_currentProjectileForwardSpeed < 0f)
            _currentProjectileForwardSpeed = 0f;

        // The launch is scheduled only once: _initMovement blocks it after launch, and IsInvoking
        // blocks a second pending call during the delay. Init_StopProjectile cancels the launch if
        // the projectile stops first.
        if(!_initMovement && !_alwaysKinematic && !IsInvoking("Init_Movement"))
        {
            Invoke(nameof(Init_Movement), _timeBeforeMovement);
        }

    }

    void Init_Movement()
    {
        // Velocity is first overwritten with the upward part, then forward speed is added along
        // the local forward axis. With speed 125 and a 0.02 fixed step, 125 × 85 × 0.02 = 212.5
        // forward.
        _rb.velocity = _projectileUpwardsForce * 85f * Time.fixedDeltaTime * Vector3.up;

        var _projFwdForce = _currentProjectileForwardSpeed * 85f * Time.fixedDeltaTime * Vector3.forward;

        _rb.AddRelativeForce(_projFwdForce, ForceMode.VelocityChange);

        _initMovement = true;
    }

    public virtual void OnTriggerEnter(Collider _other)
    {
        if (_isStopped)
        { 
            return;
        }

        // Contact with the object recorded as the damage collider's parent is ignored, so the
        // projectile does not stop on its own owner.
        if (_dmgCollider && _other.gameObject == _dmgCollider._parentObject)
        {
            return;
        }

        if (_stopOnGroundCollide && 
            _other.gameObject.layer == LayerMask.NameToLayer("Ground"))
        {
            Init_StopProjectile();
        }

        // Without a DamageCollider, any trigger stops the projectile here. With one, stops on
        // entity hits go only through Projectile_CollideCallback, which nothing in this class
        // calls.
        if(_stopOnEntityCollide)
        {
            if (!_dmgCollider)
            {
                Init_StopProjectile();
            }
        }
    }

    public void Projectile_CollideCallback()
    {
        // The stop runs before the speed modifier. With _stopOnEntityCollide set, the extra
        // forward force is therefore skipped and only the stored values change.
        if(_stopOnEntityCollide && !_isStopped)
        {
            Init_StopProjectile();
        }

        // Setting the body to kinematic after the stop freezes it in place, even though
        // Init_StopProjectile may have left it non-kinematic.
        if (_stopVelocityOnEntityCollide)
            _rb.isKinematic = true;

        Modify_ProjectileLifeTime();
        Modify_ProjectileSpeed();
    }


    void Modify_ProjectileLifeTime()
    {
        // A value of zero turns the modifier off. Without stacking it applies once per activation,
        // because OnEnable clears the flag.
        if(_lifeTimeModifyOnCollide == 0f) 
        { 
            return;  
        }

        if(!_stackLifeTimeModify && _lifeTimeModified)
        {
            return;
        }

        _currentLifetimeValue += _lifeTimeModifyOnCollide;

        _lifeTimeModified = true;
    }

    void Modify_ProjectileSpeed()
    {
        if(_forwardSpeedModifyOnCollide == 0f) { return; }

        if (!_stackSpeedModify && _speedModfied)
        {
            return;
        }

        // The stored speed always changes, but extra force is applied only in flight. Before
        // launch, Init_Movement picks up the new value instead.
        _currentProjectileForwardSpeed += _forwardSpeedModifyOnCollide;
        if (_initMovement && !_isStopped)
            _rb.AddRelativeForce(_forwardSpeedModifyOnCollide * 85f * Time.fixedDeltaTime * Vector3.forward, ForceMode.VelocityChange);

        _speedModfied = true;
    }

    void Init_StopProjectile()
    {
        // This guard makes every later call do nothing until OnEnable clears _isStopped.
        if (_isStopped)
        {
            return;
        }

        // Hiding visuals and playing the stop effect happen only in the main player's scene,
        // matching the check in OnEnable.
        if (Player._mainPlayer && Player._mainPlayer.gameObject.scene == gameObject.scene)
        {

            if (_visualsToHideOnStopped.Length > 0)
            {
                for (int i = 0; i < _visualsToHideOnStopped.Length; i++)
                {
                    if (_visualsToHideOnStopped[i].GetComponent<ParticleSystem>())
                    {
                        _visualsToHideOnStopped[i].GetComponent<ParticleSystem>().Stop();
                    }
                    else
                    {
                        _visualsToHideOnStopped[i].SetActive(false);
                    }
                }
            }

            if (_projectileOnStopEffect)
            {
                _projectileOnStopEffect.Play();
            }
        }

        // A non-kinematic body with zero velocity can still react to physics while it rests;
        // _alwaysKinematic objects stay kinematic.
        if(!_alwaysKinematic)
            _rb.isKinematic = false;
        else
            _rb.isKinematic = true;

        _rb.velocity = Vector3.zero;

        _isStopped = true;
        // Cancelling the pending launch keeps a delayed Init_Movement from pushing the stopped
        // projectile forward.
        CancelInvoke(nameof(Init_Movement));

        if (_disableDamageColliderOnStop && _dmgCollider)
        {
            _dmgCollider._disableCollider = true;
        }

        if(_delaySpawnsOnStop)
            Init_DelaySpawns();
        
        if(_aSrcOnStop)
        {
            // Pitch is randomised slightly on each stop so repeated impacts do not sound
            // identical.
            _aSrcOnStop.pitch = Random.Range(0.9874612f, 1.156439f);
            _aSrcOnStop.Play();
        }

        if(_endSpawnsOnStop)
        {
            // Ends any delayed spawns still waiting since OnEnable.
            StopAllCoroutines();
        }

        // Any pending return is restarted, so the object goes back to the pool 3.5 seconds after
        // this stop.
        if(IsInvoking("ReturnObjectToPool"))
            CancelInvoke("ReturnObjectToPool");

        Invoke(nameof(ReturnObjectToPool), 3.5f);
    }

    /// <summary>
    /// Hands this object to PoolManager's container. Runtime flags are reset in OnEnable, not here.
    /// </summary>
    void ReturnObjectToPool() => PoolManager._current.Init_ReturnObjectToContainer(this.gameObject);
    #endregion
}
