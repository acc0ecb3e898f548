// Stand-in for Standard Assets' UnityStandardAssets.Characters.FirstPerson.FirstPersonController and its MouseLook
// (plain, written from the game's callers): each frame it turns the player and its camera by the touch pad's axes
// (Horizontal_M, Vertical_M), moves its CharacterController by the joystick's axes (Horizontal, Vertical) at walk or
// run speed as M_IsWalking says (PlayerController sets it), jumps on the Jump button when grounded and falls
// otherwise, and raises StartRun/StopRun when running starts and stops.
using System;
using CnControls;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace UnityStandardAssets.Characters.FirstPerson
{
    public class FirstPersonController : MonoBehaviour
    {
        public static event Action StartRun;
        public static event Action StopRun;

        public bool M_IsWalking = true;
        public bool CanRotate = true;
        public bool controlDisabled;

        public float WalkSpeed = 2.5f;
        public float RunSpeed = 5f;
        public float JumpSpeed = 5f;
        public float Gravity = 20f;

        public Camera m_Camera;
        public MouseLook m_MouseLook = new MouseLook();

        private CharacterController characterController;
        private float verticalSpeed;
        private bool running;

        public CharacterController GetCharacterController
        {
            get
            {
                if (characterController == null) characterController = GetComponent<CharacterController>();
                return characterController;
            }
        }

        private void Awake()
        {
            if (m_Camera == null) m_Camera = GetComponentInChildren<Camera>();
        }

        private void Start()
        {
            if (m_Camera != null) m_MouseLook.Init(transform, m_Camera.transform);
        }

        private void Update()
        {
            if (CanRotate && m_Camera != null) m_MouseLook.LookRotation(transform, m_Camera.transform);

            var input = new Vector2(CnInputManager.GetAxis("Horizontal"), CnInputManager.GetAxis("Vertical"));
            if (controlDisabled) input = Vector2.zero;
            if (input.magnitude > 1f) input = input.normalized;
            var move = (transform.forward * input.y + transform.right * input.x) * (M_IsWalking ? WalkSpeed : RunSpeed);

            var controller = GetCharacterController;
            bool jump = CrossPlatformInputManager.GetButtonDown("Jump");
            if (controller.isGrounded)
                verticalSpeed = jump && !controlDisabled ? JumpSpeed : 0f;
            else
                verticalSpeed -= Gravity * Time.deltaTime;
            move.y = verticalSpeed;
            controller.Move(move * Time.deltaTime);

            SetRunning(!M_IsWalking && input != Vector2.zero);
        }

        private void OnDisable()
        {
            SetRunning(false);
        }

        private void SetRunning(bool value)
        {
            if (value == running) return;
            running = value;
            if (running) StartRun?.Invoke();
            else StopRun?.Invoke();
        }
    }

    // Turns the character about y and its camera about x by the touch pad's axes, the camera's pitch held
    // between MinimumX and MaximumX (degrees, positive looking down); the camera keeps no yaw or roll of its own.
    [Serializable]
    public class MouseLook
    {
        public float XSensitivity = 2f;
        public float YSensitivity = 2f;
        public float MinimumX = -90f;
        public float MaximumX = 90f;

        // Starts from the rotations the two transforms have now (the look keeps no other state).
        public void Init(Transform character, Transform camera)
        {
            LookRotation(character, camera, 0f, 0f);
        }

        public void LookRotation(Transform character, Transform camera)
        {
            LookRotation(character, camera, CnInputManager.GetAxis("Horizontal_M"), CnInputManager.GetAxis("Vertical_M"));
        }

        private void LookRotation(Transform character, Transform camera, float horizontal, float vertical)
        {
            if (horizontal != 0f) character.localRotation *= Quaternion.Euler(0f, horizontal * XSensitivity, 0f);

            var angles = camera.localEulerAngles;
            float pitch = angles.x > 180f ? angles.x - 360f : angles.x;
            float newPitch = Mathf.Clamp(pitch - vertical * YSensitivity, MinimumX, MaximumX);
            camera.localEulerAngles = new Vector3(newPitch, 0f, 0f);
        }
    }
}
