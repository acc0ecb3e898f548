/*
 * Keeps the player's inventory as a list of saved slot records, shows those records in on-screen
 * UI slots, and holds the hidden item objects behind each slot. Start gathers scene items,
 * Resources prefabs and UI slots, loads the records from a binary file, then rebuilds the UI and
 * spawns hidden copies under the player. AddToInv and RemoveFromInv change the records, the
 * per-kind lists and the slot text together, and save the file after each change. Stackable kinds
 * share one slot with a count, while every other item takes a slot of its own. At load time record
 * i is shown in UI slot i, so record order and slot order have to agree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;


public class Inventory : MonoBehaviour
{
    /// <summary>
    /// Saved record list. LoadInv replaces it with the deserialized object, and SaveInv writes it
    /// out as a whole.
    /// </summary>
    public SlotsData _slotData;
    /// <summary>
    /// Item prefabs loaded from Resources/InventoryItems. They are looked up by _name to get
    /// sprites and to spawn copies.
    /// </summary>
    public List<InventoryItem> _inventoryItems = new List<InventoryItem>();
    /// <summary>
    /// UI slots in the order set in Start. A slot whose own active flag is off counts as free.
    /// </summary>
    public List<UIInventorySlot> _uiSlots = new List<UIInventorySlot>();
    /// <summary>
    /// Item objects already active in the scene at Start. InitUIInventory reuses one of these for a
    /// single item instead of spawning a copy.
    /// </summary>
    public List<InventoryItem> _prefabInstances;
    /// <summary>
    /// Per-kind lists of spawned stack members. Their Count sets the cap check in AddToInv and
    /// decides whether RemoveFromInv decrements the record or removes it. The last element is the
    /// one that gets removed.
    /// </summary>
    public List<InventoryItem> Apples = new List<InventoryItem>();
    public List<InventoryItem> StickyBullets = new List<InventoryItem>();
    public List<InventoryItem> Batteries = new List<InventoryItem>();
    public List<InventoryItem> SoundTraps = new List<InventoryItem>();
    public List<InventoryItem> ElectroTraps = new List<InventoryItem>();
    public List<InventoryItem> IceTraps = new List<InventoryItem>();

    /// <summary>
    /// Set by the first Inventory to wake. Nothing here clears it.
    /// </summary>
    public static Inventory _inventory;
    /// <summary>
    /// Raised after every accepted AddToInv.
    /// </summary>
    public static event Action InvSlotHintEvent;

    private void Awake()
    {
        InitSingleton();
    }

    private void InitSingleton()
    {
        // A later instance destroys its own GameObject. Destroy takes effect at the end of the
        // frame, so the duplicate still finishes this Awake.
        if (_inventory != null)
        {
            Destroy(gameObject);
        }
        else
        {
            _inventory = this;

        }
    }

    private void OnEnable()
    {
        // Each Take event reorders the trap lists. OnDisable removes the handler so the static
        // event stops calling a disabled component.
        PlayerController.Take += RescanTraps;
    }

    private void OnDisable()
    {
        PlayerController.Take -= RescanTraps;
    }

    /// <summary>
    /// For each trap kind, moves the first trap that is not discharged to the end of its list,
    /// where RemoveFromInv takes items from. Only one trap per kind moves per call. Example:
    /// [discharged A, charged B, charged C] becomes [A, C, B]. Every element needs a Trap
    /// component, or the lambda dereferences null and throws.
    /// </summary>
    public void RescanTraps()
    {
        if (SoundTraps.Count > 0)
        {
            InventoryItem soundTrap = SoundTraps.Find(p => p.GetComponent<Trap>().trapChargeStatus != TrapChargeStatus.discharged);
            if (soundTrap)
            {
                SoundTraps.Remove(soundTrap);
                SoundTraps.Insert(SoundTraps.Count, soundTrap);
            }
        }

        if (IceTraps.Count > 0)
        {
            InventoryItem iceTrap = IceTraps.Find(p => p.GetComponent<Trap>().trapChargeStatus != TrapChargeStatus.discharged);
            if (iceTrap)
            {
                IceTraps.Remove(iceTrap);
                IceTraps.Insert(IceTraps.Count, iceTrap);
            }
        }

        if (ElectroTraps.Count > 0)
        {
            InventoryItem electroTrap = ElectroTraps.Find(p => p.GetComponent<Trap>().trapChargeStatus != TrapChargeStatus.discharged);
            if (electroTrap)
            {
                ElectroTraps.Remove(electroTrap);
                ElectroTraps.Insert(ElectroTraps.Count, electroTrap);
            }
        }
    }

    void Start()
    {
        // FindObjectsOfType returns only active objects, so inactive scene items are never
        // candidates for reuse.
        _prefabInstances = FindObjectsOfType<InventoryItem>().ToList();
        _inventoryItems = Resources.LoadAll<InventoryItem>("InventoryItems").ToList();

        _uiSlots = FindObjectsOfType<UIInventorySlot>().ToList();
        // The second OrderBy becomes the main key, and because it is stable it keeps the
        // alphabetical order among names of equal length. Names therefore sort by length first:
        // Slot1, Slot2, Slot10 rather than Slot1, Slot10, Slot2. This order decides which index
        // each slot has.
        _uiSlots = _uiSlots.OrderBy(n => n.gameObject.name).OrderBy(l => l.gameObject.name.Length).ToList();

        // An empty record set stays in place when no save file exists. LoadInv replaces it
        // otherwise, and its return value is not used here.
        _slotData = new SlotsData();
        LoadInv(_slotData);
        // Must run after LoadInv so the UI is built from the loaded records.
        InitUIInventory();
    }

    void InitUIInventory()
    {
        // Every slot starts hidden, which also marks it free for FindFirstFreeUISlot. Only slots
        // with a found record are shown again.
        _uiSlots.ForEach(l => l.gameObject.SetActive(false));

        // Record i goes to UI slot i, so there must be at least as many UI slots as records.
        for (int i = 0; i < _slotData._slots.Count; i++)
        {
            if (_slotData._slots[i]._isFinded)
            {
                if (!_slotData._slots[i].isCollectable)
                {
                    // If a scene object with the same name exists, it is reused: moved under the
                    // player, zeroed, made kinematic and hidden. A later drop then works on that
                    // same object.
                    if (_prefabInstances.Exists(p => p._name == _slotData._slots[i]._name))
                    {
                        var _prefabForInstantiate = _prefabInstances.Find(p => p._name == _slotData._slots[i]._name).transform;
                        _prefabForInstantiate.parent = PlayerController._playerTransform;
                        _prefabForInstantiate.localPosition = new Vector3(0, 0, 0);
                        _prefabForInstantiate.localEulerAngles = new Vector3(0, 0, 0);
                        _prefabForInstantiate.GetComponent<Rigidbody>().isKinematic = true;
                        _prefabForInstantiate.gameObject.SetActive(false);

                        _uiSlots[i].gameObject.SetActive(true);
                        _uiSlots[i]._image.sprite = _inventoryItems.Find(p => p._name == _slotData._slots[i]._name)._sprite;
                        _uiSlots[i]._uiSlotItem = _prefabForInstantiate.GetComponent<InventoryItem>();
                        // Strips the clone suffix so the object name matches the saved record
                        // name.
                        _prefabForInstantiate.name = _prefabForInstantiate.name.Replace("(Clone)", "");
                        _uiSlots[i]._attachedTransform = _prefabForInstantiate.transform;
                    }
                    else
                    {
                        _uiSlots[i].gameObject.SetActive(true);
                        _uiSlots[i]._image.sprite = _inventoryItems.Find(p => p._name == _slotData._slots[i]._name)._sprite;

                        // With no scene object available, a hidden copy of the Resources prefab is
                        // spawned under the first-person controller.
                        var _prefabForInstantiate = Instantiate(_inventoryItems.Find(p => p._name == _slotData._slots[i]._name).gameObject, PlayerController._firstPersonController.transform);
                        _uiSlots[i]._uiSlotItem = _prefabForInstantiate.GetComponent<InventoryItem>();
                        _prefabForInstantiate.name = _prefabForInstantiate.name.Replace("(Clone)", "");
                        _uiSlots[i]._attachedTransform = _prefabForInstantiate.transform;
                        _prefabForInstantiate.gameObject.SetActive(false);
                    }
                }
                else
                {
                    _uiSlots[i].gameObject.SetActive(true);
                    _uiSlots[i]._image.sprite = _inventoryItems.Find(p => p._name == _slotData._slots[i]._name)._sprite;

                    // A collectable record spawns CollectableNumber hidden copies and files each
                    // one into its per-kind list by tag. A tag outside the six kinds is still
                    // spawned but joins no list. Example: a saved count of 3 apples gives three
                    // copies in Apples and the text 3.
                    for (int j = 0; j < _slotData._slots[i].CollectableNumber; j++)
                    {
                        var _prefabForInstantiate = Instantiate(_inventoryItems.Find(p => p._name == _slotData._slots[i]._name).gameObject, PlayerController._firstPersonController.transform);
                        if (_prefabForInstantiate.CompareTag("Apple"))
                            Apples.Add(_prefabForInstantiate.GetComponent<InventoryItem>());
                        else if (_prefabForInstantiate.CompareTag("Battery"))
                            Batteries.Add(_prefabForInstantiate.GetComponent<InventoryItem>());
                        else if (_prefabForInstantiate.CompareTag("StickyBullet"))
                            StickyBullets.Add(_prefabForInstantiate.GetComponent<InventoryItem>());
                        else if (_prefabForInstantiate.CompareTag("SoundTrap"))
                            SoundTraps.Add(_prefabForInstantiate.GetComponent<InventoryItem>());
                        else if (_prefabForInstantiate.CompareTag("ElectroTrap"))
                            ElectroTraps.Add(_prefabForInstantiate.GetComponent<InventoryItem>());
                        else if (_prefabForInstantiate.CompareTag("IceTrap"))
                            IceTraps.Add(_prefabForInstantiate.GetComponent<InventoryItem>());

                        // The slot points at the first copy spawned. Later copies only fill the
                        // list.
                        if (!_uiSlots[i]._uiSlotItem)
                            _uiSlots[i]._uiSlotItem = _prefabForInstantiate.GetComponent<InventoryItem>();
                        _prefabForInstantiate.name = _prefabForInstantiate.name.Replace("(Clone)", "");
                        if (!_uiSlots[i]._attachedTransform)
                            _uiSlots[i]._attachedTransform = _prefabForInstantiate.transform;
                        _prefabForInstantiate.SetActive(false);
                    }
                    // The text shows the saved count, which equals the number of copies spawned
                    // above.
                    _uiSlots[i].CollectableText.text = _slotData._slots[i].CollectableNumber.ToString();
                }
            }
        }
    }

    void Update()
    {

    }

    /// <summary>
    /// Saves _slotData. AddToInv and RemoveFromInv call it after each change.
    /// </summary>
    public void SaveInvButton()
    {
        SaveInv(_slotData);
    }

    /// <summary>
    /// Writes the given object with BinaryFormatter to save_inv.dat under
    /// Application.persistentDataPath, the same path LoadInv reads. The object and everything it
    /// references must be marked serializable.
    /// </summary>
    public void SaveInv<T>(T _obj)
    {
        string destination = Application.persistentDataPath + "/save_inv.dat";

        FileStream file;

        if (File.Exists(destination))
            file = File.OpenWrite(destination);
        else
        {
            file = File.Create(destination);
        }

        BinaryFormatter bf = new BinaryFormatter();

        bf.Serialize(file, _obj);

        file.Close();
    }

    /// <summary>
    /// Reads save_inv.dat into _slotData. Returns false and leaves _slotData untouched when the
    /// file is missing. Assigning the parameter changes only the local copy, so the result reaches
    /// callers through _slotData.
    /// </summary>
    public bool LoadInv(SlotsData _obj)
    {
        string destination = Application.persistentDataPath + "/save_inv.dat";
        FileStream file;

        if (File.Exists(destination))
            file = File.OpenRead(destination);
        else
        {
            Debug.Log("save_inv.dat File Not Found");
            return false;
        }

        BinaryFormatter bf = new BinaryFormatter();
        // The binder limits which types may appear in the file. Any other type makes Deserialize
        // throw.
        bf.Binder = new SlotsDataBinder();
        _obj = (SlotsData)bf.Deserialize(file);
        _slotData = _obj;
        file.Close();
        Debug.Log("save_inv.dat loaded");

        return true;
    }

    /// <summary>
    /// Adds a picked-up item and returns whether it was accepted. A rejected item changes nothing
    /// and is not saved.
    /// </summary>
    public bool AddToInv(InventoryItem item)
    {
        // Per-kind caps apply only while Settings.NoAds is false. The matching list's Count is
        // compared to Constants.InventoryLimit. Example: with a limit of 5 and five apples held, a
        // sixth apple shows the popup and returns false.
        if(!Settings.NoAds)
        {
            if (item._name == "Apple")
            {
                if (Apples.Count == Constants.InventoryLimit)
                {
                    UIElementsController.Instance.ShowPopup("Inventory is full");
                    return false;
                }
            }
            else if (item._name == "Battery")
            {
                if (Batteries.Count == Constants.InventoryLimit)
                {
                    UIElementsController.Instance.ShowPopup("Inventory is full");
                    return false;
                }
            }
            else if (item._name == "StickyBullet")
            {
                if (StickyBullets.Count == Constants.InventoryLimit)
                {
                    UIElementsController.Instance.ShowPopup("Inventory is full");
                    return false;
                }
            }
            else if (item._name == "SoundTrap")
            {
                if (SoundTraps.Count == Constants.InventoryLimit)
                {
                    UIElementsController.Instance.ShowPopup("Inventory is full");
                    return false;
                }
            }
            else if (item._name == "ElectroTrap")
            {
                if (ElectroTraps.Count == Constants.InventoryLimit)
                {
                    UIElementsController.Instance.ShowPopup("Inventory is full");
                    return false;
                }
            }
            else if (item._name == "IceTrap")
            {
                if (IceTraps.Count == Constants.InventoryLimit)
                {
                    UIElementsController.Instance.ShowPopup("Inventory is full");
                    return false;
                }
            }
        }
       

        // A free UI slot is needed unless the item only joins an existing stack. With every slot
        // shown, no new item is added.
        int _slotForInsert = FindFirstFreeUISlot();

        if (_slotForInsert == -1 && _slotData._slots.Find(t => t._name == item._name && t.isCollectable) == null)
        {
            print("Inventory is Full!!!");
            UIElementsController.Instance.ShowPopup("Inventory is full");
            return false;
        }

        if (item._name == "Apple")
        {
            // An existing Apple record means the stack already exists, so its count goes up and
            // the text of the UI slot holding an Apple is refreshed. Otherwise a record is created
            // with count 1, and the first free UI slot is bound to this item.
            if (_slotData._slots.Find(t => t._name == "Apple") != null)
            {
                _slotData._slots.Find(t => t._name == "Apple").CollectableNumber++;
                _uiSlots.FindAll(t => t._uiSlotItem != null).Find(t => t._uiSlotItem._name == "Apple").CollectableText.text =
                    _slotData._slots.Find(t => t._name == "Apple").CollectableNumber.ToString();
            }
            else
            {
                Slot slot = new Slot(item._name, 1);
                slot._isFinded = true;
                // The new record goes to the end of the list while the UI slot is the first free
                // one. InitUIInventory pairs records and slots by position on the next load.
                _slotData._slots.Add(slot);
                Debug.Log("apple added");
                _uiSlots[_slotForInsert]._uiSlotItem = item;
                _uiSlots[_slotForInsert]._attachedTransform = item.transform;
                _uiSlots[_slotForInsert]._image.sprite = item._sprite;
                _uiSlots[_slotForInsert].gameObject.SetActive(true);
            }
        }
        else if (item._name == "StickyBullet")
        {
            if (_slotData._slots.Find(t => t._name == "StickyBullet") != null)
            {
                _slotData._slots.Find(t => t._name == "StickyBullet").CollectableNumber++;
                _uiSlots.FindAll(t => t._uiSlotItem != null).Find(t => t._uiSlotItem._name == "StickyBullet").CollectableText.text =
                    _slotData._slots.Find(t => t._name == "StickyBullet").CollectableNumber.ToString();
            }
            else
            {
                Slot slot = new Slot(item._name, 1);
                slot._isFinded = true;
                _slotData._slots.Add(slot);
                _uiSlots[_slotForInsert]._uiSlotItem = item;
                _uiSlots[_slotForInsert]._attachedTransform = item.transform;
                _uiSlots[_slotForInsert]._image.sprite = item._sprite;
                _uiSlots[_slotForInsert].gameObject.SetActive(true);
            }
        }
        else if (item._name == "SoundTrap")
        {
            if (_slotData._slots.Find(t => t._name == "SoundTrap") != null)
            {
                _slotData._slots.Find(t => t._name == "SoundTrap").CollectableNumber++;
                _uiSlots.FindAll(t => t._uiSlotItem != null).Find(t => t._uiSlotItem._name == "SoundTrap").CollectableText.text =
                    _slotData._slots.Find(t => t._name == "SoundTrap").CollectableNumber.ToString();

            }
            else
            {
                Slot slot = new Slot(item._name, 1);
                slot._isFinded = true;
                _slotData._slots.Add(slot);
                _uiSlots[_slotForInsert]._uiSlotItem = item;
                _uiSlots[_slotForInsert]._attachedTransform = item.transform;
                _uiSlots[_slotForInsert]._image.sprite = item._sprite;
                _uiSlots[_slotForInsert].gameObject.SetActive(true);
            }
        }
        else if (item._name == "ElectroTrap")
        {
            if (_slotData._slots.Find(t => t._name == "ElectroTrap") != null)
            {
                _slotData._slots.Find(t => t._name == "ElectroTrap").CollectableNumber++;
                _uiSlots.FindAll(t => t._uiSlotItem != null).Find(t => t._uiSlotItem._name == "ElectroTrap").CollectableText.text =
                    _slotData._slots.Find(t => t._name == "ElectroTrap").CollectableNumber.ToString();

            }
            else
            {
                Slot slot = new Slot(item._name, 1);
                slot._isFinded = true;
                _slotData._slots.Add(slot);
                _uiSlots[_slotForInsert]._uiSlotItem = item;
                _uiSlots[_slotForInsert]._attachedTransform = item.transform;
                _uiSlots[_slotForInsert]._image.sprite = item._sprite;
                _uiSlots[_slotForInsert].gameObject.SetActive(true);
            }
        }
        else if (item._name == "IceTrap")
        {
            if (_slotData._slots.Find(t => t._name == "IceTrap") != null)
            {
                _slotData._slots.Find(t => t._name == "IceTrap").CollectableNumber++;
                _uiSlots.FindAll(t => t._uiSlotItem != null).Find(t => t._uiSlotItem._name == "IceTrap").CollectableText.text =
                    _slotData._slots.Find(t => t._name == "IceTrap").CollectableNumber.ToString();

            }
            else
            {
                Slot slot = new Slot(item._name, 1);
                slot._isFinded = true;
                _slotData._slots.Add(slot);
                _uiSlots[_slotForInsert]._uiSlotItem = item;
                _uiSlots[_slotForInsert]._attachedTransform = item.transform;
                _uiSlots[_slotForInsert]._image.sprite = item._sprite;
                _uiSlots[_slotForInsert].gameObject.SetActive(true);
            }
        }
        else if (item._name == "Battery")
        {
            if (_slotData._slots.Find(t => t._name == "Battery") != null)
            {
                _slotData._slots.Find(t => t._name == "Battery").CollectableNumber++;
                Debug.Log(_uiSlots.Count);
                // Batteries find their UI slot by a name that contains Battery rather than one
                // that equals it.
                _uiSlots.FindAll(t => t._uiSlotItem != null).Find(t => t._uiSlotItem._name.Contains("Battery")).CollectableText.text =
                    _slotData._slots.Find(t => t._name == "Battery").CollectableNumber.ToString();
                
            }
            else
            {
                Slot slot = new Slot(item._name, 1);
                slot._isFinded = true;
                _slotData._slots.Add(slot);
                _uiSlots[_slotForInsert]._uiSlotItem = item;
                _uiSlots[_slotForInsert]._attachedTransform = item.transform;
                _uiSlots[_slotForInsert]._image.sprite = item._sprite;
                _uiSlots[_slotForInsert].gameObject.SetActive(true);
            }
        }
        else
        {
            // Any other item gets its own record and slot, with no stacking and no cap.
            Slot slot = new Slot(item._name);
            slot._isFinded = true;
            _slotData._slots.Add(slot);
            _uiSlots[_slotForInsert]._uiSlotItem = item;
            _uiSlots[_slotForInsert]._attachedTransform = item.transform;
            _uiSlots[_slotForInsert]._image.sprite = item._sprite;
            _uiSlots[_slotForInsert].gameObject.SetActive(true);
        }

        // Saves after every accepted add, then notifies listeners.
        SaveInvButton();
        InvSlotHintEvent?.Invoke();

        return true;
    }

    /// <summary>
    /// Removes one unit of the item's kind from the records and can throw the given object back
    /// into the world. For stackable kinds the list Count, not the record count, chooses the path.
    /// Above 1, the record count drops by one and the slot text updates. Otherwise the whole record
    /// is removed. The list then loses its last element, which need not be the passed item.
    /// Example: three apples become a record count of 2 and two list entries.
    /// </summary>
    public void RemoveFromInv(InventoryItem item, bool drop)
    {
        if (item._name == "Apple")
        {
            if (Apples.Count > 1)
            {
                Debug.Log(item._name + " del from inv" + _slotData._slots.Find(t => t._name == item._name).CollectableNumber);
                _slotData._slots.Find(t => t._name == item._name).CollectableNumber--;
                _uiSlots.FindAll(t => t._uiSlotItem != null).Find(t => t._uiSlotItem._name == "Apple").CollectableText.text =
                             _slotData._slots.Find(t => t._name == "Apple").CollectableNumber.ToString();
            }
            else
            {
                Debug.Log("Remove slot1");
                _slotData._slots.Remove(_slotData._slots.Find(p => p._name == item._name));
            }

            // The guard keeps an empty list from calling RemoveAt(-1), which would throw.
            if (Apples.Count > 0)
                Apples.RemoveAt(Apples.Count - 1);
        }
        else if (item._name == "StickyBullet")
        {
            if (StickyBullets.Count > 1)
            {
                Debug.Log(item._name + " del from inv" + _slotData._slots.Find(t => t._name == item._name).CollectableNumber);
                _slotData._slots.Find(t => t._name == item._name).CollectableNumber--;
                _uiSlots.FindAll(t => t._uiSlotItem != null).Find(t => t._uiSlotItem._name == "StickyBullet").CollectableText.text =
                            _slotData._slots.Find(t => t._name == "StickyBullet").CollectableNumber.ToString();
            }
            else
            {
                Debug.Log("Remove slot1");
                _slotData._slots.Remove(_slotData._slots.Find(p => p._name == item._name));
            }

            if (StickyBullets.Count > 0)
                StickyBullets.RemoveAt(StickyBullets.Count - 1);
        }
        else if (item._name == "SoundTrap")
        {
            if (SoundTraps.Count > 1)
            {
                Debug.Log(item._name + " del from inv" + _slotData._slots.Find(t => t._name == item._name).CollectableNumber);
                _slotData._slots.Find(t => t._name == item._name).CollectableNumber--;
                _uiSlots.FindAll(t => t._uiSlotItem != null).Find(t => t._uiSlotItem._name == "SoundTrap").CollectableText.text =
                            _slotData._slots.Find(t => t._name == "SoundTrap").CollectableNumber.ToString();
            }
            else
            {
                Debug.Log("Remove slot1");
                _slotData._slots.Remove(_slotData._slots.Find(p => p._name == item._name));
            }

            if (SoundTraps.Count > 0)
                SoundTraps.RemoveAt(SoundTraps.Count - 1);
        }
        else if (item._name == "ElectroTrap")
        {
            if (ElectroTraps.Count > 1)
            {
                Debug.Log(item._name + " del from inv" + _slotData._slots.Find(t => t._name == item._name).CollectableNumber);
                _slotData._slots.Find(t => t._name == item._name).CollectableNumber--;
                _uiSlots.FindAll(t => t._uiSlotItem != null).Find(t => t._uiSlotItem._name == "ElectroTrap").CollectableText.text =
                            _slotData._slots.Find(t => t._name == "ElectroTrap").CollectableNumber.ToString();
            }
            else
            {
                Debug.Log("Remove slot1");
                _slotData._slots.Remove(_slotData._slots.Find(p => p._name == item._name));
            }

            if (ElectroTraps.Count > 0)
                ElectroTraps.RemoveAt(ElectroTraps.Count - 1);
        }
        else if (item._name == "IceTrap")
        {
            if (IceTraps.Count > 1)
            {
                Debug.Log(item._name + " del from inv" + _slotData._slots.Find(t => t._name == item._name).CollectableNumber);
                _slotData._slots.Find(t => t._name == item._name).CollectableNumber--;
                _uiSlots.FindAll(t => t._uiSlotItem != null).Find(t => t._uiSlotItem._name == "IceTrap").CollectableText.text =
                            _slotData._slots.Find(t => t._name == "IceTrap").CollectableNumber.ToString();
            }
            else
            {
                Debug.Log("Remove slot1");
                _slotData._slots.Remove(_slotData._slots.Find(p => p._name == item._name));
            }

            if (IceTraps.Count > 0)
                IceTraps.RemoveAt(IceTraps.Count - 1);
        }
        else if(item._name == "Battery")
        {
            if (Batteries.Count > 1)
            {
                Debug.Log(item._name + " del from inv" + _slotData._slots.Find(t => t._name == item._name).CollectableNumber);
                _slotData._slots.Find(t => t._name == item._name).CollectableNumber--;
                _uiSlots.FindAll(t => t._uiSlotItem != null).Find(t => t._uiSlotItem._name == "Battery").CollectableText.text =
                            _slotData._slots.Find(t => t._name == "Battery").CollectableNumber.ToString();
            }
            else
            {
                Debug.Log("Remove slot1");
                _slotData._slots.Remove(_slotData._slots.Find(p => p._name == item._name));
            }

            if (Batteries.Count > 0)
                Batteries.RemoveAt(Batteries.Count - 1);
        }
        else
        {
            // A non-stackable item has its record removed by name.
            Debug.Log("Remove slot2");
            _slotData._slots.Remove(_slotData._slots.Find(p => p._name == item._name));
        }

        // Dropping reactivates the object, detaches it from the player and places it half a unit
        // in front. It then hands the object to physics and pushes it with an impulse equal to the
        // forward vector, one unit long.
        if (drop)
        {
            item.gameObject.SetActive(true);
            item.transform.parent = null;
            item.transform.position = PlayerController._playerTransform.position + PlayerController._playerTransform.forward * 0.5f;
            item.GetComponent<Rigidbody>().isKinematic = false;
            item.GetComponent<Rigidbody>().AddForce(PlayerController._playerTransform.forward, ForceMode.Impulse);
        }

        // Saves after every removal, whether or not the item was dropped.
        SaveInvButton();
    }

    /// <summary>
    /// Type filter for LoadInv. It allows the save classes, their list and array forms, primitives,
    /// enums and strings. Anything else throws SerializationException, including names that do not
    /// resolve, because GetType then returns null.
    /// </summary>
    private sealed class SlotsDataBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName, false);
            if (type == typeof(SlotsData) || type == typeof(Slot) || type == typeof(List<Slot>) || type == typeof(Slot[])
                || (type != null && (type.IsPrimitive || type.IsEnum || type == typeof(string))))
                return type;
            throw new SerializationException("Unexpected type in save_inv.dat: " + typeName);
        }
    }

    /// <summary>
    /// Returns the index of the first UI slot whose own active flag is off, in the order set in
    /// Start, or -1 when all are shown. Because it checks activeSelf, a slot under a hidden parent
    /// still counts as taken when its own flag is on.
    /// </summary>
    public int FindFirstFreeUISlot()
    {
        int index;
        int firstFreeIndex = -1;

        for (index = 0; index < _uiSlots.Count; index++)
        {
            if (_uiSlots[index].gameObject.activeSelf == false)
            {
                firstFreeIndex = index;
                break;
            }
        }
        return firstFreeIndex;
    }
}
