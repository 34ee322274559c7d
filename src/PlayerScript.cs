/*
 * Drives the player character: running and sliding over floor surfaces under physics, kinematic
 * travel along spline rails, jumps, double jumps, flips, attack dashes, power-up timers, and the
 * sprite and particle effects that show them. Start picks sprite resources and upgrade bonuses
 * from stored preferences, spawns the effect objects and subscribes to MessageManagerScript
 * events, whose handlers turn input into flags. While no spline is attached, FixedUpdate runs
 * UpdateStandardMovement and then UpdateJump; while one is, Update moves the body along it; Update
 * also reports stats and counts timers down. UpdateAnim and UpdateSlideEffects run on repeating
 * invokes and pick animations and emission from that shared state. Entering a death volume either
 * schedules a delayed kill or, when a save is available, starts a rescue that lifts the player
 * back above floor.
 */
using UnityEngine;

public class PlayerScript : MonoBehaviour 
{
    // Players move direction
    private Vector3 m_MoveDirection = Vector3.right;
    private bool m_ChangedMoveDirection = false;
    
    
    // If grounded
    private bool m_OnSurface = false;
    private bool m_SkipSurfaceCheck = false;
    /// <summary>
    /// Floor point found by a rescue, raised 5 units, or the position at the last grounded reset; a
    /// rescue keeps rising until the body is 5 units above this height.
    /// </summary>
    private Vector3 m_LastSafePos;

    // If entered death volume
    private Vector3 m_DeathVolumePos = Vector3.zero;
    /// <summary>
    /// Set on the first death volume entry; stops the kill from being scheduled again, blocks jumps
    /// and stops score and air time from counting.
    /// </summary>
    private bool m_DeathVolumeHit = false;

    // Used if player falls and hits one, needs to be saved
    private bool m_SavingDeath = false;
    /// <summary>
    /// Grace period in seconds: while above zero, any death volume entry is saved. It is 10 at
    /// start and 2.5 times the time scale after each rescue.
    /// </summary>
    private float m_SavingDeathTimer = 0f;
    /// <summary>
    /// Extra saves; each one is spent only when the grace period has run out and a boost is active.
    /// </summary>
    private int m_FreeSaves = 0;
    

    // Timer for on ground
    private float m_OnSurfaceTimer = 0f;

    // Checking if currently sliding
    private bool m_OnSlideSurface = false;
    private bool m_OnSlideSurfaceSpline = false;
    private IRageSpline m_SlideSpline = null;
    /// <summary>
    /// Normalized position along the current spline, from 0 to 1, or -1 when not attached to one.
    /// </summary>
    private float m_SplineStep = -1;
    /// <summary>
    /// Seconds spent on the current spline; each full second adds one slide transition.
    /// </summary>
    private float m_SlideSplineTime = 0f;
    public float m_SlideVelocity = 10f;
    /// <summary>
    /// Multiplies only the boosted velocity: 1 by default, 1.1 with the "HH" board.
    /// </summary>
    private float m_SlideBoardMult = 1f;
    public float m_RunVelocity = 10f;
    
    
    
    /// <summary>
    /// Normal of the chosen ground hit; the slide animation reads its y to tell flat from sloped.
    /// </summary>
    private Vector3 m_SurfaceNormal;
    /// <summary>
    /// Surface tangent, the normal crossed with forward; a positive y selects the SlideUp
    /// animation.
    /// </summary>
    private Vector3 m_SurfaceRight;
    private float m_SlideSurfaceMag = 1f;
    
    
    
    // player boosting
    public float m_Boost = 1.25f;
    /// <summary>
    /// The difficulty multiplier starts at 1 and grows by the rate per second up to the maximum;
    /// with 0.1 and 1.5 it reaches its cap after 5 seconds.
    /// </summary>
    public float m_MaxDifficultyBoost = 1.5f;
    public float m_DifficultyBoostRate = 0.1f;
    private float m_CurrentDifficultyBoost = 1f;

    
    // Attack
    private float m_AttackTimer = 0f;
    private bool m_CanAttack = false;


    // Boosting flip and timers
    private float m_BoostTimer = 0f;
    /// <summary>
    /// Power-up timers in seconds, counted down in Update; the extra time is added to each boost
    /// pickup and is 5 with the "Tig" board.
    /// </summary>
    private float m_MagnetTimer = 0f;
    private float m_CreditTimer = 0f;
    private float m_ExtraTimer = 0f;
	/// <summary>
	/// Set by the "PimpDroid" character; every triggered item is then told to double its credit.
	/// </summary>
	private bool m_DoubleCredit = false;
    
    // Used for trigger stay detection, to avoid jumpiness
    private float m_JumpTimer = 0f;
    private bool m_CanJump = false;
    private bool m_CanDoubleJump = false;
    private bool m_CanFlip = false;
    /// <summary>
    /// m_WantsJump mirrors the last jump input; m_WantsDoubleJump is queued when the input is
    /// released in the air and spent on the next press.
    /// </summary>
    private bool m_WantsJump = false;
    private bool m_WantsDoubleJump = false;
    
    
    /// <summary>
    /// Above zero while a flip plays; Update only counts it up, so it works as a flag that is
    /// cleared when the flip ends or the player lands.
    /// </summary>
    private float m_FlipTimer = 0f;
    /// <summary>
    /// Delay before a boosted flip ends, in seconds times the time scale; the "W" board halves it
    /// from 0.5 to 0.25.
    /// </summary>
    private float m_FlipTime = .5f;
    
    

    // Initial and double jump values
    public float m_InitialJumpVelocity = 10f;
    public float m_InitialSlideJumpVelocity = 10f;
    public float m_JumpVelocity = 10f;
    public float m_SlideJumpVelocity = 10f;
    public float m_DoubleJumpVelocity = 10f;


    /// <summary>
    /// Flips done during boost since the last grounded reset; it picks the flip score tier.
    /// </summary>
    private float m_FlipCount = 0f;


    private Vector3 m_VelCalc = Vector3.zero;
    /// <summary>
    /// Position at the end of the previous physics step, or of the previous spline step; move
    /// distance and score are measured from it.
    /// </summary>
    private Vector3 m_PrevPosition = Vector3.zero;
    

    // Layer mask to determine if touching the floor
    public LayerMask m_FloorMask;


    /// <summary>
    /// Half-height and full height of the collider, cached once in Start.
    /// </summary>
    private float m_BoundsYExtent = 0f;
    private float m_BoundsYSize = 0f;

    // Running animations
    
    private int m_FlipAnimIndex = 0;
    /// <summary>
    /// Name of the clip last played on each sprite, kept so an unchanged clip is not restarted.
    /// </summary>
    private string m_CurrentAnim = string.Empty;
    private string m_CurrentBoardAnim = string.Empty;
    /// <summary>
    /// Either empty or "Board"; it is prefixed to every clip name and switched by the boost state.
    /// </summary>
    private string m_AnimPrefix = string.Empty;

    // Ski and run sprites
    private GameObject m_RideAnimSpriteRes = null;
    public string[] m_RideSpriteResList;

    /// <summary>
    /// Pairs an upgrade name, compared with the stored choice after a "Char" or "Board" prefix,
    /// with the Resources path of its sprite prefab.
    /// </summary>
    [System.Serializable]
    public class UpgradeResourceInfo
    {
        public string m_UpgradeName;
        public string m_ResourceName;
    }
    /// <summary>
    /// The first entry is the default sprite when no stored choice matches.
    /// </summary>
    public UpgradeResourceInfo[] m_RideResList;
    

    private tk2dAnimatedSprite m_AnimSprite = null;
    private Vector3 m_RunAnimSpriteOffset;
    /// <summary>
    /// The run offset sits half a height below the sprite's start; the ride offset, 0.66 higher, is
    /// used while boosting.
    /// </summary>
    private Vector3 m_RideAnimSpriteOffset;

