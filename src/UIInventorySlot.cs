/*
 * Drives one inventory slot button: it shows the held count for its item type, equips the newest
 * item of that type into the player's hand on a click, and drops that item when a press leaves the
 * slot with enough vertical speed. Item instances come from per-type lists on the shared inventory
 * instance. The click and drop paths both update hand state held in static fields on
 * PlayerController. When slot data no longer has an entry for the slot's item name after a
 * removal, the slot is emptied, reordered among its siblings and hidden.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIInventorySlot : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    /// <summary>
    /// Item type this slot stands for; its _name selects which inventory list and count are used.
    /// Null marks an empty slot.
    /// </summary>
    public InventoryItem _uiSlotItem;
    public Image _image;
    /// <summary>
    /// The item instance last taken from an inventory list by a click or a drop; DelFromInventory
    /// removes this instance, so it must be set before that call.
    /// </summary>
    public Transform _attachedTransform;
    public ScrollRect _scrollRect;
    /// <summary>
    /// Minimum absolute vertical pointer delta on exit that counts as a drag-out drop.
    /// </summary>
    public float deltaY;
    public Text CollectableText;
    /// <summary>
    /// Found in Start; supplies the item and gun attach points and ThrowMapObj, while hand state is
    /// read from PlayerController's static fields.
    /// </summary>
    PlayerController _playerController;

    /// <summary>
    /// True from pointer down until the end of the frame after pointer up; a drop on exit requires
    /// it.
    /// </summary>
    bool _pressed;
    void Awake()
    {
        // The first Text on this object or its children shows the count; Awake sets it before
        // Start writes to it.
        CollectableText = gameObject.GetComponentInChildren<Text>();
        _image = GetComponent<Image>();
    }
    void Start()
    {
        _playerController = FindObjectOfType<PlayerController>();
        // An empty slot keeps whatever text it already had.
        if (_uiSlotItem)
        {
            // Each known name shows the CollectableNumber of the first slot-data entry with that
            // same name, so such an entry must exist; unknown names get empty text.
            if (_uiSlotItem._name == "Apple")
            {
                CollectableText.text = Inventory._inventory._slotData._slots.Find(t => t._name == "Apple").CollectableNumber.ToString();
            }
            else if (_uiSlotItem._name == "StickyBullet")
            {
                CollectableText.text = Inventory._inventory._slotData._slots.Find(t => t._name == "StickyBullet").CollectableNumber.ToString();
            }
            else if (_uiSlotItem._name == "Battery")
            {
                CollectableText.text = Inventory._inventory._slotData._slots.Find(t => t._name == "Battery").CollectableNumber.ToString();
            }
            else if (_uiSlotItem._name == "SoundTrap")
            {
                CollectableText.text = Inventory._inventory._slotData._slots.Find(t => t._name == "SoundTrap").CollectableNumber.ToString();
            }
            else if (_uiSlotItem._name == "IceTrap")
            {
                CollectableText.text = Inventory._inventory._slotData._slots.Find(t => t._name == "IceTrap").CollectableNumber.ToString();
            }
            else if (_uiSlotItem._name == "ElectroTrap")
            {
                CollectableText.text = Inventory._inventory._slotData._slots.Find(t => t._name == "ElectroTrap").CollectableNumber.ToString();
            }
            else CollectableText.text = string.Empty;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        _pressed = true;
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        // Clearing _pressed waits until the end of the frame, so an exit event delivered in the
        // same frame as the release still sees the press.
        StartCoroutine(WaitFrameForRelease());
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        Debug.Log("ExitHandler with speed " + eventData.delta.y);


        // Only a pressed pointer leaving with vertical speed at least deltaY drops the item; the
        // sign is ignored, so with deltaY 10 a delta.y of -12 drops and 8 does not.
        if (Mathf.Abs(eventData.delta.y) >= deltaY && _pressed)
        {

            // The newest instance (last list element) of the slot's type is taken and parented to
            // the player's item place before removal; the list for that type must be non-empty.
            if (_uiSlotItem._name == "Apple")
            {
                _attachedTransform = Inventory._inventory.Apples[Inventory._inventory.Apples.Count - 1].transform;
                _attachedTransform.parent = _playerController._itemPlace;
            }
            else if (_uiSlotItem._name == "StickyBullet")
            {
                _attachedTransform = Inventory._inventory.StickyBullets[Inventory._inventory.StickyBullets.Count - 1].transform;
                _attachedTransform.parent = _playerController._itemPlace;
            }
            else if (_uiSlotItem._name == "SoundTrap")
            {
                _attachedTransform = Inventory._inventory.SoundTraps[Inventory._inventory.SoundTraps.Count - 1].transform;
                _attachedTransform.parent = _playerController._itemPlace;
            }
            else if (_uiSlotItem._name == "IceTrap")
            {
                _attachedTransform = Inventory._inventory.IceTraps[Inventory._inventory.IceTraps.Count - 1].transform;
                _attachedTransform.parent = _playerController._itemPlace;
            }
            else if (_uiSlotItem._name == "ElectroTrap")
            {
                _attachedTransform = Inventory._inventory.ElectroTraps[Inventory._inventory.ElectroTraps.Count - 1].transform;
                _attachedTransform.parent = _playerController._itemPlace;
            }
            else if (_uiSlotItem._name == "Battery")
            {
                _attachedTransform = Inventory._inventory.Batteries[Inventory._inventory.Batteries.Count - 1].transform;
                _attachedTransform.parent = _playerController._itemPlace;
            }

            DelFromInventory(true);
        }

        // Runs on every exit, drop or not: with empty hands ExpandCharacterController(false) is
        // called.
        if (PlayerController._objInHands == null)
        {
            PlayerController._playerController.ExpandCharacterController(false);
        }


        // Reset here so one press yields at most one drop.
        _pressed = false;
    }

    private IEnumerator WaitFrameForRelease()
    {
        yield return new WaitForEndOfFrame();
        _pressed = false;
    }

    public void DelFromInventory(bool drop)
    {
        // Hands the InventoryItem of _attachedTransform to the inventory together with the drop
        // flag.
        Inventory._inventory.RemoveFromInv(_attachedTransform.GetComponent<InventoryItem>(), drop);


        if (PlayerController._objInHands)
        {
            // The tag check limits hand release to inventory items; any other held object is left
            // alone.
            if (PlayerController._objInHands.CompareTag("InvObj") || PlayerController._objInHands.CompareTag("Apple") || PlayerController._objInHands.CompareTag("StickyBullet") || PlayerController._objInHands.CompareTag("Battery") || PlayerController._objInHands.CompareTag("SoundTrap") || PlayerController._objInHands.CompareTag("IceTrap") || PlayerController._objInHands.CompareTag("ElectroTrap"))
            {
                // Hands are released only when the held object is exactly the removed instance: it
                // is unparented, gets physics back, and the look limit returns to 60.
                if (PlayerController._objInHands.transform == _attachedTransform)
                {
                    PlayerController._objInHands.transform.parent = null;
                    PlayerController._objInHands.transform.GetComponent<Rigidbody>().isKinematic = false;
                    PlayerController._objInHands = null;
                    PlayerController._onHands = false;
                    PlayerController._firstPersonController.m_MouseLook.MaximumX = 60f;
                    UIElementsController.Instance.InteractableOff(UIElementsController.Instance._throwButton);
                }

            }
        }

        // If slot data still has an entry with this item name, the slot stays visible and keeps
        // its item; each type below repeats this check.
        if (_uiSlotItem._name == "Apple")
        {
            if (Inventory._inventory._slotData._slots.Exists(t => t._name == "Apple"))
            {
                Debug.Log("more than 1 apple");
                return;
            }
        }
        if (_uiSlotItem._name == "StickyBullet")
        {
            if (Inventory._inventory._slotData._slots.Exists(t => t._name == "StickyBullet"))
            {
                Debug.Log("more than 1 StickyBullet");
                return;
            }
        }
        if (_uiSlotItem._name == "SoundTrap")
        {
            if (Inventory._inventory._slotData._slots.Exists(t => t._name == "SoundTrap"))
            {
                Debug.Log("more than 1 SoundTrap");
                return;
            }
        }
        if (_uiSlotItem._name == "IceTrap")
        {
            if (Inventory._inventory._slotData._slots.Exists(t => t._name == "IceTrap"))
            {
                Debug.Log("more than 1 IceTrap");
                return;
            }
        }
        if (_uiSlotItem._name == "ElectroTrap")
        {
            if (Inventory._inventory._slotData._slots.Exists(t => t._name == "ElectroTrap"))
            {
                Debug.Log("more than 1 ElectroTrap");
                return;
            }
        }
        if (_uiSlotItem._name == "Battery")
        {
            if (Inventory._inventory._slotData._slots.Exists(t => t._name == "Battery"))
            {
                Debug.Log("more than 1 battery");
                return;
            }
        }

        // No entry is left for this item name, so the slot drops its sprite and references, moves
        // to sibling index GridCount() - 1 and is hidden.
        _image.sprite = null;
        _attachedTransform = null;
        _uiSlotItem = null;
        transform.SetSiblingIndex(GridCounter.GridCount() - 1);
        gameObject.SetActive(false);
        Debug.Log("Item removed from inventory");
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        // Clicking the slot of the item type already in hand puts that item away: it is parented
        // under the player, zeroed, made kinematic, hidden, and the hands are cleared.
        if (PlayerController._objInHands && PlayerController._objInHands.GetComponent<InventoryItem>() && PlayerController._objInHands.GetComponent<InventoryItem>()._name == _uiSlotItem._name)
        {
            PlayerController._objInHands.transform.parent = PlayerController._playerTransform;
            PlayerController._objInHands.transform.localPosition = Vector3.zero;

            PlayerController._objInHands.transform.localEulerAngles = Vector3.zero;
            PlayerController._objInHands.transform.GetComponent<Rigidbody>().isKinematic = true;
            PlayerController._objInHands.SetActive(false);
            UIElementsController.Instance.InteractableOff(UIElementsController.Instance._throwButton);

            // An item with a Blaster, StickyGun or Shocker component also turns off the enabled
            // interact button.
            if (PlayerController._objInHands.GetComponent<Blaster>() ||
                PlayerController._objInHands.GetComponent<StickyGun>() ||
                PlayerController._objInHands.GetComponent<Shocker>())
            {
                UIElementsController.Instance.DisableInteractableOnEnabledInteractButton();
            }

            PlayerController._objInHands = null;
            PlayerController._onHands = false;
            PlayerController._firstPersonController.m_MouseLook.MaximumX = 60f;
        }
        else
        {
            // Otherwise whatever is in hand has to be stowed or thrown before this slot's item is
            // equipped.
            _pressed = false;
            if (PlayerController._onHands && PlayerController._objInHands)
            {


                // Held inventory items are hidden under the player as above, but _objInHands is
                // not cleared here because it is overwritten below; any other held object is
                // thrown with ThrowMapObj(1f).
                if (PlayerController._objInHands.CompareTag("InvObj") || PlayerController._objInHands.CompareTag("Apple") || PlayerController._objInHands.CompareTag("StickyBullet") || PlayerController._objInHands.CompareTag("Battery") || PlayerController._objInHands.CompareTag("SoundTrap") || PlayerController._objInHands.CompareTag("IceTrap") || PlayerController._objInHands.CompareTag("ElectroTrap"))
                {
                    PlayerController._objInHands.transform.parent = PlayerController._playerTransform;
                    PlayerController._objInHands.transform.localPosition = Vector3.zero;
                    PlayerController._objInHands.transform.localEulerAngles = Vector3.zero;
                    PlayerController._objInHands.transform.GetComponent<Rigidbody>().isKinematic = true;
                    PlayerController._objInHands.SetActive(false);
                    PlayerController._onHands = false;
                }
                else
                {
                    _playerController.ThrowMapObj(1f);
                }

            }

            // Picks the newest instance of the slot's type, so that list must be non-empty; an
            // unknown name leaves _attachedTransform as it was.
            if (_uiSlotItem._name == "Apple") _attachedTransform = Inventory._inventory.Apples[Inventory._inventory.Apples.Count - 1].transform;
            if (_uiSlotItem._name == "StickyBullet") _attachedTransform = Inventory._inventory.StickyBullets[Inventory._inventory.StickyBullets.Count - 1].transform;
            if (_uiSlotItem._name == "SoundTrap") _attachedTransform = Inventory._inventory.SoundTraps[Inventory._inventory.SoundTraps.Count - 1].transform;
            if (_uiSlotItem._name == "IceTrap") _attachedTransform = Inventory._inventory.IceTraps[Inventory._inventory.IceTraps.Count - 1].transform;
            if (_uiSlotItem._name == "ElectroTrap") _attachedTransform = Inventory._inventory.ElectroTraps[Inventory._inventory.ElectroTraps.Count - 1].transform;
            if (_uiSlotItem._name == "Battery") _attachedTransform = Inventory._inventory.Batteries[Inventory._inventory.Batteries.Count - 1].transform;

            // Objects with a Blaster, StickyGun or Shocker component go under _gunPlace, all
            // others under _itemPlace.
            if (_attachedTransform.GetComponent<Blaster>() ||
                _attachedTransform.GetComponent<StickyGun>() ||
                _attachedTransform.GetComponent<Shocker>())
            {
                _attachedTransform.parent = _playerController._gunPlace;
            }
            else _attachedTransform.parent = _playerController._itemPlace;


            // Hand state is set before the pose and button steps below, which read _objInHands.
            PlayerController._onHands = true;
            PlayerController._objInHands = _attachedTransform.gameObject;
            _attachedTransform.gameObject.SetActive(true);
            _attachedTransform.GetComponent<Rigidbody>().isKinematic = true;
            // Local pose is zeroed first, then per-component offsets override it: Blaster is
            // turned 180 degrees about Y, Shocker and StickyGun get fixed local positions.
            _attachedTransform.localPosition = Vector3.zero;
            _attachedTransform.localEulerAngles = Vector3.zero;



            if (PlayerController._objInHands.GetComponent<Blaster>())
            {
                _attachedTransform.localEulerAngles = new Vector3(0, 180, 0);
            }

            if (PlayerController._objInHands.GetComponent<Shocker>())
            {
                _attachedTransform.localPosition = new Vector3(0.05f, 0.15f, 0.23f);
            }

            if (PlayerController._objInHands.GetComponent<StickyGun>())
            {
                _attachedTransform.localPosition = new Vector3(0.1f, 0.15f, 0.4f);
            }



            // The look limit depends on rendered size: bounds of 1 x 1 x 1 have magnitude about
            // 1.73, above 1, so MaximumX becomes 20, while a 0.5 cube gives about 0.87 and 50.
            if (PlayerController._objInHands.GetComponentInChildren<Renderer>().bounds.size.magnitude > 1)
            {
                PlayerController._firstPersonController.m_MouseLook.MaximumX = 20f;
            }
            else PlayerController._firstPersonController.m_MouseLook.MaximumX = 50f;


            // Blaster, StickyGun and Shocker override the limit to 60 and enable the fire button
            // with the Fire sprite loaded from Resources.
            if (PlayerController._objInHands.GetComponent<Blaster>() ||
                PlayerController._objInHands.GetComponent<StickyGun>() ||
                PlayerController._objInHands.GetComponent<Shocker>())
            {
                PlayerController._firstPersonController.m_MouseLook.MaximumX = 60f;
                UIElementsController.Instance.FindAndEnableCurrentInteractBtn(UIElementsController.Instance._fireButton);
                UIElementsController.Instance.EnableInteractableOnEnabledInteractButton();
                UIElementsController.Instance._fireButton.image.sprite = Resources.Load<Sprite>("Sprites/Fire");
            }
            else if (PlayerController._objInHands.GetComponent<Trap>())
            {
                // For a Trap, the fire button is enabled with the battery-low sprite only when it
                // is discharged; otherwise the interact button is disabled.
                if (PlayerController._objInHands.GetComponent<Trap>().trapChargeStatus == TrapChargeStatus.discharged)
                {
                    UIElementsController.Instance.FindAndEnableCurrentInteractBtn(UIElementsController.Instance._fireButton);
                    UIElementsController.Instance.EnableInteractableOnEnabledInteractButton();
                    UIElementsController.Instance._fireButton.image.sprite = Resources.Load<Sprite>("Sprites/battery-low");
                }
                else
                {
                    UIElementsController.Instance.DisableInteractableOnEnabledInteractButton();
                }
            }
            else UIElementsController.Instance.DisableInteractableOnEnabledInteractButton();
            // The throw button is enabled for every item taken into hand by this path.
            UIElementsController.Instance.InteractableOn(UIElementsController.Instance._throwButton);

            // A nonzero InvSlotHint value is set to 0 and the tutorial's hint disabler is called,
            // so this runs only on the first equip while the value is nonzero.
            if (PlayerPrefs.GetInt("InvSlotHint")!=0)
            {
                PlayerPrefs.SetInt("InvSlotHint",0);
                Tutorial._tutorial.InvSlotHintDisabler();
            }

        }
    }
    void Update()
    {
    }
}
