/*
 * Drives one gunman, enemy or civilian, through setup, shooting, death and the level outcome.
 * Awake registers it with LevelManager, spawns a Gun under each holder and subscribes to
 * GameplayEvents, and each ShootEvent fires every held gun until its bullets run out. TakeDamage
 * stores a hit and Update forwards it to the Damageable component, while IDamageable.Damage runs
 * GunmanDead and throws the ragdoll. Static sets and flags, shared by all gunmen, track alive
 * enemies and armed gunmen, and LateUpdate reads them to raise the boss-killed or level-complete
 * path. A civilian's death fails the level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DradaVia;
using DradaVia.Utils;

[ExecuteInEditMode]
public class Gunman : MonoBehaviour, IDamageable
{
    /// <summary>
    /// Local x of the first bullet sprite in the container; each further sprite sits 0.2 further
    /// left (see CreateBullets).
    /// </summary>
    private const float BULLET_SPRITE_INIT_X_OFFSET = -0.4f;

    [SerializeField] private Animator[] m_ragdollAnimators = default;
    private Animator m_animator = default;

    [SerializeField] private GameObject m_gun;
    [SerializeField] private GameObject m_vipGun;
    /// <summary>
    /// Awake spawns one gun under each holder and aims it along the holder's horizontal direction
    /// from the gunman's centre; OnDrawGizmos draws the same direction.
    /// </summary>
    [SerializeField] private GameObject[] m_gunHolders = default;
    /// <summary>
    /// Index 0 is treated as the main body: GetRigidbody returns it, and hits and torque are
    /// applied to it.
    /// </summary>
    [SerializeField] private Rigidbody[] m_ragdollRB = { };
    [SerializeField] private SkinnedMeshRenderer m_body = default;
    [SerializeField] private GameObject m_bulletSpriteContainer = default;
    [SerializeField] private GameObject m_protectNotice = default;
    [SerializeField] Transform m_hats = default;
    [SerializeField] Transform m_faceDeco = default;

    public SkinnedMeshRenderer Body
    {
        get { return m_body; }
    }

    public List<Gun> Guns
    {
        get { return m_heldGuns; }
    }

    /// <summary>
    /// Every non-civilian counts as an enemy, the boss included.
    /// </summary>
    public bool IsEnemy
    {
        get { return !m_civilian; }
    }

    public bool IsBoss
    {
        get { return m_isBoss; }
    }

    public bool CanShoot
    {
        get { return m_canShoot; }
    }

    /// <summary>
    /// Only records the hit, and Update passes it on. A hit on a civilian also sets
    /// s_forceGameOver, which stops a boss death in the same round from counting as a boss kill.
    /// </summary>
    public void TakeDamage(Vector3 hitDir, Vector3 hitPos)
    {
        m_hitDirection = hitDir;
        m_hitPosition = hitPos;

        if (m_civilian)
        {
            s_forceGameOver = true;
        }

        m_takeDamage = true;
    }

    /// <summary>
    /// Spawns the current cosmetic's hit effect, if there is one, under the skinned mesh's root
    /// bone so it follows the falling ragdoll.
    /// </summary>
    private void HitVFX(Vector3 hitPos)
    {
        GameObject _vfx = ProjectCosmetics.Instance.GetVFXForCurrentCosmetic();
        if (_vfx != null)
        {
            Instantiate(_vfx, hitPos, Quaternion.identity, m_body.rootBone);
        }
    }

    #region MONOBEHAVIOUR
    [HeaderAttribute("IS BOSS?")]
    [SerializeField] private bool m_isBoss = false;
    [HeaderAttribute("DESIGN USE BELOW")]
    [SerializeField] private bool m_civilian = false;
    [SerializeField] private bool m_stationary = false;
    [Tooltip("Number of bullets the gunman has. -1 = Infinite")][Range(0, 8)][SerializeField] private int m_bulletCount;
    /// <summary>
    /// Awake sets this to true whatever the inspector holds, so the bullet-count limit in the shoot
    /// handler and the counted sprites in CreateBullets apply only while it is false.
    /// </summary>
    [SerializeField] private bool m_infiniteBullets;
    private bool m_killed = false;
    private Damageable m_damageable;
    private bool m_canShoot = false;
    private int m_bulletsShot = 0;

    /// <summary>
    /// Shared by all gunmen: once it is set, GunmanDead and LateUpdate stop acting, so the level is
    /// completed at most once until Awake clears it.
    /// </summary>
    private static bool s_levelCompleteNotified = false;
    private static bool s_forceGameOver;

    /// <summary>
    /// s_gameOver is set by a civilian's death and keeps LateUpdate from completing the level;
    /// s_bossKilled is raised by the boss's death and consumed by the next LateUpdate.
    /// </summary>
    private static bool s_gameOver = false;
    private static bool s_bossKilled = false;

    private Vector3 m_hitDirection = Vector3.zero;
    private Vector3 m_hitPosition = Vector3.zero;
    /// <summary>
    /// While this is set, Update forwards the stored hit every frame; IDamageable.Damage ignores
    /// calls after the first through m_killed.
    /// </summary>
    private bool m_takeDamage = false;
    private Rigidbody[] m_hatsRB;
    private InputController m_inputController;
    /// <summary>
    /// Runs in the editor too because of ExecuteInEditMode. Only in play mode does it reset the
    /// shared statics, subscribe to events, register with LevelManager and spawn guns; in edit mode
    /// it just strips the aim LineRenderers. Each gunman's Awake resets the static flags, so they
    /// start clean for every newly loaded set of gunmen.
    /// </summary>
    private void Awake()
    {
        m_infiniteBullets = true;
        // Includes inactive children, so every hat's body is frozen now and released on death.
        m_hatsRB = m_hats.GetComponentsInChildren<Rigidbody>(true);
      
        s_levelCompleteNotified = false;
        

        m_inputController = GetComponent<InputController>();

        if (UnityEngine.Application.isPlaying)
        {
            s_forceGameOver = false;
            s_bossKilled = false;
            s_gameOver = false;
                      

            GameplayEvents.ShootEvent += GameplayEvents_ShootEvent;
            GameplayEvents.LevelComplete += GameplayEvents_LevelComplete;
            GameplayEvents.ResetLevelEvent += GameplayEvents_ResetLevelEvent;
            GameplayEvents.GameStarted += GameplayEvents_GameStarted;
            GameplayEvents.LevelTransitionFinished += GameplayEvents_LevelTransitionFinished;
            GameplayEvents.PostResetLevelEvent += GameplayEvents_PostResetLevelEvent;

            if (m_isBoss)
            {
                LevelManager.Instance.LevelBoss = this;
            }

            if (!m_civilian)
            {
                // Enemies join the shared alive set, and LateUpdate completes the level once that
                // set is empty.
                s_aliveEnemies.Add(this);
                m_protectNotice.SetActive(false);
                LevelManager.Instance.RegisterEnemyGunman(this);
            }
            else
            {
                // On level 0 the civilian's protect notice stays hidden here and is shown only
                // when GameStarted arrives.
                bool isFirstLevel = LevelManager.Instance.Level == 0;
                m_protectNotice.SetActive(!isFirstLevel);
                if (!isFirstLevel)
                {
                    StartCoroutine(HideProtectNotice());
                }
                LevelManager.Instance.RegisterPlayerGunman(this);
            }
            m_animator = GetComponent<Animator>();
            m_damageable = GetComponent<Damageable>();
            m_damageable.RegisterDamageable(this);

            // Civilians use the GREEN material and enemies the RED one.
            m_body.material = m_civilian ? GunmanSettings.Instance.GetMaterialForColour(Colours.GREEN) : GunmanSettings.Instance.GetMaterialForColour(Colours.RED);

            // Ragdoll and hat bodies stay kinematic, moved by animation, until GunmanDead releases
            // them.
            foreach (Rigidbody _rb in m_ragdollRB)
            {
                _rb.isKinematic = true;
            }

            foreach (Rigidbody hat_rb in m_hatsRB)
            {
                hat_rb.isKinematic = true;
            }

            // A civilian spawns m_vipGun instead of m_gun when Ellavio.GetSubscribed() is true;
            // apart from the prefab, both branches do the same work.
            if (!IsEnemy && Ellavio.GetSubscribed())
            {
                foreach (GameObject gunHolder in m_gunHolders)
                {
                    GameObject _gun = Instantiate(m_vipGun, gunHolder.transform.position, gunHolder.transform.rotation, gunHolder.transform);
                    // Aim is the holder's offset from the gunman, flattened to the ground: a
                    // holder at (0.5, 1.2, 0.5) relative gives (0.707, 0, 0.707).
                    Vector3 dir = gunHolder.transform.position - transform.position;
                    dir.y = 0;
                    dir.Normalize();
                    Gun _script = null;
                    // Instances without a Gun component stay under the holder but are never fired
                    // or dropped.
                    if (_gun.GetComponent<Gun>() != null)
                    {
                        _script = _gun.GetComponent<Gun>();
                    }

                    if (_script)
                    {
                        _script.transform.forward = dir;
                        m_heldGuns.Add(_script);
                    }
                }
            }
            else
            {
                foreach (GameObject gunHolder in m_gunHolders)
                {
                    GameObject _gun = Instantiate(m_gun, gunHolder.transform.position, gunHolder.transform.rotation, gunHolder.transform);
                    Vector3 dir = gunHolder.transform.position - transform.position;
                    dir.y = 0;
                    dir.Normalize();
                    Gun _script = null;
                    if (_gun.GetComponent<Gun>() != null)
                    {
                        _script = _gun.GetComponent<Gun>();
                    }

                    if (_script)
                    {
                        _script.transform.forward = dir;
                        m_heldGuns.Add(_script);
                    }
                }
            }
            
            // Only gunmen that got at least one Gun take part in the out-of-bullets check.
            if (m_heldGuns.Count > 0)
            {
                s_gunmenWithGuns.Add(this);
            }
            m_inputController.Stationary = m_stationary;
        }
        else
        {
           
            RemoveDebugAimLines();
        }
        // Runs in edit mode as well, so the boss hat shows in the scene view.
        SetBossHat();

        if (m_civilian)
        {
            // Only civilians subscribe, so DefeatEverybody runs the kill loop once per civilian;
            // later passes only set the same hit flags again.
            GameplayEvents.DefeatEverybody += ForceKillRemainingEnemies;
        }
    }

    /// <summary>
    /// Allows firing and, for a civilian, shows the protect notice again before the timed hide.
    /// </summary>
    void GameplayEvents_GameStarted()
    {
        if (m_civilian)
        {
            m_protectNotice.SetActive(true);
            StartCoroutine(HideProtectNotice());
        }
        m_canShoot = true;
    }
    private IEnumerator HideProtectNotice()
    {
        // protectNoticeDelay is in milliseconds: 1500 gives 1.5 s, or 3.95 s after level 0 with
        // the extra 2.45 s. In world 0 the notice is left showing after the wait.
        float delay = DradaVia.Umbrella.Instance.GameSettings.GetGameSettings().gameplaySettings.protectNoticeDelay / 1000.0f;
        if (LevelManager.Instance.Level > 0)
        {
            delay += 2.45f;
        }
        yield return new WaitForSeconds(delay);
        if (LevelManager.Instance.World != 0)
        {
            m_protectNotice.SetActive(false);
        }
    }
    /// <summary>
    /// Hides every hat and face decoration, then for a boss shows one child of each, picked by the
    /// world number wrapped by the child count: world 5 with 3 hats shows hat 2.
    /// </summary>
    private void SetBossHat()
    {
        foreach (Transform _hat in m_hats)
        {
            _hat.gameObject.SetActive(false);
        }
        foreach (Transform _face in m_faceDeco)
        {
            _face.gameObject.SetActive(false);
        }

        if (m_isBoss)
        {
            int world = LevelManager.Instance.World;
            int _hatIndex = world % m_hats.childCount;
            int _faceIndex = world % m_faceDeco.childCount;
            m_hats.GetChild(_hatIndex).gameObject.SetActive(true);
            m_faceDeco.GetChild(_faceIndex).gameObject.SetActive(true);
        }

    }

    /// <summary>
    /// Edit-mode only. It removes the LineRenderers on the gun holders with DestroyImmediate,
    /// because Destroy cannot be used outside play mode.
    /// </summary>
    private void RemoveDebugAimLines()
    {
        foreach (GameObject gunHolder in m_gunHolders)
        {
            if (gunHolder.GetComponent<LineRenderer>())
            {
                LineRenderer _line = gunHolder.GetComponent<LineRenderer>();
                if (_line != null)
                {
                    DestroyImmediate(_line);
                }
            }
        }
    }
    /// <summary>
    /// Unsubscribes the same handlers Awake added; in edit mode they were never added, and removing
    /// a handler that is not there does nothing.
    /// </summary>
    private void OnDestroy()
    {
        GameplayEvents.ShootEvent -= GameplayEvents_ShootEvent;
        GameplayEvents.LevelComplete -= GameplayEvents_LevelComplete;
        GameplayEvents.ResetLevelEvent -= GameplayEvents_ResetLevelEvent;
        GameplayEvents.GameStarted -= GameplayEvents_GameStarted;
        GameplayEvents.LevelTransitionFinished -= GameplayEvents_LevelTransitionFinished;
        GameplayEvents.PostResetLevelEvent -= GameplayEvents_PostResetLevelEvent;

        if (m_civilian)
        {
            GameplayEvents.DefeatEverybody -= ForceKillRemainingEnemies;
        }
    }
    /// <summary>
    /// Applying the hit here puts the damage in the frame's Update pass, ahead of the level checks
    /// in LateUpdate.
    /// </summary>
    private void Update()
    {
        if (m_takeDamage)
        {
            m_damageable.TakeDamage(m_hitDirection, m_hitPosition);
        }
    }

    /// <summary>
    /// Draws each holder's aim 20 units out, lifted one unit, and adds the InputController gizmos
    /// when m_toggleDebugGuns is on.
    /// </summary>
    private void OnDrawGizmos()
    {
        foreach (GameObject gunHolder in m_gunHolders)
        {
            Vector3 dir = gunHolder.transform.position - transform.position;
            dir.y = 0;
            dir.Normalize();
            if (m_toggleDebugGuns)
            {
                m_inputController.DrawGunGizmos(dir);
            }


            Gizmos.color = Color.red;
            Gizmos.DrawLine(transform.position + Vector3.up, gunHolder.transform.position + (dir * 20.0f) + Vector3.up);
        }

    }

    void GameplayEvents_LevelTransitionFinished()
    {
        m_canShoot = true;
    }

    void GameplayEvents_PostResetLevelEvent()
    {
        m_canShoot = true;
    }

    /// <summary>
    /// Runs once per gunman, and not at all once the level has been completed. It stops both
    /// animators so the ragdoll bodies take over, blocks input and firing, drops the guns, frees
    /// the ragdoll and hats, and moves the whole hierarchy to Gun.DEAD_LAYER.
    /// </summary>
    public void GunmanDead()
    {
        if (m_killed || s_levelCompleteNotified)
        {
            return;
        }

        Animator _root = GetComponent<Animator>();
        if (_root)
        {
            _root.enabled = false;
        }


        // A second Animator on the first child is disabled too; GetChild(0) needs at least one
        // child to exist.
        _root = transform.GetChild(0).GetComponent<Animator>();
        if (_root)
        {
            _root.enabled = false;
        }



        m_killed = true;
        m_canShoot = false;

        transform.GetComponent<InputController>().Disabled = true;

        // Integer Random.Range excludes the upper bound, so it returns 0 to 5 and picks one of the
        // six hit sounds.
        int index = UnityEngine.Random.Range(0, 6);

        switch (index)
        {
            case 0:
                Umbrella.Instance.Audio.PlayOneShotSFX(Umbrella.Instance.Audio.AudioSoundList.Hit_1, 1.0f, 2, 1.0f);
                break;
            case 1:
                Umbrella.Instance.Audio.PlayOneShotSFX(Umbrella.Instance.Audio.AudioSoundList.Hit_2, 1.0f, 2, 1.0f);
                break;
            case 2:
                Umbrella.Instance.Audio.PlayOneShotSFX(Umbrella.Instance.Audio.AudioSoundList.Hit_3, 1.0f, 2, 1.0f);
                break;
            case 3:
                Umbrella.Instance.Audio.PlayOneShotSFX(Umbrella.Instance.Audio.AudioSoundList.Hit_4, 1.0f, 2, 1.0f);
                break;
            case 4:
                Umbrella.Instance.Audio.PlayOneShotSFX(Umbrella.Instance.Audio.AudioSoundList.Hit_5, 1.0f, 2, 1.0f);
                break;
            case 5:
                Umbrella.Instance.Audio.PlayOneShotSFX(Umbrella.Instance.Audio.AudioSoundList.Hit_6, 1.0f, 2, 1.0f);
                break;
        }

        foreach (Gun gun in m_heldGuns)
        {
            gun.DropGun();
        }

        foreach (Rigidbody _rb in m_ragdollRB)
        {
            _rb.isKinematic = false;
        }

        // Hats are moved to the gunman's parent, keeping their world position, so their freed
        // bodies fall on their own.
        m_hats.transform.SetParent(transform.parent, true);

        foreach (Rigidbody hat_rb in m_hatsRB)
        {
            hat_rb.isKinematic = false;
        }

        foreach (BulletSprite _bullet in m_bulletSprites)
        {
            Destroy(_bullet.gameObject);
        }
        m_bulletSprites.Clear();

        // Every descendant, inactive ones included, moves to the dead layer.
        SetGunmanLayer_Recursive(this.gameObject, Gun.DEAD_LAYER);

        if (m_civilian)
        {
           
            m_protectNotice.SetActive(false);            
            // A civilian's death fails the level: the game-over screen replaces the current one,
            // the shared sets are cleared, and s_gameOver stops LateUpdate from completing the
            // level.
            GameScreenManager.ReplaceScreen(GameScreenManager.ScreenID.GAME_OVER, false);
            ResetGunmanConfig();
            GameplayEvents.SendLevelFailedEvent();
            s_gameOver = true;
        }
        else
        {                       
            s_aliveEnemies.Remove(this);
            s_gunmenWithGuns.Remove(this);

            // A boss death counts as a kill only if no civilian has been hit; LateUpdate then
            // raises the boss-killed event.
            if (m_isBoss && !s_forceGameOver)
            {
                s_bossKilled = true;

                // TRIGGER THEMED VIBRATION ( BOSS DEATH )
                PrilaLia.SimpleHaptics.Trigger(PrilaLia.SimpleHaptics.Type.HEAVU, 15, 0.1f);
                // TRIGGER THEMED SFX ( BOSS DEATH )
                Umbrella.Instance.Audio.PlayOneShotSFX(Umbrella.Instance.Audio.AudioSoundList.Ring, 1.0f, 2, 1.0f);
            }
        }
    }

    private static HashSet<Gunman> s_aliveEnemies = new HashSet<Gunman>();
    private static HashSet<Gunman> s_gunmenWithGuns = new HashSet<Gunman>();

    /// <summary>
    /// Every gunman runs this, but the statics it acts on are shared. The first gunman to run in a
    /// frame clears s_bossKilled or sets s_levelCompleteNotified, so the others find nothing to do.
    /// </summary>
    private void LateUpdate()
    {
        if (!s_levelCompleteNotified)
        {
            if (s_bossKilled && !s_gameOver)
            {
                // The enemies left die on the next Update, and the branch below then completes the level.
                s_bossKilled = false;
                GameplayEvents.SendBossKilledEvent();
                LevelManager.Instance.HandleBossKilled();
                ForceKillRemainingEnemies();
            }
            else if (s_aliveEnemies.Count == 0 && !s_gameOver)
            {
                // Set before CompleteLevel so that no other gunman's LateUpdate completes the
                // level a second time.
                s_levelCompleteNotified = true;
                ResetGunmanConfig();
                LevelManager.Instance.CompleteLevel();
            }
        }
    }

    void SetGunmanLayer_Recursive(GameObject go, int newLayer)
    {
        Transform[] _transforms = go.transform.GetComponentsInChildren<Transform>(true);

        foreach (Transform t in _transforms)
        {
            t.gameObject.layer = newLayer;

        }
    }

    #region POST GAME METHODS
    // Used to create a symbol associated to each bullet the Gunman has. The symbol is the same as the gun
    private void CreateBullets()
    {
        Vector3 offset = Vector3.zero;

        // Infinite ammo shows a single sprite marked as infinite.
        if (m_infiniteBullets)
        {
            offset.x = BULLET_SPRITE_INIT_X_OFFSET;

            GameObject _sprite = Instantiate(GunmanSettings.Instance.BulletSprite, Vector3.zero, Quaternion.identity, m_bulletSpriteContainer.transform);
            _sprite.transform.localPosition = offset;
            _sprite.transform.localRotation = Quaternion.identity;

            BulletSprite _script = _sprite.GetComponent<BulletSprite>();

            if (_script != null)
            {
                _script.InfiniteBullets();
                m_bulletSprites.Add(_script);
            }
        }
        else
        {
            for (int i = 0; i < m_bulletCount; ++i)
            {
                // Sprites run leftwards in steps of 0.2: the third (i = 2) sits at -0.4 - 0.4 =
                // -0.8.
                offset.x = BULLET_SPRITE_INIT_X_OFFSET + (-(i * 0.2f));

                GameObject _sprite = Instantiate(GunmanSettings.Instance.BulletSprite, Vector3.zero, Quaternion.identity, m_bulletSpriteContainer.transform);
                _sprite.transform.localPosition = offset;
                _sprite.transform.localRotation = Quaternion.identity;

                BulletSprite _script = _sprite.GetComponent<BulletSprite>();

                if (_script != null)
                {
                    m_bulletSprites.Add(_script);
                }
            }
        }
    }

    #endregion

    private List<Gun> m_heldGuns = new List<Gun>();
    private List<BulletSprite> m_bulletSprites = new List<BulletSprite>();

    #region EVENTS
    /// <summary>
    /// Every gunman reacts to the same shoot event, and each one fires all its held guns while it
    /// is allowed to.
    /// </summary>
    private void GameplayEvents_ShootEvent()
    {
        if (m_canShoot)
        {
            m_bulletsShot++;

            foreach (Gun _gun in m_heldGuns)
            {
                _gun.ShootGun();
            }
        }

        // With 3 bullets, the third event brings m_bulletsShot to 3 and stops this gunman. Later
        // events leave the count at 3, and the Contains check makes the removal and the check run
        // only once.
        if (m_bulletsShot == m_bulletCount && !m_infiniteBullets)
        {
            m_canShoot = false;

            if (s_gunmenWithGuns.Contains(this))
            {
                s_gunmenWithGuns.Remove(this);

                CheckAllBulletsConsumed();
            }
        }
    }

    /// <summary>
    /// When the last armed gunman runs dry, it shows the game-over screen in its out-of-bullets
    /// state and clears the shared sets.
    /// </summary>
    private void CheckAllBulletsConsumed()
    {
        if (s_gunmenWithGuns.Count == 0)
        {
            UI.Screen _gameOverPopup = GameScreenManager.ReplaceScreen(GameScreenManager.ScreenID.GAME_OVER, false);
            _gameOverPopup.GetComponent<GameOverScreen>().OutOfBullets();
            ResetGunmanConfig();
        }
    }

    /// <summary>
    /// Stops firing and tells the Damageable to stop taking damage.
    /// </summary>
    private void GameplayEvents_LevelComplete()
    {
        m_canShoot = false;
        m_damageable.CanDamage(false);
    }

    #endregion

    #endregion

    [HeaderAttribute("DEBUG")]
    [SerializeField]
    private bool m_toggleDebugGuns = true;

    #region INTERFACE METHODS

    /// <summary>
    /// Returns the first ragdoll body, so the array must not be empty.
    /// </summary>
    public Rigidbody GetRigidbody()
    {
        return m_ragdollRB[0];
    }

    /// <summary>
    /// Kills the gunman, then pushes the main body with hitDir as the force at hitPos and adds a
    /// random spin. The torque has only x and z parts: hitDir (0.6, 0.8, 0) with factors 2 and -1
    /// gives (0, 0, -0.6).
    /// </summary>
    void IDamageable.Damage(Vector3 hitDir, Vector3 hitPos)
    {
        if (!m_killed)
        {
            GunmanDead();

            m_ragdollRB[0].AddForceAtPosition(hitDir, hitPos);
            foreach (var item in m_ragdollRB)
            {
                // Lets the ragdoll spin fast for the throw; ResetAngularVelocity sets the cap to
                // zero one second later, which halts the rotation.
                item.maxAngularVelocity = 150.0f;
            }

            float forceX = UnityEngine.Random.Range(-2.5f, 2.5f);
            float forceY = UnityEngine.Random.Range(-2.5f, 2.5f);
            float forceZ = UnityEngine.Random.Range(-2.5f, 2.5f);

            m_ragdollRB[0].AddTorque(new Vector3(hitDir.z * forceX, 0.0f, hitDir.x * forceZ));

            HitVFX(hitPos);

            StartCoroutine(ResetAngularVelocity());
        }
    }

    private IEnumerator ResetAngularVelocity()
    {
        yield return new WaitForSeconds(1.0f);
        foreach (var item in m_ragdollRB)
        {
            item.maxAngularVelocity = 0.0f;
        }
    }


    public void ShowCompleteScreen()
    {

    }
    private void ResetGunmanConfig()
    {
        // Clears the alive-enemy and armed-gunman sets shared by all gunmen.
        s_aliveEnemies.Clear();
        s_gunmenWithGuns.Clear();
    }

    private void GameplayEvents_ResetLevelEvent()
    {
        ResetGunmanConfig();
        // The gunmen of the level being reset stay until the end of the frame: their LateUpdate must not complete it.
        s_levelCompleteNotified = true;
    }

    // Used if the player has cleared the map of all bad guys
    public void ForceKillRemainingEnemies()
    {
        // ReceiveRandomBullet only records a hit, so the set is not changed while this loop runs;
        // removal waits for GunmanDead.
        foreach (Gunman _gunman in s_aliveEnemies)
        {
            if (_gunman.m_civilian == false)
            {
                _gunman.ReceiveRandomBullet();
            }
        }
    }

    public void ReceiveRandomBullet()
    {
        // Firing stops at once, before the deferred death.
        m_canShoot = false;

        // insideUnitCircle gives x and y only, so the direction lies in the XY plane with z = 0:
        // (0.3, 0.4) normalizes to (0.6, 0.8, 0).
        Vector3 randDir = UnityEngine.Random.insideUnitCircle;
        randDir.Normalize();

        TakeDamage(randDir, this.transform.position);
    }
    #endregion
}