    // Board Sprite
    private GameObject m_BoardAnimSpriteRes = null;
    public string[] m_BoardSpriteResList;
    public UpgradeResourceInfo[] m_BoardResList;
    
    /// <summary>
    /// Hidden except while the animation prefix is "Board".
    /// </summary>
    private tk2dAnimatedSprite m_BoardAnimSprite = null;

    // Slide effects
    public Transform m_SlideEffectPrefab = null;
    private Transform m_SlideEffectRef = null;

    public Transform m_SlideSplineEffectPrefab = null;
    private Transform m_SlideSplineEffectRef = null;

    public Transform m_RunEffectPrefab = null;
    private Transform m_RunEffectRef = null;
	
	// Magnet Effect
    public GameObject m_MagnetSoundRef = null;
    public Transform m_MagnetEffectPrefab = null;
    private Transform m_MagnetEffectRef = null;
	
	// Boost effect
    public Transform m_BoostEffectPrefab = null;
	public GameObject m_BoostSoundRef = null;
    private Transform m_BoostEffectRef = null;
	
	// Credit effect
	public GameObject m_CreditSoundRef = null;
    public Transform m_CreditEffectPrefab = null;
    private Transform m_CreditEffectRef = null;

    // Trail effect
    public GameObject m_TrailEffectRef = null;
    private TrailRenderer m_TrailRenderer = null;
    

    // Bank point item effect
    public GameObject m_BankCollectSoundRef = null;
    public Transform m_BankCollectEffectPrefab = null;
    private int m_BankCollectEffectRefIndex = 0;
    /// <summary>
    /// Pool of collect effects reused in turn, so one effect can restart while others are still
    /// playing.
    /// </summary>
    public Transform[] m_BankCollectEffectRefList;
    public GameObject m_JumpSoundRef = null;


    // Slide up effect 
    public Transform m_SlideStartEffectPrefab = null;
    private Transform m_SlideStartEffectRef = null;


    /// <summary>
    /// Total distance uses the change in x during physics movement and full 3D distance on splines;
    /// slide distance also gains flip score and is cleared when leaving slides or entering a death
    /// volume.
    /// </summary>
    private float m_TotalDistanceTravelled = 0f;
    private float m_SlideDistanceTravelled = 0f;
    /// <summary>
    /// Slide transitions work as the score multiplier, with a floor of 1 where used, and are capped
    /// at the maximum chosen in Start.
    /// </summary>
    private float m_SlideTransitionCount = 0f;
    private float m_SlideTransitionCountMax = 0f;
    

    // Cached references
    private Transform m_Transform = null;
    private Rigidbody m_Rigidbody = null;
    /// <summary>
    /// Holds the layer index from NameToLayer, compared as an int with the layer of a hit object.
    /// </summary>
    private LayerMask m_SlideLayerMask;
    /// <summary>
    /// Set to 1 when the player hits a steep side of a RunOn object; while above zero, the airborne
    /// forward push is held back.
    /// </summary>
    private float m_AirControlTimer = 0f;

