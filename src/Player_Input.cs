/*
 * Collects the player's input for the other player components. Input System callbacks set
 * moveDirection and the jump and run flags, fire skills and open the pause menu, while Update
 * feeds raw mouse axes to the camera manager every frame. The Game scene enables the PlayerNomal
 * action map and other scenes use UnControl. Running changes PlayerMovement's speed directly, and
 * movement input is zeroed while PlayerMovement forbids moving.
 */
using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class Player_Input : NetworkBehaviour
{
    private LocoCameraManager locoCameraManager;
    private PlayerInput playerInput;
    public PlayerValue playerData;
    private PlayerAnimation playerAnimation;
    private PlayerMovement playerMovement;
    private SkillManager skillManager;

    public bool jumpPressed {get; private set;}
    public bool RunPressed { get; private set; }

    public Vector3 moveDirection = Vector3.zero;
    public Vector2 rotateInput;
    [SerializeField] private RunState runState;

    private enum RunState{
        holed,
        Switch,
    }

    private void Awake()
    {
        locoCameraManager = GetComponentInChildren<LocoCameraManager>();
    }

    void Start()
    {
        playerInput = GetComponent<PlayerInput>();
        playerAnimation = GetComponent<PlayerAnimation>();
        playerMovement = GetComponent<PlayerMovement>();
        skillManager = GetComponent<SkillManager>();

        if(SceneManager.GetActiveScene().name == "Game")
        {
            playerInput.SwitchCurrentActionMap("PlayerNomal");
        }
        else
        {
            playerInput.SwitchCurrentActionMap("UnControl");
        }
    }

    void Update()
    {
        rotateInput.x = Input.GetAxis("Mouse X");
        // Flips the vertical mouse axis before it reaches the camera manager.
        rotateInput.y = Input.GetAxis("Mouse Y") * -1;

        locoCameraManager.SetRotateInputVector(rotateInput);
    }

    public void SetNomal(){
        if(playerInput)
        {
            playerInput.SwitchCurrentActionMap("PlayerNomal");
        }
    }


    public void Move(InputAction.CallbackContext callback)
    {
        Vector2 moveInput = callback.ReadValue<Vector2>();
        // This runs only on input callbacks, so moveDirection keeps its last value until the next
        // Move event after canMove changes.
        if(playerMovement.canMove == true)
        {
            moveDirection = new Vector3(moveInput.x, 0, moveInput.y);
        }
        else
        {
            moveDirection = Vector3.zero;
        }
    }
    
    public void Jump(InputAction.CallbackContext callback)
    {
        jumpPressed = callback.performed;
    }

    public void Run(InputAction.CallbackContext callback)
    {
        // In holed mode running lasts while the action is performed; in Switch mode each press
        // start toggles it.
        if(runState == RunState.holed){
            RunPressed = callback.performed;
        }
        else
        {
            if(callback.started){
                RunPressed = !RunPressed;
            }
        }

        if(RunPressed){
            // Running uses 1.5 times the inspector speed, e.g. 1.5 for a default of 1, while
            // stopping sets a fixed speed of 1 rather than defaultSpeed.
            playerMovement.SetMoveSpeed(playerMovement.defaultSpeed * 1.5f);
        }else{
            playerMovement.SetMoveSpeed(1f);
        }
    }

    public void Skill(InputAction.CallbackContext callback)
    {
        if(callback.canceled)
        {
            skillManager.PublishSkill();
        }
    }

    public void Esc(InputAction.CallbackContext callback)
    {
        if(callback.performed)
        {
            if(!IsOwner)
            {
                return;
            }
            GameUI.Instance.settingUI.ShowPause();
            playerMovement.SetCanMove(false);
        }
    }
    
}
