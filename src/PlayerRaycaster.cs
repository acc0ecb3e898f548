/*
 * Casts a ray of rayLength along this transform's forward every frame, filtered by _layerMask, and
 * publishes what it hits. The static _findedItem holds the current target (and _findedNote the
 * last note), while static events tell listeners what kind of target is under the ray. The
 * branches are checked in a fixed order, first by tag and then by component, and the first match
 * wins. A miss or an unrecognised hit raises OffTarget and clears _findedItem. The events fire on
 * every frame a target stays under the ray, not only when the target changes.
 */
using UnityEngine;

public class PlayerRaycaster : MonoBehaviour
{
    public LayerMask _layerMask;
    public float rayLength = 2.5f;
    /// <summary>
    /// Static, so it is shared across instances and read by other scripts such as GateQuest.
    /// </summary>
    public static GameObject _findedItem;
    /// <summary>
    /// Not cleared on a miss; it keeps the last note that was looked at.
    /// </summary>
    public static TheNote _findedNote;

    private Transform _transform;
    private RaycastHit _hit;
    private Ray _ray;


    /// <summary>
    /// One parameterless delegate type serves every event.
    /// </summary>
    public delegate void RayCastInvObj();
    public static event RayCastInvObj OnTarget;
    public static event RayCastInvObj OffTarget;
    public static event RayCastInvObj OnBinoculars;
    public static event RayCastInvObj OnMyHomeDoor;
    public static event RayCastInvObj OnSeller;
    public static event RayCastInvObj OnApple;
    public static event RayCastInvObj OnSecretQuest;
    public static event RayCastInvObj OnGlobus;

    private void Start()
    {
        _transform = transform;
        _hit = new RaycastHit();
        // Statics outlive scene loads, so the target is reset here.
        _findedItem = null;
    }

    private void Update()
    {
        _ray = new Ray(_transform.position, _transform.forward);
        Debug.DrawRay(_transform.position, _transform.forward * rayLength, Color.red);

        if (Physics.Raycast(_ray, out _hit, rayLength, _layerMask))
        {
            if (_hit.collider.CompareTag("InvObj"))
            {
                // The event is raised before _findedItem is updated, so a listener reading it
                // during the event sees the previous frame's value.
                OnTarget?.Invoke();
                _findedItem = _hit.collider.gameObject;
            }
            else if (_hit.collider.CompareTag("MapObj"))
            {
                // The object the player is holding is not treated as a target.
                if (PlayerController._objInHands != _hit.collider.gameObject)
                {
                    OnTarget?.Invoke();
                    _findedItem = _hit.collider.gameObject;
                }
                else
                {
                    OffTarget?.Invoke();
                }
            }
            else if (_hit.collider.CompareTag("Door"))
            {
                OnTarget?.Invoke();
               
                // If the hit transform carries Doors, the collider's object is the target;
                // otherwise its parent is, for example a collider under a door.
                if (_hit.transform.GetComponent<Doors>())
                    _findedItem = _hit.collider.gameObject;
                else
                    _findedItem = _hit.collider.transform.parent.gameObject;
                // A DoorNextLevel component overrides the parent choice, but this branch does not
                // call OpenDoor.
                if(_hit.collider.GetComponent<DoorNextLevel>())
                {
                    Debug.Log("NextLevel");
                    _findedItem = _hit.collider.gameObject;
                }   
            }
            else if (_hit.collider.CompareTag("Bolt"))
            {
                OnTarget?.Invoke();
                _findedItem = _hit.collider.transform.gameObject;
                Debug.Log(_findedItem);
            }
            else if (_hit.collider.CompareTag("Binoculars"))
            {
                OnBinoculars?.Invoke();
                _findedItem = _hit.collider.gameObject;
             
            }
            else if (_hit.collider.gameObject == PlayerController._playerController._myHomeDoor)
            {
                OnMyHomeDoor?.Invoke();
                _findedItem = _hit.collider.gameObject;
                
            }
            else if(_hit.collider.gameObject.GetComponent<TheNote>())
            {
          
                OnTarget?.Invoke();
                _findedItem = _hit.collider.gameObject;
                _findedNote = _findedItem.GetComponent<TheNote>();
            }
            else if (_hit.collider.CompareTag("Seller"))
            {
                // Seller leaves _findedItem as it was on the previous frame.
                OnSeller?.Invoke();
            }
            else if(_hit.collider.CompareTag("Apple"))
            {
                OnTarget?.Invoke();
                _findedItem = _hit.collider.gameObject;
            }
            else if (_hit.collider.CompareTag("StickyBullet"))
            {
                OnTarget?.Invoke();
                _findedItem = _hit.collider.gameObject;
            }
            else if (_hit.collider.CompareTag("SoundTrap"))
            {
                OnTarget?.Invoke();
                _findedItem = _hit.collider.gameObject;
            }
            else if (_hit.collider.CompareTag("ElectroTrap"))
            {
                OnTarget?.Invoke();
                _findedItem = _hit.collider.gameObject;
            }
            else if (_hit.collider.CompareTag("IceTrap"))
            {
                OnTarget?.Invoke();
                _findedItem = _hit.collider.gameObject;
            }
            else if (_hit.collider.CompareTag("Battery"))
            {
                OnTarget?.Invoke();
                _findedItem = _hit.collider.gameObject;
            }
            else if (_hit.collider.gameObject.GetComponent<SecretQuest>())
            {
                OnSecretQuest?.Invoke();
                _findedItem = _hit.collider.gameObject;
            }
            else if (_hit.collider.gameObject.GetComponent<GlobusHelper>())
            {
                OnGlobus?.Invoke();
                _findedItem = _hit.collider.gameObject;
            }
            else if (_hit.collider.GetComponent<DoorNextLevel>())
            {
                Debug.Log("NextLevel");
                OnTarget?.Invoke();
                _findedItem = _hit.collider.gameObject;
                // Called on every frame the ray rests on this object.
                _findedItem.GetComponent<DoorNextLevel>().OpenDoor();
            }

            else
            {
                // A hit that matches no rule counts the same as a miss.
                OffTarget?.Invoke();
                _findedItem = null;
            }
        }
        else
        {
            OffTarget?.Invoke();
            _findedItem = null;
        }
    }
}
