/*
 * Drives the player's Animator IK from whatever object is held. It turns the head toward that
 * object and, when the object is a MapObj with both hand transforms set, pins both hands to them.
 */
using UnityEngine;

public class IKLocalController : MonoBehaviour
{
    public PlayerController _playerController;
    // Start is called before the first frame update
    void Start()
    {
        // The PlayerController is read from the root of this object's hierarchy.
        _playerController = transform.root.GetComponent<PlayerController>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    /// <summary>
    /// Unity calls this during the IK pass of an Animator on this GameObject, on layers with IK
    /// Pass enabled.
    /// </summary>
    private void OnAnimatorIK(int layerIndex)
    {
        if (_playerController._animator)
        {
            if (_playerController.ikActive)
            {
                
                if (PlayerController._objInHands)
                {
                        // Full look-at weight turns the head toward the held object whatever its
                        // type.
                        _playerController._animator.SetLookAtWeight(1);
                        _playerController._animator.SetLookAtPosition(PlayerController._objInHands.transform.position);
                        if (PlayerController._objInHands.GetComponent<MapObj>())
                        {
                            // Both hand transforms are required; an object with only one gets
                            // look-at but no hand IK.
                            if (PlayerController._objInHands.GetComponent<MapObj>()._rightHand &&
                                PlayerController._objInHands.GetComponent<MapObj>()._leftHand)
                            {
                                // Weights of 1 make the hands match the goal positions and
                                // rotations fully, replacing the animated pose.
                                _playerController._animator.SetIKPositionWeight(AvatarIKGoal.RightHand,1);
                                _playerController._animator.SetIKPositionWeight(AvatarIKGoal.LeftHand,1);
                                _playerController._animator.SetIKRotationWeight(AvatarIKGoal.RightHand,1);
                                _playerController._animator.SetIKRotationWeight(AvatarIKGoal.LeftHand,1);
                                _playerController._animator.SetIKPosition(AvatarIKGoal.RightHand,PlayerController._objInHands.GetComponent<MapObj>()._rightHand.position);
                                _playerController._animator.SetIKPosition(AvatarIKGoal.LeftHand,PlayerController._objInHands.GetComponent<MapObj>()._leftHand.position);
                                
                                _playerController._animator.SetIKRotation(AvatarIKGoal.RightHand,PlayerController._objInHands.GetComponent<MapObj>()._rightHand.rotation);
                                _playerController._animator.SetIKRotation(AvatarIKGoal.LeftHand,PlayerController._objInHands.GetComponent<MapObj>()._leftHand.rotation);
                                Debug.Log("IK_OK");
                            }
                        }
                }
            }
            else
            {
                // With IK inactive, all weights go to zero, so the plain animation drives the head
                // and hands again.
                _playerController._animator.SetLookAtWeight(0);
                
                _playerController._animator.SetIKPositionWeight(AvatarIKGoal.RightHand,0);
                _playerController._animator.SetIKPositionWeight(AvatarIKGoal.LeftHand,0);
                _playerController._animator.SetIKRotationWeight(AvatarIKGoal.RightHand,0);
                _playerController._animator.SetIKRotationWeight(AvatarIKGoal.LeftHand,0);
            }
        }
        
    }
}