    /// <summary>
    /// Reads stored choices to pick the character and board sprites and their bonuses, spawns and
    /// parents effect objects, caches components, picks the slide transition cap, starts the
    /// repeating animation and effect updates, and subscribes to message events. The physics and
    /// animation methods depend on the references set here.
    /// </summary>
    void Start()
    {
        m_BoundsYExtent = collider.bounds.extents.y;
        m_BoundsYSize = collider.bounds.size.y;

        string resourcePath = string.Empty;
		// The first list entry is taken as the default and a later entry that matches the stored
		// choice replaces it; for a list [A, B] with "CharB" stored, the path becomes A and then
		// B.
		string upgradeStr = EncryptedPlayerPrefs.GetString("Ride_Upg_Choose_Char");
        
        foreach(UpgradeResourceInfo resInfo in m_RideResList) {
            if(resourcePath == string.Empty || "Char" + resInfo.m_UpgradeName == upgradeStr)
                resourcePath = resInfo.m_ResourceName;

            
            // Do boost
            if("Char" + resInfo.m_UpgradeName == upgradeStr) {
                if(resInfo.m_UpgradeName == "Ride") {
                    // The "Ride" character runs at slide velocity on plain ground too.
                    m_RunVelocity = m_SlideVelocity;
                }
				else if(resInfo.m_UpgradeName == "PimpDroid") {
					m_DoubleCredit = true;
                    MessageManagerScript.PimpDroidSpawnedEvent();
				}
            }
        }
        

        // Instantiate the animated sprite for the ski / running, make a child of this object
        m_RideAnimSpriteRes = (GameObject)Instantiate(Resources.Load(resourcePath, typeof(GameObject)), transform.position, transform.rotation);
        if(m_RideAnimSpriteRes) {
            // Both offsets are worked out before the sprite is parented; UpdateSlideEffects
            // switches between them when boost starts and ends.
            m_RideAnimSpriteRes.transform.localPosition += Vector3.forward * .5f;
            m_RunAnimSpriteOffset = m_RideAnimSpriteRes.transform.localPosition + (Vector3.up * -m_BoundsYExtent);
            m_RideAnimSpriteOffset = m_RunAnimSpriteOffset + (Vector3.up * .66f);
            m_RideAnimSpriteRes.transform.localPosition = m_RunAnimSpriteOffset;
            m_RideAnimSpriteRes.transform.parent = transform;

            // and get the animated component
            m_AnimSprite = m_RideAnimSpriteRes.GetComponent<tk2dAnimatedSprite>();
            // m_CurrentAnim stays empty here, so the first UpdateAnim call still picks a clip.
            m_AnimSprite.Play("Jump");
		}

        resourcePath = string.Empty;
		string boardStr = EncryptedPlayerPrefs.GetString("Ride_Upg_Choose_Board");
        foreach(UpgradeResourceInfo resInfo in m_BoardResList) {
            // Same rule as for characters: the first entry is the default and a matching stored
            // choice wins.
            if(resourcePath == string.Empty || "Board" + resInfo.m_UpgradeName == boardStr)
                resourcePath = resInfo.m_ResourceName;

            
            // Do boost
            if("Board" + resInfo.m_UpgradeName == boardStr) {
                // Board bonuses: "W" halves the flip time, "Eye" gives 3 free saves, "HH" sets the
                // boosted slide multiplier to 1.1, "Leop" starts the run with 22 seconds of boost
                // and "Tig" adds 5 seconds to each boost pickup.
                if(resInfo.m_UpgradeName == "W") {
                    m_FlipTime *= .5f;
                }
                else if(resInfo.m_UpgradeName == "Eye") {
                    m_FreeSaves = 3;
                }
                else if(resInfo.m_UpgradeName == "HH") {
                    m_SlideBoardMult = 1.1f;
                }
                else if(resInfo.m_UpgradeName == "Leop") {
                    m_BoostTimer = 22f;
                }
                else if(resInfo.m_UpgradeName == "Tig") {
                    m_ExtraTimer = 5f;
                }
            }
        }
        

        // Instantiate the animated sprite for the board, make a child of this object
        m_BoardAnimSpriteRes = (GameObject)Instantiate(Resources.Load(resourcePath, typeof(GameObject)), transform.position, transform.rotation);
        if(m_BoardAnimSpriteRes) {
            m_BoardAnimSpriteRes.transform.localPosition += Vector3.forward * .25f;
            m_BoardAnimSpriteRes.transform.position += Vector3.up * -m_BoundsYExtent;
            m_BoardAnimSpriteRes.transform.position += Vector3.up * .66f;
            m_BoardAnimSpriteRes.transform.parent = transform;

            // and get the animated component
            m_BoardAnimSprite = m_BoardAnimSpriteRes.GetComponent<tk2dAnimatedSprite>();
            // Stays hidden until the animation prefix becomes "Board".
            m_BoardAnimSpriteRes.renderer.enabled = false;
        }
        

        // Instantiate rail / slide effect
        if(m_SlideEffectPrefab) {
            Vector3 spawnPos = transform.position;
            spawnPos += Vector3.up * -m_BoundsYExtent;
            m_SlideEffectRef = (Transform)Instantiate(m_SlideEffectPrefab, spawnPos, Quaternion.identity);
            m_SlideEffectRef.parent = transform;
        }

        if(m_SlideSplineEffectPrefab) {
            m_SlideSplineEffectRef = (Transform)Instantiate(m_SlideSplineEffectPrefab, transform.position, Quaternion.identity);
            m_SlideSplineEffectRef.parent = transform;
        }

        // Run effect
        if(m_RunEffectPrefab) {
            Vector3 spawnPos = transform.position;
            spawnPos += Vector3.up * -m_BoundsYExtent;
            m_RunEffectRef = (Transform)Instantiate(m_RunEffectPrefab, spawnPos, Quaternion.identity);
            m_RunEffectRef.parent = transform;
        }
		
        if(m_MagnetEffectPrefab) {
            m_MagnetEffectRef = (Transform)Instantiate(m_MagnetEffectPrefab, transform.position, Quaternion.identity);
            m_MagnetEffectRef.parent = transform;
        }
		
        if(m_BoostEffectPrefab) {
            m_BoostEffectRef = (Transform)Instantiate(m_BoostEffectPrefab, transform.position, Quaternion.identity);
            m_BoostEffectRef.parent = transform;
        }
		
        if(m_CreditEffectPrefab) {
            m_CreditEffectRef = (Transform)Instantiate(m_CreditEffectPrefab, transform.position, Quaternion.identity);
            m_CreditEffectRef.parent = transform;
        }
        
        // Slide start effect
        if(m_SlideStartEffectPrefab) {
            // Not parented, so it stays at the point where a slide began; it is moved there each
            // time a slide starts.
            m_SlideStartEffectRef = (Transform)Instantiate(m_SlideStartEffectPrefab, transform.position, Quaternion.identity);
        }
        
        // Trail effect
        if(m_TrailEffectRef) {
            m_TrailRenderer = m_TrailEffectRef.GetComponent<TrailRenderer>();
            // A trail time of zero hides the trail until spline sliding lerps it upward.
            m_TrailRenderer.time = 0f;
        }

        // Item collection grab effect
        if(m_BankCollectEffectPrefab) {
            // Each slot is filled only when the prefab is set; the list length, taken as it
            // stands, sets the pool size.
            for(int i = 0; i < m_BankCollectEffectRefList.Length; i++) {
                m_BankCollectEffectRefList[i] = (Transform)Instantiate(m_BankCollectEffectPrefab, transform.position, Quaternion.identity);
            }
        }


        // Transform
        m_Transform = transform;
        m_Rigidbody = rigidbody;
        

        // SlideOn layer mask ref
        m_SlideLayerMask = (LayerMask)LayerMask.NameToLayer("SlideOn");
        // The integer overload of Random.Range excludes its maximum, so this is 1 or 2.
        m_FlipAnimIndex = Random.Range(1, 3);

        // Set saving death timer initially
        m_SavingDeathTimer = 10f;
        
        // A stored cap below 10, including the -1 default when none is stored, is replaced: with a
        // high score of 100000 or more it becomes ceil(highScore * 0.0001), so 254000 gives 26;
        // otherwise it is 10. The result is stored for later runs.
        m_SlideTransitionCountMax = EncryptedPlayerPrefs.GetFloat("Ride_MaxSlide", -1f);
        if(m_SlideTransitionCountMax < 10f) {
            float highScore = EncryptedPlayerPrefs.GetFloat("Ride_HighScore", 0f);
            if(highScore >= 100000f) {
                m_SlideTransitionCountMax = Mathf.Ceil(highScore * .0001f);
                EncryptedPlayerPrefs.SetFloat("Ride_MaxSlide", m_SlideTransitionCountMax);
            }
            else {
                m_SlideTransitionCountMax = 10;
                EncryptedPlayerPrefs.SetFloat("Ride_MaxSlide", m_SlideTransitionCountMax);
            }
        }

        MessageManagerScript.PlayerPrefFloatChangedEvent("Ride_MaxSlide", m_SlideTransitionCountMax);
        // Animation is chosen every 0.2 seconds and effects every 0.1 seconds, apart from the
        // frame and physics rates.
        InvokeRepeating("UpdateAnim", 0f, .2f);
        InvokeRepeating("UpdateSlideEffects", 0f, .1f);
        
        
        //
        // Message delegates
        //
        MessageManagerScript.RestartGameEventList += OnRestartGame;
        MessageManagerScript.RecenterPlayerEventList += OnRecenter;
        MessageManagerScript.JumpEventList += OnJump;
        MessageManagerScript.AttackEventList += OnAttack;
        MessageManagerScript.DirectionChangeEventList += OnDirectionChange;
        MessageManagerScript.LevelSectionBoostEventList += OnLevelSectionBoost;
        MessageManagerScript.SavePlayerEventList += OnSavePlayer;
    }
    
    
    void OnDestroy()
    {
        MessageManagerScript.RestartGameEventList -= OnRestartGame;
        MessageManagerScript.RecenterPlayerEventList -= OnRecenter;
        MessageManagerScript.JumpEventList -= OnJump;
        MessageManagerScript.AttackEventList -= OnAttack;
        MessageManagerScript.DirectionChangeEventList -= OnDirectionChange;
        MessageManagerScript.LevelSectionBoostEventList -= OnLevelSectionBoost;
        MessageManagerScript.SavePlayerEventList -= OnSavePlayer;
    }


    /// <summary>
    /// A restart destroys the player object, which also runs OnDestroy and removes the
    /// subscriptions.
    /// </summary>
    void OnRestartGame()
    {
        Destroy(gameObject);
    }


    /// <summary>
    /// Shifts the stored world positions by the same offset as the world, so the next distance
    /// measured from m_PrevPosition does not count the shift and rescue targets stay on the same
    /// ground.
    /// </summary>
    void OnRecenter(Vector3 recenterVec)
    {
        m_PrevPosition += recenterVec;
        m_LastSafePos += recenterVec;
        m_DeathVolumePos += recenterVec;
    }
    
    
    /// <summary>
    /// Stores the held state of the jump input. A release while airborne queues a double jump, if
    /// one is still available, and arms a flip; during boost a flip is armed only when none is
    /// running. UpdateJump acts on these flags in the next physics step.
    /// </summary>
    void OnJump(bool jump)
    {
        m_WantsJump = jump;
        if(m_OnSurfaceTimer <= 0f && m_WantsJump == false) {
            if(m_CanDoubleJump)
                m_WantsDoubleJump = true;

            if(m_BoostTimer > 0f) {
                m_CanFlip = (m_FlipTimer <= 0f);
            }
            else {
                m_CanFlip = true;
            }
        }
        
        // If entered death volume and fell and hit ground, don't allow jump to avoid cheating
        if(m_DeathVolumeHit) {
            m_WantsJump = false;
        }
    }
    
    
    /// <summary>
    /// Starts a 0.5-second dash, times the time scale: gravity off, vertical speed zeroed and
    /// horizontal speed set to 1.25 times the run velocity. Update turns gravity back on when the
    /// timer ends, and landing on a slide does so early.
    /// </summary>
    void OnAttack()
    {
        // Can't attack while slidign
        bool isSliding = m_OnSurfaceTimer > 0f && m_OnSlideSurface;
        if(m_CanAttack && isSliding == false) {
            // m_CanAttack is set again only when ground is found, so only one dash is possible per
            // airborne period.
            m_CanAttack = false;
            m_AttackTimer = .5f * Time.timeScale;

            m_Rigidbody.useGravity = false;
            Vector3 velocity = m_Rigidbody.velocity;
            velocity.x = m_RunVelocity * 1.25f;
            velocity.y = 0f;
            m_Rigidbody.velocity = velocity;
        }
    }
    
    
    /// <summary>
    /// Accepts only a reversal: the product of the x parts is negative only when the signs differ,
    /// so the same direction or a zero x is ignored.
    /// </summary>
    void OnDirectionChange(Vector3 dir)
    {
        if(m_MoveDirection.x * dir.x < 0) {
            m_MoveDirection = dir;
            m_ChangedMoveDirection = true;
        }
    }

    

