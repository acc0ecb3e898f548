/*
 * Runs the first-person player. Each frame it turns joystick axes into walk or run state and
 * animator blend values, and it uses the targets reported by PlayerRaycaster events to set up
 * interact, push/pull, fire and throw buttons on UIElementsController. UI callbacks then act on
 * the current target or the held object: picking up items, throwing with a hold-to-charge press,
 * firing the blaster, shocker or sticky bullets, opening doors and bolts, crouching, jumping and
 * being paralyzed. Shared state includes the static _objInHands/_onHands pair,
 * PlayerRaycaster._findedItem and the references that Start caches, so the callbacks depend on
 * Awake and Start having run first. Blaster and shocker ammo is saved to PlayerPrefs each time it
 * changes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CnControls;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
/// <summary>
/// Player controls
/// </summary>
public class PlayerController : MonoBehaviour {
    /// <summary>
    /// Stick magnitude at or below which the controller is put in walking mode; above it the player
    /// runs. Example: limit 0.5 and stick (0.3, 0.3) give magnitude about 0.42, so walking.
    /// </summary>
    [Range(0f, 0.99f)]
    public float _isWalkingLimit;
    public Transform _itemPlace;
    public Transform _bulletPlace;
    public Transform _gunPlace;
    /// <summary>
    /// Object currently held: a carried map object under _itemPlace, or a gun. It is null when the
    /// hands are empty, and both throw methods reset it to null.
    /// </summary>
    public static GameObject _objInHands;
    /// <summary>
    /// Set true only by a MapObj pickup in TakeInHand, and cleared by both throw methods.
    /// </summary>
    public static bool _onHands;
    /// <summary>
    /// Noise meter bars. Start replaces whatever was assigned with the Image children of
    /// "VolumeMeter", sorted by name, so index level-1 is the bar for that level.
    /// </summary>
    public Image[] images;
    public GameObject codeSmartPhone;
    public GameObject _myHomeDoor;
    public bool jumpDisabled;
    public bool controlDisabled;
    public static UnityStandardAssets.Characters.FirstPerson.FirstPersonController _firstPersonController;
    public static Transform _playerTransform;
    /// <summary>
    /// Mirrors the raycaster events: true after OnTarget or OnMyHomeDoor, false after OffTarget.
    /// </summary>
    public static bool objFinded;
    /// <summary>
    /// First instance that reached Awake; any later instance destroys its own GameObject.
    /// </summary>
    public static PlayerController _playerController;
    /// <summary>
    /// True from entering to leaving any trigger tagged DangerousZone.
    /// </summary>
    public static bool dangerousZone;
    /// <summary>
    /// Holds the press start time between StartPress and EndPress; EndPress then overwrites it with
    /// the held duration.
    /// </summary>
    float timeInSec;
    /// <summary>
    /// Static, so every instance reads and writes the same level.
    /// </summary>
    private static int noiseLevel;
    //Publics
    public int NoiseLevel {
        get {
            return noiseLevel;
        }
        // Each assignment asks for a meter flash, but NoiseMonitor ignores the request while a
        // previous flash is still running.
        set {
            noiseLevel = value;
            NoiseMonitor(noiseLevel);
        }
    }
    public int BlasterShots {
        get {
            return _blasterShots;
        }
        // Writing through to PlayerPrefs lets the count survive a scene reload; Start reads it
        // back.
        set {
            _blasterShots = value;
            PlayerPrefs.SetInt("BlasterShots", value);
        }
    }
    public int ShockerShots {
        get {
            return _shockerShots;
        }
        set {
            _shockerShots = value;
            PlayerPrefs.SetInt("ShockerShots", value);
        }
    }
    /// <summary>
    /// Impulse magnitudes given to the cryo, sticky and lightning projectiles, because each launch
    /// direction is normalized first.
    /// </summary>
    public float bulletSpeed = 2000f;
    public float stickybulletSpeed = 2000f;
    public float shockerBulletSpeed = 2000f;
    public Animator _animator;
    private Image _target;
    /// <summary>
    /// Turned on one frame after a MapObj pickup by IkStarter and turned off by both throw methods.
    /// </summary>
    public bool ikActive;
    private bool _noisePlaying;
    public GameObject CryoBulletPrefab;
    public GameObject StickyBulletPrefab;
    public GameObject LightningBulletPrefab;
    public float throwForce = 2f;
    /// <summary>
    /// Seconds required between blaster or shocker shots. Sticky shots use stickyFireRate instead.
    /// </summary>
    float fireRate = 2f;
    private float stickyFireRate = 0.5f;
    /// <summary>
    /// A single timestamp shared by all three weapons, so a blaster shot also holds back the next
    /// sticky shot for 0.5 s.
    /// </summary>
    private float lastFireTime;
    public bool chapterComplete = false;
    /// <summary>
    /// Layers that block standing up; SitStand casts upward against them.
    /// </summary>
    public LayerMask standmask;
    /// <summary>
    /// Offset added to the "kid" child when sitting and subtracted when standing, so the two calls
    /// must alternate to return it to its start.
    /// </summary>
    public Vector3 sitShift;
    public static event System.Action LockClick;
    public static event System.Action TakeOnHands;
    public static event System.Action Take;
    public static event System.Action PushPullHint;
    /// <summary>
    /// Copied from the static _objInHands every Update so the value shows on this instance.
    /// </summary>
    public GameObject dedugObjInHands;
    public bool frozen;
    /// <summary>
    /// Number of paralysis coroutines still running; only the last one to finish lifts the freeze.
    /// </summary>
    int freezes;
    bool climbProcess;
    Ray rayForClimb;
    RaycastHit hitClimbObj;
    GameObject climbedObj;
    float distanceToClimbedObj;
    private MinimapCameraController _mmCamCont;
    private CharacterController _characterController;
    private int _blasterShots;
    private int _shockerShots;
    private Transform kid;

    /// <summary>
    /// The coroutine runs up to its first yield before StartCoroutine returns, so the flag is set
    /// here before ShowNoise clears it again at its end.
    /// </summary>
    public void NoiseMonitor(int level) {
        if(!_noisePlaying) {
            StartCoroutine(ShowNoise(level));
            _noisePlaying = true;
        }
    }

    /// <summary>
    /// Lights one bar for 0.2 s. The level is clamped to the bar count, for example 7 with 5 bars
    /// lights images[4]. Zero or negative levels light nothing, but the flag is still held until
    /// the next frame.
    /// </summary>
    IEnumerator ShowNoise(int level) {
        if(level > 0) {
            if(level > images.Length) {
                level = images.Length;
            }
            images[level - 1].enabled = true;
            yield return new WaitForSeconds(0.2f);
            images[level - 1].enabled = false;
        }
        yield return null;
        _noisePlaying = false;
    }

    void OnEnable() {
        // The home-door event shares this handler, and FindedInvObj skips _myHomeDoor when
        // choosing a button.
        PlayerRaycaster.OnTarget += FindedInvObj;
        PlayerRaycaster.OffTarget += LostInvObj;
        PlayerRaycaster.OnMyHomeDoor += FindedInvObj;
    }
    void OnDisable() {
        PlayerRaycaster.OnTarget -= FindedInvObj;
        PlayerRaycaster.OffTarget -= LostInvObj;
        PlayerRaycaster.OnMyHomeDoor -= FindedInvObj;
    }
    /// <summary>
    /// GetComponentsInChildren also returns the VolumeMeter root's own Image, so this keeps only
    /// the real bars. It looks up VolumeMeter again for every element it tests.
    /// </summary>
    private static bool IsNotParent(Image item) {
        return item.transform != GameObject.Find("VolumeMeter").transform;
    }

    void Awake() {
        // The static transform is assigned before the duplicate check, so even an instance about
        // to destroy itself sets it.
        _playerTransform = transform;

        if(_playerController != null) {
            Destroy(gameObject);
            return;
        }
        _playerController = this;

        _firstPersonController = GetComponent<UnityStandardAssets.Characters.FirstPerson.FirstPersonController>();
    }
    void Start() {
        // Resets time scale to normal every time a player starts.
        Time.timeScale = 1f;
        images = GameObject.Find("VolumeMeter").transform.GetComponentsInChildren<Image>();
        images = System.Array.FindAll(images, IsNotParent);
        foreach(Image i in images) {
            i.enabled = false;
        }
        // The order of the bars follows the default string comparison of their object names.
        images = images.OrderBy(p => p.gameObject.name).ToArray();
        // These mount points are looked up by name under the first child; Find returns null if a
        // name is absent.
        _itemPlace = transform.GetChild(0).Find("ItemPlace");
        _bulletPlace = transform.GetChild(0).Find("BulletPlace");
        _gunPlace = transform.GetChild(0).Find("GunPlace");
        _myHomeDoor =  GameObject.Find("MyDoor");
        _animator = GetComponentInChildren<Animator>();
        _target = GameObject.Find("Target").GetComponent<Image>();
        _mmCamCont = FindObjectOfType<MinimapCameraController>();
        _characterController = gameObject.GetComponent<CharacterController>();
        codeSmartPhone = GameObject.Find("CodeSmartPhone");
        _objInHands = null;
        _onHands = false;
        lastFireTime = 0;
        jumpDisabled = false;
        controlDisabled = false;
        chapterComplete = false;
        // Assigning through the properties also writes the values back to PlayerPrefs, so
        // first-time defaults from Constants get stored right away.
        if(PlayerPrefs.HasKey("BlasterShots")) {
            BlasterShots = PlayerPrefs.GetInt("BlasterShots");
        } else {
            BlasterShots = Constants.BlasterMagazine;
        }
        if(PlayerPrefs.HasKey("ShockerShots")) {
            ShockerShots = PlayerPrefs.GetInt("ShockerShots");
        } else {
            ShockerShots = Constants.ShockerMagazine;
        }
        // Used by SitStand for the sitShift offset.
        kid = _playerTransform.Find("kid");
    }

    private void Update() {
        if(!controlDisabled) {
            Vector2 moveVector = new Vector2(CnInputManager.GetAxis("Horizontal"), CnInputManager.GetAxis("Vertical"));
            // Both axes count toward the run threshold, so strafing can make the player run too.
            if(moveVector.magnitude > _isWalkingLimit) {
                _firstPersonController.M_IsWalking = false;
            } else {
                _firstPersonController.M_IsWalking = true;
            }

            PlayerData._playerPosition = _playerTransform.position;
            // The vertical blend value depends on direction and gait: forward gives 0.5 when
            // walking and 1 when running, exactly zero gives 0, and backward gives -0.5 or -1.
            if(CnInputManager.GetAxis("Vertical") > 0.01f) {
                if(_firstPersonController.M_IsWalking) {
                    _animator.SetFloat("yAxis", 0.5f);
                } else {
                    _animator.SetFloat("yAxis", 1);
                }
            } else if(CnInputManager.GetAxis("Vertical") == 0) {
                _animator.SetFloat("yAxis", 0);
            } else if(_firstPersonController.M_IsWalking) {
                _animator.SetFloat("yAxis", -0.5f);
            } else {
                _animator.SetFloat("yAxis", -1);
            }

            if(Mathf.Abs(CnInputManager.GetAxis("Horizontal")) > 0.01f) {
                // The horizontal value goes to the animator unchanged once it passes the 0.01 dead
                // zone.
                _animator.SetFloat("xAxis", CnInputManager.GetAxis("Horizontal"));
            } else {
                _animator.SetFloat("xAxis", 0);
            }

        } else {
            // While controls are disabled both blend values are held at zero, whatever the stick
            // reads.
            _animator.SetFloat("xAxis", 0);
            _animator.SetFloat("yAxis", 0);
        }

        // This direction is used only for the debug rays, which are drawn only in the editor view.
        Vector3 mousePos = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height / 2, 5f)) - _itemPlace.position;
        Debug.DrawRay(_itemPlace.position, mousePos.normalized * 5, Color.green);
        Debug.DrawRay(_playerTransform.position + Vector3.up * 0.5f, _playerTransform.forward * 1.5f, Color.cyan);

        dedugObjInHands = _objInHands;
    }

    /// <summary>
    /// Picks the interact UI for the new target by tag. Locked doors show a key sprite, bolt-locked
    /// doors a lock sprite, and other doors the default button. InvObj and MapObj targets get
    /// push/pull. A locked bolt gets the key sprite. For other objects apart from the home door, a
    /// note gets the note button and the pickable tags get push/pull.
    /// </summary>
    void FindedInvObj() {
        // The flag is set even when the raycaster reports no item.
        objFinded = true;
        if(PlayerRaycaster._findedItem != null) {
            if(PlayerRaycaster._findedItem.CompareTag("Door")) {
                if(PlayerRaycaster._findedItem.GetComponent<Doors>().locked) {
                    UIElementsController.Instance.FindAndEnableCurrentInteractBtn(UIElementsController.Instance._doorInteract);
                    UIElementsController.Instance._doorInteract.image.sprite = Resources.Load<Sprite>("Sprites/Key-256");
                    UIElementsController.Instance.EnableInteractableOnEnabledInteractButton();
                } else if(PlayerRaycaster._findedItem.GetComponent<Doors>().boltLocked) {
                    UIElementsController.Instance.FindAndEnableCurrentInteractBtn(UIElementsController.Instance._doorInteract);
                    UIElementsController.Instance._doorInteract.image.sprite = Resources.Load<Sprite>("Sprites/Lock-256");
                    UIElementsController.Instance.EnableInteractableOnEnabledInteractButton();
                } else {
                    UIElementsController.Instance.FindAndEnableCurrentInteractBtn(UIElementsController.Instance._doorInteract);
                    UIElementsController.Instance.EnableInteractableOnEnabledInteractButton();
                }
            } else if(PlayerRaycaster._findedItem.CompareTag("InvObj") || PlayerRaycaster._findedItem.CompareTag("MapObj")) {
                UIElementsController.Instance.InteractableOn(UIElementsController.Instance._pushPullButton);
                PushPullHint?.Invoke();
            } else if(PlayerRaycaster._findedItem.CompareTag("Bolt")) {
                if(PlayerRaycaster._findedItem.GetComponent<BoltController>().BoltLocked) {
                    UIElementsController.Instance.FindAndEnableCurrentInteractBtn(UIElementsController.Instance._doorInteract);
                    UIElementsController.Instance._doorInteract.image.sprite = Resources.Load<Sprite>("Sprites/Key-256");
                    UIElementsController.Instance.EnableInteractableOnEnabledInteractButton();
                }
            } else if(PlayerRaycaster._findedItem != _myHomeDoor) {
                if(PlayerRaycaster._findedItem.GetComponent<TheNote>()) {
                    UIElementsController.Instance.FindAndEnableCurrentInteractBtn(UIElementsController.Instance._noteButton);
                    UIElementsController.Instance.EnableInteractableOnEnabledInteractButton();
                } else if(PlayerRaycaster._findedItem.CompareTag("Apple") || PlayerRaycaster._findedItem.CompareTag("StickyBullet") || PlayerRaycaster._findedItem.CompareTag("Battery") || PlayerRaycaster._findedItem.CompareTag("SoundTrap") || PlayerRaycaster._findedItem.CompareTag("ElectroTrap") || PlayerRaycaster._findedItem.CompareTag("IceTrap")) {
                    UIElementsController.Instance.InteractableOn(UIElementsController.Instance._pushPullButton);
                    PushPullHint?.Invoke();
                }
            }
        }
    }

    /// <summary>
    /// Runs when the target is lost and restores the hand-based UI. The interact button stays
    /// enabled for held weapons, traps and the open binocular view. When the binoculars button is
    /// showing and rotation is locked, the method returns before push/pull, throw and fire buttons
    /// are changed. After that a held gun gets the fire button back, showing the battery-low sprite
    /// when its magazine is empty.
    /// </summary>
    void LostInvObj() {
        objFinded = false;
        if(_objInHands) {
            if(_objInHands.GetComponent<Blaster>() || _objInHands.GetComponent<StickyGun>() || _objInHands.GetComponent<Shocker>() || UIElementsController.Instance.BinocularsView.activeSelf || _objInHands.GetComponent<Trap>()) {
                //don't disable FireBtn //don't disable binoculars
            } else {
                UIElementsController.Instance.DisableInteractableOnEnabledInteractButton();
            }
            if(UIElementsController.Instance._binocularsButton.gameObject.activeSelf && !_firstPersonController.CanRotate) { //Hotfix otherwise it also throw in BinocularsMode
                return;
            }
        } else {
            if(UIElementsController.Instance._binocularsButton.gameObject.activeSelf && !_firstPersonController.CanRotate) {
                return;
            }
            UIElementsController.Instance.DisableInteractableOnEnabledInteractButton();
        }
        UIElementsController.Instance.InteractableOff(UIElementsController.Instance._pushPullButton);
        // The throw button is switched on again only while a map object is carried and the
        // button's GameObject is inactive.
        if(_onHands && !UIElementsController.Instance._throwButton.gameObject.activeSelf) {
            UIElementsController.Instance.InteractableOn(UIElementsController.Instance._throwButton);
        }
        if(_objInHands) {
            if(_objInHands.GetComponent<Blaster>() != null) {
                UIElementsController.Instance.FindAndEnableCurrentInteractBtn(UIElementsController.Instance._fireButton);
                UIElementsController.Instance.EnableInteractableOnEnabledInteractButton();
                if(BlasterShots == 0) {
                    UIElementsController.Instance._fireButton.image.sprite = Resources.Load<Sprite>("Sprites/battery-low");
                } else {
                    UIElementsController.Instance._fireButton.image.sprite = Resources.Load<Sprite>("Sprites/Fire");
                }
            }
            if(_objInHands.GetComponent<Shocker>() != null) {
                UIElementsController.Instance.FindAndEnableCurrentInteractBtn(UIElementsController.Instance._fireButton);
                UIElementsController.Instance.EnableInteractableOnEnabledInteractButton();
                if(ShockerShots == 0) {
                    UIElementsController.Instance._fireButton.image.sprite = Resources.Load<Sprite>("Sprites/battery-low");
                } else {
                    UIElementsController.Instance._fireButton.image.sprite = Resources.Load<Sprite>("Sprites/Fire");
                }
            }
            if(_objInHands.GetComponent<StickyGun>() != null) {
                UIElementsController.Instance.FindAndEnableCurrentInteractBtn(UIElementsController.Instance._fireButton);
                UIElementsController.Instance.EnableInteractableOnEnabledInteractButton();
                UIElementsController.Instance._fireButton.image.sprite = Resources.Load<Sprite>("Sprites/Fire");
            }
            if(_objInHands.GetComponent<Trap>() != null) {
                UIElementsController.Instance.FindAndEnableCurrentInteractBtn(UIElementsController.Instance._fireButton);
                UIElementsController.Instance.EnableInteractableOnEnabledInteractButton();
                // A discharged trap keeps the fire button enabled with the battery-low sprite. A
                // charged trap has the button enabled and then disabled again straight away.
                if(_objInHands.GetComponent<Trap>().trapChargeStatus == TrapChargeStatus.discharged) {
                    UIElementsController.Instance._fireButton.image.sprite = Resources.Load<Sprite>("Sprites/battery-low");
                } else {
                    UIElementsController.Instance.DisableInteractableOnEnabledInteractButton();
                }
            }
        }
    }

    // Возможность брать в инвентарь
    public void TakeInHand() {

        // Pickable tags go into the inventory. If AddToInv refuses the item, nothing below runs
        // and the item stays in the world. Otherwise it becomes an inactive child of the player
        // and is also added to the list for its tag. InvObj items are not added to any list. Traps
        // are stopped when picked up.
        if(PlayerRaycaster._findedItem.CompareTag("InvObj")||PlayerRaycaster._findedItem.CompareTag("Apple")|| PlayerRaycaster._findedItem.CompareTag("StickyBullet") ||PlayerRaycaster._findedItem.CompareTag("Battery") || PlayerRaycaster._findedItem.CompareTag("SoundTrap") || PlayerRaycaster._findedItem.CompareTag("ElectroTrap") || PlayerRaycaster._findedItem.CompareTag("IceTrap")) {
            if(Inventory._inventory.AddToInv(PlayerRaycaster._findedItem.GetComponent<InventoryItem>())) {
                if(_objInHands) {
                    // A held gun keeps its fire button enabled. Any other held object loses the
                    // interact button.
                    if(_objInHands.GetComponent<Blaster>() != null || _objInHands.GetComponent<StickyGun>() != null || _objInHands.GetComponent<Shocker>() != null) {
                        //don't disable FireBtn
                    } else {
                        UIElementsController.Instance.DisableInteractableOnEnabledInteractButton();
                    }
                }
                // Stops the highlight blink on the picked item.
                if(PlayerRaycaster._findedItem.GetComponentInChildren<Animator>()) {
                    PlayerRaycaster._findedItem.GetComponentInChildren<Animator>().SetBool("Blinked", false);
                }
                // The item stays in the scene as an inactive child of the player. Fire later takes
                // sticky bullets from the end of StickyBullets and reactivates them at the muzzle.
                PlayerRaycaster._findedItem.transform.SetParent(_playerTransform);
                PlayerRaycaster._findedItem.transform.localPosition = Vector3.zero;
                PlayerRaycaster._findedItem.gameObject.SetActive(false);
                if(PlayerRaycaster._findedItem.CompareTag("Apple")) {
                    Inventory._inventory.Apples.Add(PlayerRaycaster._findedItem.GetComponent<InventoryItem>());
                }
                if(PlayerRaycaster._findedItem.CompareTag("StickyBullet")) {
                    Inventory._inventory.StickyBullets.Add(PlayerRaycaster._findedItem.GetComponent<InventoryItem>());
                }
                if(PlayerRaycaster._findedItem.CompareTag("SoundTrap")) {
                    Inventory._inventory.SoundTraps.Add(PlayerRaycaster._findedItem.GetComponent<InventoryItem>());
                    if(PlayerRaycaster._findedItem.GetComponent<Trap>()) {
                        PlayerRaycaster._findedItem.GetComponent<Trap>().StopThisTrap();
                    }
                }
                if(PlayerRaycaster._findedItem.CompareTag("ElectroTrap")) {
                    Inventory._inventory.ElectroTraps.Add(PlayerRaycaster._findedItem.GetComponent<InventoryItem>());
                    if(PlayerRaycaster._findedItem.GetComponent<Trap>()) {
                        PlayerRaycaster._findedItem.GetComponent<Trap>().StopThisTrap();
                    }
                }
                if(PlayerRaycaster._findedItem.CompareTag("IceTrap")) {
                    Inventory._inventory.IceTraps.Add(PlayerRaycaster._findedItem.GetComponent<InventoryItem>());
                    if(PlayerRaycaster._findedItem.GetComponent<Trap>()) {
                        PlayerRaycaster._findedItem.GetComponent<Trap>().StopThisTrap();
                    }
                }
                if(PlayerRaycaster._findedItem.CompareTag("Battery")) {
                    Inventory._inventory.Batteries.Add(PlayerRaycaster._findedItem.GetComponent<InventoryItem>());
                }
            }
        } else if(PlayerRaycaster._findedItem.CompareTag("MapObj")) {
            StartCoroutine(IkStarter());
            // While already carrying something, the swap happens only if the carried object has a
            // pickable tag. That object is hidden under the player and the new one takes its
            // place. If the carried object is another map object, nothing is picked up, but the
            // events and pitch limit below still run for the current object.
            if(_onHands) {
                if(_objInHands.CompareTag("InvObj")||_objInHands.CompareTag("Apple") || _objInHands.CompareTag("StickyBullet")||_objInHands.CompareTag("Battery") || _objInHands.CompareTag("SoundTrap") || _objInHands.CompareTag("ElectroTrap") || _objInHands.CompareTag("IceTrap")) {
                    _objInHands.transform.parent = _playerTransform;
                    _objInHands.transform.localPosition = Vector3.zero;
                    _objInHands.transform.localEulerAngles = Vector3.zero;
                    _objInHands.transform.GetComponent<Rigidbody>().isKinematic = true;
                    _objInHands.SetActive(false);
                    PlayerRaycaster._findedItem.GetComponent<Rigidbody>().isKinematic = true;
                    PlayerRaycaster._findedItem.transform.parent = _itemPlace;
                    _objInHands = PlayerRaycaster._findedItem;
                    // GetChild(0) is the new item because the previous one was just moved out of
                    // _itemPlace.
                    _itemPlace.GetChild(0).localPosition = Vector3.zero;
                    _itemPlace.GetChild(0).localEulerAngles = Vector3.zero;
                    UIElementsController.Instance.InteractableOn(UIElementsController.Instance._throwButton);

                }
            } else {
                _onHands = true;
                PlayerRaycaster._findedItem.GetComponent<Rigidbody>().isKinematic = true;
                PlayerRaycaster._findedItem.transform.parent = _itemPlace;
                _objInHands = PlayerRaycaster._findedItem;
                _itemPlace.GetChild(0).localPosition = Vector3.zero;
                _itemPlace.GetChild(0).localEulerAngles = Vector3.zero;
                UIElementsController.Instance.InteractableOn(UIElementsController.Instance._throwButton);
            }
            TakeOnHands?.Invoke();
            // Large objects limit how far the camera can look up or down. Example: a 1×0.5×0.5 box
            // has a diagonal of about 1.22, so the limit becomes 20 instead of 40. The throw
            // methods restore it to 60.
            if(_objInHands.GetComponent<Renderer>().bounds.size.magnitude > 1f) {
                _firstPersonController.m_MouseLook.MaximumX = 20;
            } else {
                _firstPersonController.m_MouseLook.MaximumX = 40;
            }

            //BorderFix
            ExpandCharacterController(true);
            //SmartPhoneFix
            if(_objInHands == codeSmartPhone) {
                // The phone's pose overrides the zeroed pose set above. Picking it up also marks
                // the code as watched and stops the phone's blinking.
                _objInHands.transform.localPosition = new Vector3(0f, 0.2f, 0f);
                _objInHands.transform.localEulerAngles = new Vector3(90f, 180f, 0f);
                AdHintsController.Instance.CodeWatched = true;
                AdHintsController.Instance.Phone.GetComponent<Animator>().SetBool("Blinked", false);
            }
        }
        // Raised on every call, including refused pickups and targets with other tags.
        Take?.Invoke();
    }
    /// <summary>
    /// Full-strength throw. For a gun it takes the body under _gunPlace, otherwise the body under
    /// _itemPlace. A held trap is armed as set by the player. The body is unparented, its physics
    /// turned on and an impulse of throwForce applied. Inventory items also lose the first UI slot
    /// whose item has the same _name. Finally the hand state is cleared and the throw button
    /// disabled.
    /// </summary>
    public void ThrowMapObj() {
        ExpandCharacterController(false);
        Rigidbody _objRB;
        if(_objInHands.GetComponent<Blaster>() || _objInHands.GetComponent<StickyGun>() || _objInHands.GetComponent<Shocker>()) {
            _objRB = _gunPlace.GetChild(0).GetComponent<Rigidbody>();
        } else {
            _objRB = _itemPlace.GetChild(0).GetComponent<Rigidbody>();
        }
        if(_objInHands.GetComponent<Trap>()) {
            _objInHands.GetComponent<Trap>().StartThisTrap(WhoSetTheTrap.player);
        }
        _objRB.transform.parent = null;
        _objRB.isKinematic = false;
        // Aims at the point 5 units in front of the screen centre. The direction is normalized, so
        // the impulse is throwForce however far the object is from that point. Example: throwForce
        // 2 gives an impulse of 2.
        Vector3 mousePos = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height / 2, 5f)) - _objRB.transform.position;
        _firstPersonController.m_MouseLook.MaximumX = 60;
        _objRB.AddForce(mousePos.normalized * throwForce, ForceMode.Impulse);
        if(_objInHands.CompareTag("InvObj")||_objInHands.CompareTag("Apple")||_objInHands.CompareTag("StickyBullet")||_objInHands.CompareTag("Battery") || _objInHands.CompareTag("SoundTrap") || _objInHands.CompareTag("ElectroTrap") || _objInHands.CompareTag("IceTrap")) {
            // Only the first matching slot is removed, so one unit of that item kind leaves the
            // inventory.
            for(int i = 0; i < Inventory._inventory._uiSlots.Count; i++) {
                if(Inventory._inventory._uiSlots[i]._uiSlotItem != null && Inventory._inventory._uiSlots[i]._uiSlotItem._name == _objInHands.GetComponent<InventoryItem>()._name) {
                    Inventory._inventory._uiSlots[i].DelFromInventory(false); //to don't drop, but disable
                    break;
                }
            }
        }
        _onHands = false;
        ikActive = false;
        _objInHands = null;
        UIElementsController.Instance.InteractableOff(UIElementsController.Instance._throwButton);
    }
    /// <summary>
    /// Same throw with a caller-chosen impulse; EndPress passes 1 for short presses. This version
    /// chooses the slot by whether it is active, where the other checks that it holds an item.
    /// </summary>
    public void ThrowMapObj(float force) {
        ExpandCharacterController(false);
        Rigidbody _objRB;
        if(_objInHands.GetComponent<Blaster>() || _objInHands.GetComponent<StickyGun>() || _objInHands.GetComponent<Shocker>()) {
            _objRB = _gunPlace.GetChild(0).GetComponent<Rigidbody>();
        } else {
            _objRB = _itemPlace.GetChild(0).GetComponent<Rigidbody>();
        }
        if(_objInHands.GetComponent<Trap>()) {
            _objInHands.GetComponent<Trap>().StartThisTrap(WhoSetTheTrap.player);
        }
        _objRB.transform.parent = null;
        _objRB.isKinematic = false;
        Vector3 mousePos = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height / 2, 5f)) - _objRB.transform.position;
        if(_objInHands.CompareTag("InvObj")||_objInHands.CompareTag("Apple")||_objInHands.CompareTag("StickyBullet")||_objInHands.CompareTag("Battery") || _objInHands.CompareTag("SoundTrap") || _objInHands.CompareTag("ElectroTrap") || _objInHands.CompareTag("IceTrap")) {
            for(int i = 0; i < Inventory._inventory._uiSlots.Count; i++) {
                Debug.Log("iteration + " + i + " " + Inventory._inventory._uiSlots[i]);
                if(Inventory._inventory._uiSlots[i].gameObject.activeSelf && Inventory._inventory._uiSlots[i]._uiSlotItem._name == _objInHands.GetComponent<InventoryItem>()._name) {
                    Inventory._inventory._uiSlots[i].DelFromInventory(false); //to don't drop, but disable
                    break;
                }
            }
        }
        
        _firstPersonController.m_MouseLook.MaximumX = 60;
        _objRB.AddForce(mousePos.normalized * force, ForceMode.Impulse);
        _onHands = false;
        ikActive = false;
        _objInHands = null;
        UIElementsController.Instance.InteractableOff(UIElementsController.Instance._throwButton);

    }

    /// <summary>
    /// Turns the character controller back on 0.1 s after the shrink turned it off.
    /// </summary>
    IEnumerator CharacterEnabled() {
        yield return new WaitForSeconds(0.1f);
        _characterController.enabled = true;
        yield return null;
    }

    /// <summary>
    /// Expanding moves the capsule centre 0.38 forward and doubles its radius from 0.3 to 0.6 while
    /// carrying. Shrinking restores the centre and the 0.3 radius and turns the controller off, and
    /// CharacterEnabled turns it on again after 0.1 s. During that time the player has no capsule
    /// collision.
    /// </summary>
    public void ExpandCharacterController(bool expand) {
        if(expand) {
            _characterController.center = new Vector3(0f, 0f, 0.38f);
            _characterController.radius = 0.6f;
        }
        else {
            _characterController.center = Vector3.zero;
            _characterController.radius = 0.3f;
            _characterController.enabled = false;
            StartCoroutine(CharacterEnabled());
        }
    }

    public void StartPress() {
        // The start time is recorded only while throwing is possible. The fill circle is reset and
        // animated on every press anyway.
        if(UIElementsController.Instance._throwButton.interactable) {
            Debug.Log("Button Down");
            timeInSec = Time.time;
        }
        UIElementsController.Instance._forceCircle.fillAmount = 0;
        StartCoroutine(ForceCircleProgress());
    }
    /// <summary>
    /// Fills the circle by elapsed time divided by 0.5 s, for example 0.25 s gives 0.5. The loop
    /// stops after 0.6 s. Image.fillAmount keeps stored values within 0 to 1, so the circle stays
    /// full after 0.5 s.
    /// </summary>
    IEnumerator ForceCircleProgress() {
        while(Time.time - timeInSec <= 0.6f) {
            float wastedTime = Time.time - timeInSec;
            Mathf.Clamp(wastedTime, 0f, 0.5f);
            UIElementsController.Instance._forceCircle.fillAmount = wastedTime / 0.5f;
            yield return null;
        }
    }

    public void EndPress() {
        if(UIElementsController.Instance._throwButton.interactable) {
            // Turns the start time into the held duration. Example: pressed at 10.0 and released
            // at 10.7 gives 0.7, which is over 0.5, so a throw at full throwForce.
            timeInSec = Time.time - timeInSec;

            if(timeInSec > 0.5f) {
                //MaxForce
                ThrowMapObj();
            } else {
                //minForce
                ThrowMapObj(1f);
            }
        }
        UIElementsController.Instance._forceCircle.fillAmount = 0;
    }

    /// <summary>
    /// Turns IK on only after the pickup frame has finished rendering.
    /// </summary>
    IEnumerator IkStarter() {
        yield return new WaitForEndOfFrame();
        ikActive = true;
        yield return null;
    }

    /// <summary>
    /// Stay and Enter both lower the minimap camera to 1.5. Exit restores the camera's starting
    /// height.
    /// </summary>
    void OnTriggerStay(Collider other) {
        if(other.CompareTag("ChangeMiniMapCamPos")) {
            _mmCamCont.yPosition = 1.5f;
        }
    }
    void OnTriggerEnter(Collider other) {
        if(other.CompareTag("ChangeMiniMapCamPos")) {
            _mmCamCont.yPosition = 1.5f;
        }
        if(other.CompareTag("DangerousZone")) {
            dangerousZone = true;
        }
    }

    void OnTriggerExit(Collider other) {
        if(other.CompareTag("ChangeMiniMapCamPos")) {
            _mmCamCont.yPosition = _mmCamCont.startYPosValue;
        }
        // Zones are not counted, so leaving one of two overlapping zones already clears the flag.
        if(other.CompareTag("DangerousZone")) {
            dangerousZone = false;
        }
    }

    /// <summary>
    /// A next-level door is triggered before its locks are checked. A locked or bolt-locked door
    /// only plays the locked sound and popup. Otherwise the door toggles between open and closed.
    /// </summary>
    public void OpenDoor() {
        if(PlayerRaycaster._findedItem.CompareTag("Door")) {
            Doors door = PlayerRaycaster._findedItem.GetComponent<Doors>();
            if(PlayerRaycaster._findedItem.GetComponent<DoorNextLevel>()) {
                PlayerRaycaster._findedItem.GetComponent<DoorNextLevel>().OpenDoor();
            }
            if(door.locked || door.boltLocked) {
                //lock
                AudioController.Instance.PlaySound(Clips.LockedDoor);
                UIElementsController.Instance.ShowPopup("Locked");
            } else {
                if(!door.opened) {
                    door.OpenDoor(false);
                } else {
                    door.CloseDoor(false);
                }
            }
        }
    }
    public void OpenLock() {
        // Raised before any tag check, so listeners hear every call, even when the target is
        // neither a door nor a bolt.
        LockClick?.Invoke();
        if(PlayerRaycaster._findedItem.CompareTag("Door")) {
            Doors _door = PlayerRaycaster._findedItem.gameObject.GetComponent<Doors>();
            // A key-locked door is opened directly here. A bolt-locked door gives locked feedback
            // only when it has SecondGateController.
            if(_door.locked) {
                _door.OpenDoor(false);
                UIElementsController.Instance.DisableInteractableOnEnabledInteractButton();
               
            }
            else if(_door.boltLocked) {
                if(_door.GetComponent<SecondGateController>()) {
                    AudioController.Instance.PlaySound(Clips.LockedDoor);
                    UIElementsController.Instance.ShowPopup("Locked");
                    Debug.Log("BoltLocked");
                }
            }

        } else if(PlayerRaycaster._findedItem.CompareTag("Bolt")) {
            BoltController boltCont = PlayerRaycaster._findedItem.GetComponent<BoltController>();
            // A locked bolt is unlocked and the interact button disabled; an unlocked bolt is left
            // as it is.
            if(boltCont.BoltLocked) {
                boltCont.BoltLocked = false;
                Debug.Log("BoltInteract");
                UIElementsController.Instance.DisableInteractableOnEnabledInteractButton();
            }
        }
    }
    /// <summary>
    /// Chooses the weapon from the held object. Any held object without a Blaster or Shocker falls
    /// through to sticky shots. Blaster and shocker share the fireRate cooldown. With an empty
    /// magazine a shot uses one battery and starts a recharge instead of firing; with no batteries
    /// it does nothing. Otherwise the projectile is launched toward what the camera centre points
    /// at.
    /// </summary>
    public void Fire() {
        if(_objInHands.GetComponent<Blaster>() is Blaster blaster) {
            if(Time.time - lastFireTime > fireRate) {
                if(BlasterShots == 0) {
                    if(Inventory._inventory.Batteries.Count < 1) {
                        return;
                    } else {
                        // The first UI slot holding an item named "Battery" is linked to the last
                        // battery in the list and then removed without dropping it. The slot is
                        // searched twice, once for each step.
                        Inventory._inventory._uiSlots.FindAll(t => t._uiSlotItem != null).Find(t => t._uiSlotItem._name == "Battery")._attachedTransform = Inventory._inventory.Batteries[Inventory._inventory.Batteries.Count - 1].transform;
                        Inventory._inventory._uiSlots.FindAll(t => t._uiSlotItem != null).Find(t => t._uiSlotItem._name == "Battery").DelFromInventory(false);
                        StartCoroutine(WaitForRecharge(blaster));
                        return;
                    }
                }
                GameObject cryoBullet = Instantiate(CryoBulletPrefab, _bulletPlace.position, Quaternion.identity);
                Vector3 destination;

                RaycastHit hit;
                // Shifting then inverting gives a mask of every layer except layer 11, so the aim
                // raycast ignores that layer.
                int layerMask = 1 << 11;
                layerMask = ~layerMask;

                if(Physics.Raycast(Camera.main.transform.position, Camera.main.transform.forward, out hit, 100f, layerMask)) {
                    // Aiming from the muzzle to the hit point lets the bullet meet the crosshair
                    // target even though the muzzle is offset from the camera. With no hit within
                    // 100 units, it aims at the point 25 units ahead instead.
                    destination = hit.point - _bulletPlace.position;
                } else {
                    destination = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height / 2, 25f)) - _bulletPlace.position;
                    destination = destination.normalized;
                }
                // The direction is normalized here, so the impulse always equals bulletSpeed
                // whichever branch set the destination.
                cryoBullet.GetComponent<Rigidbody>().AddForce(destination.normalized * bulletSpeed, ForceMode.Impulse);
                lastFireTime = Time.time;
                // The setter saves the new count to PlayerPrefs.
                BlasterShots--;
                blaster.NextShot();
            }
        } else if(_objInHands.GetComponent<Shocker>() is Shocker shocker) {
            if(Time.time - lastFireTime > fireRate) {
                if(ShockerShots == 0) {
                    if(Inventory._inventory.Batteries.Count < 1) {
                        return;
                    } else {
                        Inventory._inventory._uiSlots.FindAll(t => t._uiSlotItem != null).Find(t => t._uiSlotItem._name == "Battery")._attachedTransform = Inventory._inventory.Batteries[Inventory._inventory.Batteries.Count - 1].transform;
                        Inventory._inventory._uiSlots.FindAll(t => t._uiSlotItem != null).Find(t => t._uiSlotItem._name == "Battery").DelFromInventory(false);
                        StartCoroutine(WaitForRecharge(shocker));
                        return;
                    }
                }
                GameObject lightningBullet = Instantiate(LightningBulletPrefab, _bulletPlace.position, Quaternion.identity);
                Vector3 destination;
                RaycastHit hit;
                int layerMask = 1 << 11;
                layerMask = ~layerMask;
                if(Physics.Raycast(Camera.main.transform.position, Camera.main.transform.forward, out hit, 100f, layerMask)) {
                    destination = hit.point - _bulletPlace.position;
                } else {
                    destination = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height / 2, 25f)) - _bulletPlace.position;
                    destination = destination.normalized;
                }
                lightningBullet.GetComponent<Rigidbody>().AddForce(destination.normalized * shockerBulletSpeed, ForceMode.Impulse);
                lastFireTime = Time.time;
                ShockerShots--;
                shocker.NextShot();
            }
        } else {
            if(Time.time - lastFireTime > stickyFireRate) {
                Debug.Log(Inventory._inventory.StickyBullets.Count);
                if(Inventory._inventory.StickyBullets.Count > 0) {
                    // Sticky bullets are used last in, first out, from the list that TakeInHand
                    // appends to.
                    GameObject stickyBullet = Inventory._inventory.StickyBullets[Inventory._inventory.StickyBullets.Count - 1].gameObject;
                    Debug.Log(stickyBullet);
                    stickyBullet.transform.position = _bulletPlace.position;
                    // The bullet takes the camera's pitch and the player's yaw, with no roll.
                    stickyBullet.transform.rotation = Quaternion.Euler(Camera.main.transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, 0);
                    stickyBullet.transform.parent = null;
                    stickyBullet.gameObject.SetActive(true);

                    Inventory._inventory._uiSlots.FindAll(t => t._uiSlotItem != null).Find(t => t._uiSlotItem._name == "StickyBullet")._attachedTransform = Inventory._inventory.StickyBullets[Inventory._inventory.StickyBullets.Count - 1].transform;
                    Inventory._inventory._uiSlots.FindAll(t => t._uiSlotItem != null).Find(t => t._uiSlotItem._name == "StickyBullet").DelFromInventory(false);
                    Vector3 destination;

                    RaycastHit hit;
                    int layerMask = 1 << 11;
                    layerMask = ~layerMask;

                    if(Physics.Raycast(Camera.main.transform.position, Camera.main.transform.forward, out hit, 100f, layerMask)) {
                        destination = hit.point - _bulletPlace.position;
                    } else {
                        destination = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height / 2, 25f)) - _bulletPlace.position;
                        destination = destination.normalized;
                    }

                    // The body is switched back to non-kinematic before the impulse is applied,
                    // because a kinematic body would not respond to AddForce.
                    stickyBullet.GetComponent<Rigidbody>().isKinematic = false;
                    stickyBullet.GetComponent<Rigidbody>().AddForce(destination.normalized * stickybulletSpeed, ForceMode.Impulse);
                    lastFireTime = Time.time;
                }
            }
        }
    }

    /// <summary>
    /// Recharges a held trap. Without batteries it only shows a popup. A discharged trap uses one
    /// battery the same way as Fire, is marked charged and loses the interact button. In every
    /// other case nothing changes.
    /// </summary>
    public void RechargeTrap() {
        if(Inventory._inventory.Batteries.Count < 1) {
            UIElementsController.Instance.ShowPopup("No Batteries");
            return;
        } else {
            if(_objInHands.GetComponent<Trap>()) {
                Trap trap = _objInHands.GetComponent<Trap>();
                if(trap.trapChargeStatus == TrapChargeStatus.discharged) {
                    Inventory._inventory._uiSlots.FindAll(t => t._uiSlotItem != null).Find(t => t._uiSlotItem._name == "Battery")._attachedTransform = Inventory._inventory.Batteries[Inventory._inventory.Batteries.Count - 1].transform;
                    Inventory._inventory._uiSlots.FindAll(t => t._uiSlotItem != null).Find(t => t._uiSlotItem._name == "Battery").DelFromInventory(false);
                    trap.trapChargeStatus = TrapChargeStatus.charged;
                    UIElementsController.Instance.DisableInteractableOnEnabledInteractButton();
                    return;
                }
            }
        }

    }

    /// <summary>
    /// Moving lastFireTime makes the cooldown end just as the recharge finishes. Example: at t=10
    /// with fireRate 2 it becomes 9, and Fire needs Time.time - 9 &gt; 2, so shooting resumes after
    /// t=11. After the wait, the magazine of the matching weapon type is refilled and the weapon is
    /// told to recharge.
    /// </summary>
    IEnumerator WaitForRecharge(IWeapon Weapon) {
        AudioController.Instance.PlaySound(Clips.BlasterCharge);
        lastFireTime = Time.time + 1f - fireRate; //no fire before the recharge ends
        yield return new WaitForSeconds(1f);
        if(Weapon is Blaster) BlasterShots = Constants.BlasterMagazine;
        if(Weapon is Shocker) ShockerShots = Constants.ShockerMagazine;
        Weapon.Recharge();
    }
    //THIS PART STARTS INPUT VIA CODE
    public void Jump() {
        if(!jumpDisabled) {
            // Presses the virtual Jump button, which stays down until EndJump releases it. If the
            // player is sitting, the sit button is clicked as well.
            CrossPlatformInputManager.SetButtonDown("Jump");
            if(_animator.GetBool("Sit")) //for prevent jump after stand
                UIElementsController.Instance.SitBtnClick();
        }
    }

    public void EndJump() {
        CrossPlatformInputManager.SetButtonUp("Jump");
    }

    public void SitStand() {
        // Standing up needs no standmask collider within 1 unit above the player's position;
        // otherwise the call does nothing. Standing sets the controller height to 1.5 and moves
        // kid back by sitShift. Sitting always succeeds, sets height 0.8 and adds sitShift.
        if(_animator.GetBool("Sit")) {
            RaycastHit hit;
            if(!Physics.Raycast(_playerTransform.position, Vector3.up, out hit, 1f, standmask)) {
                _firstPersonController.GetCharacterController.height = 1.5f;
                kid.localPosition -= sitShift;
                _animator.SetBool("Sit", !_animator.GetBool("Sit"));
            }
        } else {
            _firstPersonController.GetCharacterController.height = 0.8f;
            kid.localPosition += sitShift;
            _animator.SetBool("Sit", !_animator.GetBool("Sit"));
        }
    }
    public void Freez(float time) {
        // Each call starts its own paralysis coroutine; overlapping calls are counted in freezes.
        StartCoroutine(FreezCamera(time));

    }

    /// <summary>
    /// Blocks movement, jumping, rotation and UI, turns on the glow effect and shows a popup, then
    /// waits. Example: Freez(3) at t=0 and Freez(2) at t=2. The first wait ends at t=3 and lowers
    /// the count from 2 to 1, so the player stays frozen. The second ends at t=4, the count reaches
    /// 0 and control returns.
    /// </summary>
    IEnumerator FreezCamera(float time) {
        frozen = true;
        freezes++;
        Debug.Log("Player_Off");
        GameObject.Find("FirstPersonCharacter").GetComponent<GlowEffect>().enabled = true;
        jumpDisabled = true;
        controlDisabled = true;
        _firstPersonController.CanRotate = false;
        UIElementsController.Instance.uiBlockPanel.SetActive(true);
        UIElementsController.Instance.ShowPopup("You are paralyzed");
        yield return new WaitForSeconds(time);
        if(--freezes > 0) yield break; //a later paralysis still runs
        frozen = false;
        GameObject.Find("FirstPersonCharacter").GetComponent<GlowEffect>().enabled = false;
        jumpDisabled = false;
        controlDisabled = false;
        _firstPersonController.CanRotate = true;
        UIElementsController.Instance.uiBlockPanel.SetActive(false);
        Debug.Log("Player_On");
    }

}