    /// <summary>
    /// Saves the player when the grace timer is running, or when a free save is left and a boost is
    /// active. Otherwise, on the first entry, it clears the slide, flip and distance stats, plays
    /// the jump clip and schedules DeathVolumeKill; later entries do nothing while m_DeathVolumeHit
    /// stays set.
    /// </summary>
    void OnDeathVolumeEnter()
    {
        if((m_FreeSaves > 0 && m_BoostTimer > 0f) || m_SavingDeathTimer > 0f) {
            m_DeathVolumePos = transform.position;
            m_DeathVolumeHit = true;
            
            // A free save is spent only when the grace timer did not already cover this entry.
            if(m_FreeSaves > 0 && m_SavingDeathTimer <= 0f)
                m_FreeSaves -= 1;
            
            OnSavePlayer();
        }
        else if(m_DeathVolumeHit == false) {
            m_DeathVolumePos = transform.position;

            m_SlideDistanceTravelled = 0f;
            m_SlideTransitionCount = 0f;
            m_FlipCount = 0f;
            MessageManagerScript.SetStatEvent("SlideCount", 0f);
            MessageManagerScript.SetStatEvent("FlipCount", 0f);
            MessageManagerScript.SetStatEvent("Distance", 0f);
            MessageManagerScript.SetStatEvent("SlideDistance", 0f);

            
            
            PlayJumpAnim();
            m_DeathVolumeHit = true;
            // Cancelling first makes sure only one kill is pending.
            CancelInvoke("DeathVolumeKill");
            Invoke("DeathVolumeKill", 2.5f * Time.timeScale);

            MessageManagerScript.PlayerDeathVolumeEvent();
        }
    }
    
    
    /// <summary>
    /// Sent as a message, so any OnSuicide handler on this object runs, including the one below.
    /// </summary>
    private void DeathVolumeKill()
    {
        SendMessage("OnSuicide", SendMessageOptions.DontRequireReceiver);
    }
    
    
    void OnSuicide()
    {
        OnDied(gameObject);
    }
    
    
    void OnLevelSectionBoost()
    {
    }
    
    
    /// <summary>
    /// Acts only after a death volume entry and when no rescue is already running. It cancels the
    /// pending kill, stops the body, moves it back to the entry point and disables the collider so
    /// the climb in UpdateStandardMovement can pass through geometry. It then casts down from 125
    /// units above at x offsets 0, 10, 20, 30 and 40; the first floor hit becomes the safe height,
    /// 5 units up. With no hit, the previous safe position is kept.
    /// </summary>
    void OnSavePlayer()
    {
        if(m_DeathVolumeHit && m_SavingDeath == false) {
            CancelInvoke("DeathVolumeKill");
            rigidbody.velocity = Vector3.zero;
            transform.position = m_DeathVolumePos;
            m_DeathVolumeHit = false;
            m_SavingDeath = true;
            collider.enabled = false;

            for(float offset = 0f; offset < 50f; offset += 10f) {
                RaycastHit hitInfo;
                if(Physics.Raycast(transform.position + Vector3.right * offset + Vector3.up * 125f, -Vector3.up, out hitInfo, 250f, m_FloorMask)) {
                    m_LastSafePos = hitInfo.point;
                    m_LastSafePos.y += 5f;
                    break;
                }
            }
        }
    }
    
    
    /// <summary>
    /// The damage causer is not used; ending the round and loading the summary scene is the whole
    /// death path.
    /// </summary>
    void OnDied(GameObject damageCauser)
    {
        // Kill all delegates
        MessageManagerScript.RoundEndEvent();
        MessageManagerScript.SceneChangeEvent("Scene_Summary");
    }
    
    
    /// <summary>
    /// Sets horizontal speed back to the plain run velocity and keeps vertical speed.
    /// </summary>
    void OnBrakePlayer()
    {
        Vector3 velocity = rigidbody.velocity;
        velocity.x = m_RunVelocity;
        rigidbody.velocity = velocity;
    }
    
    
    /// <summary>
    /// Plays the collect sound, moves the next pooled effect to the collected item, tints it by the
    /// item's value and restarts it; the index wraps before use and advances after.
    /// </summary>
    void OnBankCollected(BankCollectScript bankCollect)
    {
        if(m_BankCollectSoundRef) {
            m_BankCollectSoundRef.SendMessage("OnPlaySound", SendMessageOptions.DontRequireReceiver);
        }

        if(m_BankCollectEffectRefIndex >= m_BankCollectEffectRefList.Length)
            m_BankCollectEffectRefIndex = 0;

        m_BankCollectEffectRefList[m_BankCollectEffectRefIndex].position = bankCollect.transform.position;
        m_BankCollectEffectRefList[m_BankCollectEffectRefIndex].rotation = Quaternion.identity;
        

        ParticleSystem[] systems = m_BankCollectEffectRefList[m_BankCollectEffectRefIndex].GetComponentsInChildren<ParticleSystem>();
        foreach(ParticleSystem system in systems) {
            // Above 2 gives cyan, exactly 2 gives yellow, and anything below 2 stays white.
            Color col = Color.white;
            if(bankCollect.m_CurrentValue > 2f)
                col = Color.cyan;
            else if(bankCollect.m_CurrentValue >= 2f)
                col = Color.yellow;

            system.startColor = col;
        }

        // Stopping first makes Play restart an effect that is still playing.
        m_BankCollectEffectRefList[m_BankCollectEffectRefIndex].particleSystem.Stop();
        m_BankCollectEffectRefList[m_BankCollectEffectRefIndex].particleSystem.Play();
        m_BankCollectEffectRefIndex++;
    }

    
    /// <summary>
    /// Replaces the timer of the collected upgrade with level times 5 seconds, scaled by the time
    /// scale; a boost also gets the extra time. At time scale 1, a level 3 boost with the "Tig"
    /// board gives 15 + 5 = 20 seconds. A new pickup overwrites the time left; it does not add to
    /// it.
    /// </summary>
    void OnUpgradeCollected(GameObject upgradeItem)
    {
        // Set boost timer
        UpgradeCollectScript upgrade = upgradeItem.GetComponent<UpgradeCollectScript>();
        if(upgrade) {
            string upgradeName;
            int upgradeLevel;
            upgrade.GetCurrentUpgrade(out upgradeName, out upgradeLevel);
            if(upgradeName == "Boost") {
                m_BoostTimer = (upgradeLevel * (5f * Time.timeScale)) + m_ExtraTimer;
				
				if(m_BoostSoundRef) {
					m_BoostSoundRef.SendMessage("OnPlaySound", SendMessageOptions.DontRequireReceiver);
				}
            }
            else if(upgradeName == "Magnet") {
                m_MagnetTimer = upgradeLevel * (5f * Time.timeScale);
				
				if(m_MagnetSoundRef) {
					m_MagnetSoundRef.SendMessage("OnPlaySound", SendMessageOptions.DontRequireReceiver);
				}
            }
			else if(upgradeName == "Credit") {
				m_CreditTimer = upgradeLevel * (5f * Time.timeScale);
				
				if(m_CreditSoundRef) {
					m_CreditSoundRef.SendMessage("OnPlaySound", SendMessageOptions.DontRequireReceiver);
				}
			}
        }
    }
    


    /// <summary>
    /// Tells an item the player touched about each active bonus; the item decides how to react.
    /// </summary>
    void OnItemTrigger(GameObject item)
    {
        if(m_MagnetTimer > 0f) 
            item.SendMessage("OnStartMagnetTracking", SendMessageOptions.DontRequireReceiver);

        if(m_CreditTimer > 0f)
            item.SendMessage("OnUpgradeCredit", SendMessageOptions.DontRequireReceiver);

        if(m_DoubleCredit)
            item.SendMessage("OnDoubleCredit", SendMessageOptions.DontRequireReceiver);
    }
    
    
    /// <summary>
    /// Lerps the trail length toward 1 second while on a spline and toward 0 otherwise, sets slide,
    /// magnet, credit and boost emission from state, and starts or stops the run dust. The boost
    /// block also switches the animation prefix and the sprite offset, so those change only when a
    /// boost effect is assigned.
    /// </summary>
    void UpdateSlideEffects()
    {
        if(m_TrailRenderer) {
            if(m_OnSlideSurfaceSpline && m_SlideSpline != null) {
                m_TrailRenderer.time = Mathf.Lerp(m_TrailRenderer.time, 1f, 10f * Time.deltaTime);
            }
            else {
                m_TrailRenderer.time = Mathf.Lerp(m_TrailRenderer.time, 0f, 10f * Time.deltaTime);
            }
        }
        
        if(m_SlideEffectRef) {
            // Hide when not sliding
            if(m_OnSlideSurface && m_OnSurfaceTimer > 0f) {
                // Emission follows speed: at 12 units per second it is 60.
                m_SlideEffectRef.particleEmitter.minEmission = rigidbody.velocity.magnitude * 5f;
                m_SlideEffectRef.particleEmitter.maxEmission = rigidbody.velocity.magnitude * 5f;
            }
            else {
                m_SlideEffectRef.particleEmitter.minEmission = 0f;
                m_SlideEffectRef.particleEmitter.maxEmission = 0f;
            }
        }

        if(m_RunEffectRef) {
            // Run dust shows only on plain ground without boost.
            if(m_OnSlideSurface == false && m_OnSurfaceTimer > 0f && m_BoostTimer <= 0f) {
                if(m_RunEffectRef.particleSystem.isPlaying == false)
                    m_RunEffectRef.particleSystem.Play();
            }
            else {
                if(m_RunEffectRef.particleSystem.isPlaying)
                    m_RunEffectRef.particleSystem.Stop();
            }
        }
		
        if(m_MagnetEffectRef) {
            if(m_MagnetTimer > 0f) {
                m_MagnetEffectRef.particleEmitter.minEmission = 3f;
                m_MagnetEffectRef.particleEmitter.maxEmission = 3f;
            }
            else {
                m_MagnetEffectRef.particleEmitter.minEmission = 0f;
                m_MagnetEffectRef.particleEmitter.maxEmission = 0f;
            }
        }
		
        if(m_CreditEffectRef) {
            if(m_CreditTimer > 0f) {
                m_CreditEffectRef.particleEmitter.minEmission = 3f;
                m_CreditEffectRef.particleEmitter.maxEmission = 3f;
            }
            else {
                m_CreditEffectRef.particleEmitter.minEmission = 0f;
                m_CreditEffectRef.particleEmitter.maxEmission = 0f;
            }
        }
		
		if(m_BoostEffectRef) {
            if(m_BoostTimer > 0f) {
                if(m_AnimPrefix != "Board") {
                    m_AnimPrefix = "Board";
                    UpdateAnim();
                }
                
                m_RideAnimSpriteRes.transform.localPosition = m_RideAnimSpriteOffset;
            }
            else {
                if(m_AnimPrefix != string.Empty) {
                    m_AnimPrefix = string.Empty;
                    UpdateAnim();
                }
                
                m_RideAnimSpriteRes.transform.localPosition = m_RunAnimSpriteOffset;
            }

            if(m_BoostTimer > 0f && m_SavingDeath == false) {
                // Turns the effect a quarter of the way toward the direction of motion on each
                // call, which smooths sudden turns.
                m_BoostEffectRef.right = Vector3.Lerp(m_BoostEffectRef.right, rigidbody.velocity.normalized, .25f);
                m_BoostEffectRef.particleEmitter.minEmission = rigidbody.velocity.magnitude * 5f;
                m_BoostEffectRef.particleEmitter.maxEmission = rigidbody.velocity.magnitude * 5f;
            }
            else {
                m_BoostEffectRef.particleEmitter.minEmission = 0f;
                m_BoostEffectRef.particleEmitter.maxEmission = 0f;
            }
		}
    }
    
    
    /// <summary>
    /// A contact with normal y below 0.2 on a RunOn object is a wall or steep side; each such
    /// contact gives a small push out along its normal and pauses the airborne forward push for a
    /// second.
    /// </summary>
    void OnCollisionStay(Collision collisionInfo)
    {
        if(collisionInfo.gameObject.layer == LayerMask.NameToLayer("RunOn")) {
            foreach(ContactPoint cp in collisionInfo.contacts) {
                if(cp.normal.y < .2f) {
                    m_AirControlTimer = 1f;
                    rigidbody.AddForce(cp.normal * .1f, ForceMode.Impulse);
                }
            }
        }
    }
    
    
    /// <summary>
    /// On first touching such a side, the impulse pushes back against the move direction.
    /// </summary>
    void OnCollisionEnter(Collision collisionInfo)
    {
        if(collisionInfo.gameObject.layer == LayerMask.NameToLayer("RunOn")) {
            foreach(ContactPoint cp in collisionInfo.contacts) {
                if(cp.normal.y < .2f) {
                    m_AirControlTimer = 1f;
                    rigidbody.AddForce(m_MoveDirection * -1f, ForceMode.Impulse);
                }
            }
        }
    }
	
    /// <summary>
    /// Any tag containing "Pickup" counts; the item itself handles the touch.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
        // Checking inside the item because kinematic rigid body
        if(other.tag.IndexOf("Pickup") != -1)
            other.SendMessage("OnPlayerTouching", gameObject, SendMessageOptions.DontRequireReceiver);
    }
    
    
    /// <summary>
    /// Alternates the flip clip index, plays the prefixed jump clip and clears the completion
    /// delegate so an earlier flip handler cannot fire. While boosting, the board sprite is shown
    /// and kept in step.
    /// </summary>
    void PlayJumpAnim()
    {
        m_FlipAnimIndex++;
        if(m_FlipAnimIndex > 2)
            m_FlipAnimIndex = 1;

        m_CurrentAnim = m_AnimPrefix + "Jump";
        m_AnimSprite.Play(m_CurrentAnim);
        m_AnimSprite.animationCompleteDelegate = null;
        
        if(m_AnimPrefix == "Board" && m_CurrentBoardAnim != m_CurrentAnim) {
            m_BoardAnimSprite.renderer.enabled = true;
            m_BoardAnimSprite.Play(m_CurrentAnim);
            m_CurrentBoardAnim = m_CurrentAnim;
        }
    }

    /// <summary>
    /// Called by Invoke when a boosted flip ends; goes back to the jump clip only while airborne
    /// and not attacking.
    /// </summary>
    void FlipAnimEnd()
    {
        m_FlipTimer = 0f;
        if(m_AttackTimer <= 0f && m_OnSurfaceTimer <= 0f)
            PlayJumpAnim();
    }
    
    /// <summary>
    /// Ends a flip without boost when its clip completes.
    /// </summary>
    void FlipAnimCompleteDelegate(tk2dAnimatedSprite sprite, int clipId)
    {
        m_FlipTimer = 0f;
        PlayJumpAnim();
    }
    
    
    /// <summary>
    /// Picks a clip by priority: attack, then grounded (slide variants or run), then flip, then
    /// jump. The board sprite is shown only with the "Board" prefix and copies the main clip while
    /// visible.
    /// </summary>
    void UpdateAnim()
    {
        if(m_AnimPrefix == "Board") {
            m_BoardAnimSprite.renderer.enabled = true;
        }
        else
        {
            m_BoardAnimSprite.renderer.enabled = false;
        }
        
        // Select animation
        if(m_AttackTimer > 0f) {
            string newAnim = m_AnimPrefix + "Attack";
            if(newAnim != m_CurrentAnim) {
                m_CurrentAnim = newAnim;
                m_AnimSprite.Play(m_CurrentAnim);
                m_AnimSprite.animationCompleteDelegate = null;
            }    
        }
        else if(m_OnSurfaceTimer > 0f) {
            if(m_OnSlideSurface) {
                string newAnim = string.Empty;
                // A normal with y above 0.95 counts as flat; otherwise the tangent's y sign
                // chooses SlideUp or SlideDown.
                if(m_SurfaceNormal.y > .95f) {
                    newAnim = m_AnimPrefix + "Slide";
                }
                else if(m_SurfaceRight.y > 0f) {
                    newAnim = m_AnimPrefix + "SlideUp";
                }
                else {
                    newAnim = m_AnimPrefix + "SlideDown";
                }
                
                if(newAnim != m_CurrentAnim) {
                    m_CurrentAnim = newAnim;
                    m_AnimSprite.Play(m_CurrentAnim);
                    m_AnimSprite.animationCompleteDelegate = null;
                }
            }
            else if(m_CurrentAnim != m_AnimPrefix + "Run") {
                m_CurrentAnim = m_AnimPrefix + "Run";
                m_AnimSprite.Play(m_CurrentAnim);
                m_AnimSprite.animationCompleteDelegate = null;
            }
        }
        else if(m_FlipTimer > 0f) {
            if(m_BoostTimer > 0f) {
                string newAnim = m_AnimPrefix + "Flip" + m_FlipAnimIndex;
                if(m_CurrentAnim != newAnim) {
                    m_CurrentAnim = newAnim;
                    // The board renderer was set at the top of this method from the prefix, so
                    // while boosting it is always on at this point.
                    if(m_BoardAnimSprite.renderer.enabled)
                        m_AnimSprite.Play(newAnim);
                    CancelInvoke("FlipAnimEnd");
                    // The boosted flip lasts m_FlipTime times the time scale; cancelling first
                    // keeps only the latest end call.
                    Invoke("FlipAnimEnd", m_FlipTime * Time.timeScale);
                }
            }
            else if(m_CurrentAnim != m_AnimPrefix + "Flip") {
                m_CurrentAnim = m_AnimPrefix + "Flip";
                m_AnimSprite.Play(m_CurrentAnim);
                m_AnimSprite.animationCompleteDelegate = FlipAnimCompleteDelegate;
            }
        }
        else if(m_FlipTimer <= 0f && m_CurrentAnim != m_AnimPrefix + "Jump") {
            PlayJumpAnim();
        }
        
        if(m_BoardAnimSprite.renderer.enabled && m_CurrentBoardAnim != m_CurrentAnim) {
            m_BoardAnimSprite.Play(m_CurrentAnim);
            m_CurrentBoardAnim = m_CurrentAnim;
        }
    }
    
    
    /// <summary>
    /// Moves the kinematic body along the spline each frame; nothing happens while the time scale
    /// is 0. The target speed is slide velocity times difficulty times 1.5. Each pass advances the
    /// normalized step by (distance * deltaTime) / length, up to 10 passes, until that frame's
    /// distance is covered; with speed 15, deltaTime 0.02 and length 60, each pass adds 0.005. The
    /// body sits 1.15 units along the spline normal and is turned to match it.
    /// </summary>
    void UpdateSplineMovement()
    {
        if(Time.timeScale > 0f) {
            int attemptCount = 0;

            m_Rigidbody.isKinematic = true;
            Vector3 movePosition = m_Transform.position;

            float distanceTravelled = 0f;
            float distanceToTravel = m_SlideVelocity * m_CurrentDifficultyBoost * 1.5f;
            
            m_SlideSplineTime += Time.deltaTime;
            
            do {
                m_SplineStep = Mathf.Min(m_SplineStep + ((distanceToTravel * Time.deltaTime) / m_SlideSpline.GetLength()), 1f);
                m_Transform.up = m_SlideSpline.GetNormal(m_SplineStep);
                m_Transform.position = m_SlideSpline.GetPositionWorldSpace(m_SplineStep) + (m_Transform.up * 1.15f);
                distanceTravelled += Vector3.Distance(m_Transform.position, movePosition);
                movePosition = m_Transform.position;
                
                attemptCount++;
            }
            while(attemptCount < 10 && distanceTravelled < (distanceToTravel * Time.deltaTime) && m_SplineStep <= 1f);
                
            
            // At the end of the spline the body goes back to physics, upright and moving right at
            // the spline speed; clearing the spline lets FixedUpdate resume standard movement.
            if(m_SplineStep >= 1f) {
                // Reset to fall back to disconnected rail
                m_SlideSplineTime = 0f;
                m_Rigidbody.isKinematic = false;
                m_SplineStep = -1;
                m_Transform.up = Vector3.up;
                m_Rigidbody.velocity = Vector3.right * distanceToTravel;
                if(m_SlideSplineEffectRef && m_SlideSplineEffectRef.particleSystem.isPlaying) {
                    m_SlideSplineEffectRef.particleSystem.Stop();
                }
                m_SlideSpline = null;
            }
            else if(m_SlideSplineEffectRef && m_SlideSplineEffectRef.particleSystem.isPlaying == false) {
                m_SlideSplineEffectRef.particleSystem.Play();
            }
            
            
            // Count a slide transition for every second spent on the spline
            if(m_SlideSplineTime >= 1f) {
                // The count still respects the cap: with a cap of 10 and a count of 10 it stays at
                // 10.
                m_SlideTransitionCount = Mathf.Min(m_SlideTransitionCount + 1, m_SlideTransitionCountMax);
                MessageManagerScript.SetStatEvent("SlideCount", m_SlideTransitionCount);
                m_SlideSplineTime = 0f;
            }
            
            
            // Score
            float moveDistance = Vector3.Distance(m_Transform.position, m_PrevPosition);
            m_TotalDistanceTravelled += moveDistance;
            m_SlideDistanceTravelled += moveDistance;
            MessageManagerScript.IncStatEvent("Score", moveDistance * 5f * Mathf.Max(1f, m_SlideTransitionCount));
            m_PrevPosition = m_Transform.position;
        }
    }
    
    
    /// <summary>
    /// Runs each physics step while off a spline. It scores distance, finds ground with a downward
    /// ray, updates grounded, slide and spline state, resets jump and flip state on landing, and
    /// sets velocity for the ground, rescue or air case. UpdateJump runs next and reads the
    /// grounded state left here.
    /// </summary>
    void UpdateStandardMovement()
    {
        m_AirControlTimer = Mathf.Max(m_AirControlTimer - Time.fixedDeltaTime, 0f);

        // Only the change in x counts toward distance.
        float moveDistance = Mathf.Abs(m_Transform.position.x - m_PrevPosition.x);
        m_TotalDistanceTravelled += moveDistance;
        // Grounded scoring: per x unit, 5 on slides and 2 on plain ground, times the transition
        // count with a floor of 1; 0.3 units on a slide with 3 transitions gives 4.5.
        if(m_DeathVolumeHit == false && m_OnSurfaceTimer > 0f) {
            if(m_OnSlideSurface) {
                MessageManagerScript.IncStatEvent("Score", moveDistance * 5f * Mathf.Max(1f, m_SlideTransitionCount));
            }
            else {
                MessageManagerScript.IncStatEvent("Score", moveDistance * 2f * Mathf.Max(1f, m_SlideTransitionCount));
            }
        }
        
        // The ray reaches the full collider height, doubled while sliding, so the player stays
        // attached over small bumps on a slide.
        float yExtent = m_BoundsYSize;
        if(m_OnSlideSurface && m_OnSurfaceTimer > 0f) {
            yExtent *= 2f;
        }
        
        Transform minHitTransform = null;
        Vector3 minHitNormal = Vector3.zero;
        Vector3 minHitPoint = Vector3.zero;
        float minHitDot = -1f;
        
        // Cast straight down from half a height above the center, measured along the player's up.
        RaycastHit[] hitInfos = Physics.RaycastAll(m_Transform.position + (transform.up * m_BoundsYExtent), -Vector3.up, yExtent, m_FloorMask);
        foreach(RaycastHit hitInfo in hitInfos) {
            Vector3 hitNormal = hitInfo.normal;
            
            // Make sure checking for flat rail should be stopped, else continue
            if(hitInfo.transform.tag == "RailFlat" && Vector3.Dot(hitInfo.transform.up, hitNormal) < .707f)
                continue;

            // Choose the closest ray hit angle to the players transform up
            float dot = Vector3.Dot(transform.up, hitNormal);
            if(dot > minHitDot) {
                minHitTransform = hitInfo.transform;
                minHitNormal = hitNormal;
                minHitPoint = hitInfo.point;
                minHitDot = dot;
            }
        }
        
        if(minHitTransform) {
            // Ignore death volume hits
            if(minHitTransform.tag != "DeathVolume") {
                // Hit the floor, make the player 'grounded'
                if(m_SavingDeath) {
                    Vector3 move = m_Rigidbody.velocity;
                    move.y = 0f;
                    m_Rigidbody.velocity = move;
                    collider.enabled = true;
                    m_SavingDeath = false;
                    m_SavingDeathTimer = 2.5f * Time.timeScale;
                }
                else {
                    m_SurfaceNormal = minHitNormal;
                    
                    // hitNormal.x/y should never both be 0, really hit.normal.x should always be 0 compared to y - could check
                    //based on this but just being safe - use boolean to determine if want to push down on slides
                    bool isLastOnSlide = m_OnSlideSurface;
                    // Slides are found by layer; a spline ride also needs the "RailSpline" tag.
                    m_OnSlideSurface = (int)m_SlideLayerMask == minHitTransform.gameObject.layer;
                    m_OnSlideSurfaceSpline = m_OnSlideSurface && minHitTransform.tag == "RailSpline";

                    // Get spline if hit spline
                    if(m_OnSlideSurfaceSpline) {
                        // Once the spline is set, FixedUpdate skips this method and Update moves
                        // the player along the spline instead.
                        m_SlideSpline = minHitTransform.parent.GetComponent(typeof(RageSpline)) as IRageSpline;
                        m_SplineStep = m_SlideSpline.GetNearestSplinePositionWorldSpace(m_Transform.position, 100);

                        // Fix for weird arc jump at end of spline, search for nearest spline position
                        if(m_SplineStep > .95f) {
                            m_SlideSpline = null;
                            m_SplineStep = -1f;
                        }
                    }
                    else {
                        m_SlideSpline = null;
                    }

                        
                    
                    // Start on slide
                    bool stopedSliding = false;
                    // Moving from plain ground onto a slide plays the start effect and adds one
                    // transition, capped at the maximum.
                    if(isLastOnSlide == false && m_OnSlideSurface) {
                        if(m_SlideStartEffectRef != null) {
                            m_SlideStartEffectRef.position = minHitPoint;
                            if(m_SlideStartEffectRef.particleSystem)
                                m_SlideStartEffectRef.particleSystem.Play();
                        }

                        m_SlideTransitionCount++;
                        m_SlideTransitionCount = Mathf.Min(m_SlideTransitionCount, m_SlideTransitionCountMax);
                        MessageManagerScript.SetStatEvent("SlideCount", m_SlideTransitionCount);
                    }
                    
                    

                    // Landing on plain ground clears the slide multiplier and slide distance;
                    // landing on a slide ends an attack dash and brings gravity back.
                    if(m_OnSlideSurface == false) {
                        stopedSliding = true;
                    }
                    else if(m_AttackTimer > 0f) {
                        m_AttackTimer = 0f;
                        m_Rigidbody.useGravity = true;
                    }
                    
                    if(stopedSliding) {
                        MessageManagerScript.SetStatEvent("SlideCount", 0f);
                        if(m_OnSlideSurface)
                            m_SlideTransitionCount = 1f;
                        else
                            m_SlideTransitionCount = 0f;
                        
                        m_SlideDistanceTravelled = 0.0f;
                    }
                    
                    
                    // Reset can jump only if currently not jumping
                    if(m_JumpTimer <= 0f || m_JumpTimer > .5f) {
                        MessageManagerScript.SetStatEvent("FlipCount", 0f);
                        
                        m_OnSurfaceTimer = .25f;
                        m_CanFlip = false;
                        m_JumpTimer = 0f;
                        m_FlipTimer = 0f;
                        m_FlipCount = 0f;
                        m_LastSafePos = transform.position;
                    }
                    
                    // Reset Double Jump
                    if(m_WantsJump == false) {
                        m_CanJump = true;
                        m_CanDoubleJump = true;
                        m_WantsDoubleJump = false;
                    }
                    
                        
                    // Can attack untill hit ground while not sliding
                    m_CanAttack = true;
                    
                    
                    // Move directly along slide if sliding - to smooth out movement at low velocities
                    // While sliding, the body is placed on the hit point at a fraction of its
                    // half-height and velocity is set along the surface tangent, which keeps it on
                    // the slide at low speed.
                    if(m_OnSurfaceTimer > 0f && m_OnSlideSurface) {
                        // The body is snapped to 0.4 of its half-height above the hit point, or
                        // 0.66 on a nearly flat slide without boost.
                        float heightOffsetPercent = .4f;
                        
                        // This is a crescendo run effect and will look like a bug
                        if(m_BoostTimer <= 0f && m_SurfaceNormal.y > .99f) {
                            heightOffsetPercent = .66f;
                        }
                        
                        m_Rigidbody.MovePosition(minHitPoint + (transform.up * (m_BoundsYExtent * heightOffsetPercent)));
                        m_PrevPosition.y = rigidbody.position.y;
                        
                        // The tangent is the normal crossed with forward: an up normal gives (1,
                        // 0, 0), to the right, at the plain slide velocity.
                        Vector3 moveDir = (Vector3.Cross(m_SurfaceNormal, Vector3.forward));
                        m_Rigidbody.velocity = moveDir * m_SlideVelocity;
                    }
                }
            }
        }
        else {
            // Count down the grounded timer while off the surface
            m_OnSurfaceTimer = Mathf.Max(m_OnSurfaceTimer - Time.fixedDeltaTime, 0f);
            if(m_OnSurfaceTimer <= 0f) {
                m_OnSlideSurface = false;
                m_OnSlideSurfaceSpline = false;
            }
        }
        
        
        // For some reason have to use change in x to give it the highest number
        if(m_OnSlideSurface && m_OnSurfaceTimer > .24f) {
            float distanceToIncrement = moveDistance;
            // Scaled by difficulty and boost: 0.3 units at difficulty 1.2 with boost 1.25 gives
            // 0.45.
            distanceToIncrement *= m_CurrentDifficultyBoost;
            
            if(m_BoostTimer > 0f) {
                distanceToIncrement *= m_Boost;
            }

            m_SlideDistanceTravelled += distanceToIncrement;
        }
        
        
        
        // Update velocity to move in direction of hit normal
        float velocityMag = m_SlideVelocity * m_CurrentDifficultyBoost;
        float surfaceVelocityMag = m_RunVelocity * m_CurrentDifficultyBoost;
        if(m_BoostTimer > 0f) {
            velocityMag *= m_SlideBoardMult;
            velocityMag *= m_Boost;
            surfaceVelocityMag = velocityMag;
        }
        
        
        if(m_OnSurfaceTimer > 0f) {
            Vector3 moveDir = (Vector3.Cross(m_SurfaceNormal, Vector3.forward));
            m_SurfaceRight = moveDir;
            if(m_OnSlideSurface) {
                // Speed is only raised to the target along the tangent; a faster body is not
                // slowed.
                if(m_Rigidbody.velocity.magnitude < velocityMag) {
                    m_Rigidbody.velocity = moveDir * velocityMag;
                }
            }
            else if(m_OnSlideSurface == false) {
                if(m_Rigidbody.velocity.magnitude < surfaceVelocityMag) {
                    m_Rigidbody.velocity = moveDir * surfaceVelocityMag;
                }
            }
        }
        else if(m_SavingDeath) {
            Vector3 newVelocity = m_Rigidbody.velocity;
            if(m_Rigidbody.position.y > (m_LastSafePos.y + 5f)) {
                collider.enabled = true;
                if(m_Rigidbody.velocity.x < m_RunVelocity) {
                    m_Rigidbody.AddForce(m_MoveDirection * m_RunVelocity);
                }

                newVelocity.y = 5f;

                RaycastHit hitInfo;
                if(Physics.Raycast(transform.position, -Vector3.up, out hitInfo, 125f, m_FloorMask)) {
                    newVelocity.y = 0f;
                    m_Rigidbody.velocity = newVelocity;

                    collider.enabled = true;
                    m_SavingDeath = false;
                    m_SavingDeathTimer = 2.5f * Time.timeScale;
                }
            }
            else {
                newVelocity.y = 20f;
            }
            
            m_Rigidbody.velocity = newVelocity;
        }
        else if(m_AirControlTimer <= 0f) {
            // Add force to increase velocity when off surface
            if(m_Rigidbody.velocity.x < m_RunVelocity) {
                m_Rigidbody.AddForce(m_MoveDirection * m_RunVelocity);
            }
        }
    }
    
    /// <summary>
    /// Runs after UpdateStandardMovement each physics step off a spline. It applies the ground
    /// jump, the queued double jump, the long-jump force and flip scoring, then moves the jump
    /// timer forward.
    /// </summary>
    void UpdateJump()
    {
        if(m_WantsJump && m_CanJump && m_OnSurfaceTimer > 0f) {
            Vector3 vel = m_Rigidbody.velocity;
            if(m_OnSlideSurface) {
                // Adds the jump to vertical speed, with the jump value as the floor: falling at -3
                // with 10 gives 10, and rising at 4 gives 14.
                vel.y = Mathf.Max(vel.y + m_InitialSlideJumpVelocity, m_InitialSlideJumpVelocity);
            }
            else {
                vel.y = Mathf.Max(vel.y + m_InitialJumpVelocity, m_InitialJumpVelocity);
            }
            m_Rigidbody.velocity = vel;
            
			if(m_JumpSoundRef) {
				m_JumpSoundRef.SendMessage("OnPlaySound", SendMessageOptions.DontRequireReceiver);
			}
            
            m_CanJump = false;
            // A small nonzero start makes the timer begin counting; zeroing the grounded timer
            // makes the player airborne right away.
            m_JumpTimer = .001f;
            m_OnSurfaceTimer = 0f;
        }
        
        if(m_WantsJump) {
            // A double jump happens on the press after an airborne release. Raising the timer to
            // at least 0.31 skips the long-jump window and passes the flip threshold, and a flip
            // is armed.
            if(m_WantsDoubleJump) {
                Vector3 vel = m_Rigidbody.velocity;
                vel.y = Mathf.Max(vel.y + m_DoubleJumpVelocity, m_DoubleJumpVelocity);
                m_Rigidbody.velocity = vel;

                m_JumpTimer = Mathf.Max(m_JumpTimer, .31f);
                
				if(m_JumpSoundRef) {
					m_JumpSoundRef.SendMessage("OnPlaySound", SendMessageOptions.DontRequireReceiver);
				}
                
                m_WantsDoubleJump = false;
                m_CanDoubleJump = false;
                m_CanJump = false;
                m_CanFlip = true;
            }
            
            
            // Allow long jumps
            if(m_JumpTimer > .2f && m_JumpTimer <= .3f) {
                if(m_OnSlideSurface) {
                    m_Rigidbody.AddForce(Vector3.up * m_SlideJumpVelocity);
                }
                else {
                    m_Rigidbody.AddForce(Vector3.up * m_JumpVelocity);
                }
            }
            
            
            // Flip flag 
            if(m_JumpTimer > .1f) {
                if(m_CanFlip) {
                    m_FlipTimer += Time.fixedDeltaTime;
                    m_CanFlip = false;

                    if(m_BoostTimer > 0f) {
                        m_FlipCount++;
                        
                        float flipScore = 25f;
                        if(m_FlipCount <= 1f) {
                            flipScore = 50f;
                        } else if(m_FlipCount <= 2f) {
                            flipScore = 100f;
                        } else if(m_FlipCount <= 3f) {
                            flipScore = 250f;
                        } else if(m_FlipCount >= 4f) {
                            flipScore = 1000f * (m_FlipCount / 4f);
                        }
                        
                        // A fifth of the flip score goes to slide distance; the score stat gets it
                        // times the transition multiplier.
                        m_SlideDistanceTravelled += flipScore / 5f;
                        MessageManagerScript.SetStatEvent("FlipCount", flipScore);
                        MessageManagerScript.IncStatEvent("Score", flipScore * Mathf.Max(1f, m_SlideTransitionCount));
                        
                        if(m_JumpSoundRef) {
                            m_JumpSoundRef.SendMessage("OnPlaySound", SendMessageOptions.DontRequireReceiver);
                        }
                    }
                }
            }
        }
        
        // Advance the jump timer while jumping
        if(m_JumpTimer > 0f) {
            // Inside FixedUpdate, Time.deltaTime returns the fixed step, so the timer grows at
            // physics rate.
            m_JumpTimer = Mathf.Max(m_JumpTimer + Time.deltaTime, 0f);
        }
    }
    
    
    /// <summary>
    /// Runs standard movement and then the jump logic only when no spline is attached, so the jump
    /// reads this step's grounded state. Saving the position afterwards makes the next step's
    /// distance equal to one step's motion.
    /// </summary>
    void FixedUpdate()
    {
        // Standard slide and run movement, and jumping
        if(m_SlideSpline == null) {
            UpdateStandardMovement();
            UpdateJump();
        }
        
        // Update previous position for determining distance and side for direction change
        m_PrevPosition = m_Transform.position;
    }
    
    
    /// <summary>
    /// Moves along the spline each frame when one is attached, reports distance and air time, and
    /// counts down the attack, power-up and grace timers, clamped at zero. It also raises the
    /// difficulty multiplier toward its cap.
    /// </summary>
    void Update()
    {
        // Move along the spline while on one
        if(m_SlideSpline != null) {
            UpdateSplineMovement();
        }
        
        
        // Set ui information
        MessageManagerScript.SetStatEvent("Distance", m_TotalDistanceTravelled);
        MessageManagerScript.SetStatEvent("SlideDistance", m_SlideDistanceTravelled);
        // Air time counts only while airborne and outside a death volume.
        if(m_DeathVolumeHit == false && m_OnSurfaceTimer <= 0f) {
            MessageManagerScript.IncStatEvent("Air", Time.deltaTime);
        }
        
        if(m_FlipTimer > 0f) {
            m_FlipTimer = Mathf.Max(m_FlipTimer + Time.deltaTime, 0f);
        }

        if(m_AttackTimer > 0f) {
            m_AttackTimer = Mathf.Max(0, m_AttackTimer - Time.deltaTime);
            // The end of a dash brings gravity back; landing on a slide can end it earlier.
            if(m_AttackTimer <= 0f) {
                m_Rigidbody.useGravity = true;
            }
        }
        
        // Check boost timer
        m_BoostTimer = Mathf.Max(0f, m_BoostTimer - Time.deltaTime);
        m_MagnetTimer = Mathf.Max(0f, m_MagnetTimer - Time.deltaTime);
        m_CreditTimer = Mathf.Max(0f, m_CreditTimer - Time.deltaTime);
        m_SavingDeathTimer = Mathf.Max(0f, m_SavingDeathTimer - Time.deltaTime);
        
        // Boost difficulty
        m_CurrentDifficultyBoost = Mathf.Min(m_MaxDifficultyBoost, m_CurrentDifficultyBoost + (m_DifficultyBoostRate * Time.deltaTime));
    }
}
