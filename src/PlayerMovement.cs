/*
 * Moves the owning client's character each frame with a CharacterController. Each frame runs a
 * ground sphere check, planar movement from Player_Input scaled by the speed field, and a separate
 * vertical velocity for gravity and jumps, then a body lean toward sideways input and a jump or
 * landed animation. In the Game scene, Start finds the Power object under the team's spawn and
 * places the player at its spawn position. PlayerValue calls SetPlayerTransform again after falls
 * and resets.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Unity.Netcode;

public class PlayerMovement : NetworkBehaviour
{
    private Player_Input playerInput;
    private Rigidbody rb;
    private CharacterController characterController;
    private PlayerAnimation playerAnimation;
    private PlayerValue playerValue;

    [SerializeField] private Power power; 

    [Header("RotateData")]
    public GameObject Haed;
    public GameObject Body;
    public GameObject WholeBody;
    public float rotationSpeed_V = 1.0f;
    public float rotationSpeed_H = 1.0f;
    private Vector2 rotateInput;

    [SerializeField] private float CcMoveSpeed = 1.0f;
    [Header("MoveData")]
    public float defaultSpeed;
    public float rbMoveSpeed = 20f;
    public bool canMove{get; private set;}

    //CharacterControllerMoveVariable
    private Vector3 velocity;
    public float gravity = -9.81f;
    public float jumpHeight = 3f;

    [Header("Jump")]
    public bool isGrounded;
    public float groundCheckDistance = 0.1f;
    public LayerMask groundMask;
    public Transform groundCheck;

    [Header("Spawn")]
    public float spawnRange = 3f;

    [Header("material")]
    public Material player;
    public Material enemy;

    void Start()
    {
        playerInput = FindObjectOfType<Player_Input>();
        rb = GetComponent<Rigidbody>();
        characterController = GetComponent<CharacterController>();
        playerAnimation = GetComponent<PlayerAnimation>();
        playerValue = GetComponent<PlayerValue>();
        Haed.transform.localRotation = Quaternion.Euler(0,0,0);

        // defaultSpeed keeps the inspector speed so running can scale from it after SetMoveSpeed
        // has overwritten CcMoveSpeed.
        defaultSpeed = CcMoveSpeed;
        SetCanMove(true);

        if(SceneManager.GetActiveScene().name == "Game")
        {
            // The tag is built from the team enum name, e.g. TeamA gives TeamASpawn, so each team
            // has its own spawn object.
            power = GameObject.FindGameObjectWithTag($"{playerValue.playerData.playerTeam}Spawn").GetComponentInChildren<Power>();
            SetPlayerTransform();
        }
    }

    public override void OnNetworkSpawn()
    {
        Debug.Log("PlayerMovement Spawned");
    }



    void Update()
    {
        // Every client runs this script on every player object; only the owner's copy reads input
        // and moves.
        if(!IsOwner)
        {
            return;
        }
        
        GameUI.Instance.LocoCharacter = transform;

        isGrounded = Physics.CheckSphere(groundCheck.position, groundCheckDistance, groundMask);

        // A small negative value rather than zero keeps the controller pressed onto the ground, so
        // the sphere check stays true on the next frame.
        if (isGrounded && velocity.y < 0) velocity.y = -2f;


        if(canMove == true)
        {
            Vector3 move = transform.forward * playerInput.moveDirection.z + transform.right * playerInput.moveDirection.x;
            // The factor 10 makes a speed of 1 cover 10 units per second at full input.
            characterController.Move(move * CcMoveSpeed * 10f * Time.deltaTime);

            if (playerInput.moveDirection.x != 0)
            {
                // With t of 1 the Lerp returns its target, so the body yaw is 50 times the
                // sideways input, e.g. -50 degrees for full left.
                var yAngle = Mathf.Lerp(Body.transform.rotation.y, 50f * playerInput.moveDirection.x, 1f);
                Body.transform.localEulerAngles = new Vector3(0f, yAngle, 0f);
            }
            else
            {
                Body.transform.localEulerAngles = new Vector3(0, 0, 0);
            }
        }

        playerAnimation.SetMoveAnimation(playerInput.moveDirection.x, playerInput.moveDirection.z);
        
        velocity.y += gravity * Time.deltaTime;
        characterController.Move(velocity * Time.deltaTime);

        if(isGrounded && playerInput.jumpPressed)
        {
            // From v squared equals 2gh: with jumpHeight 3 and gravity -9.81 the launch speed is
            // about 7.67 units per second.
            velocity.y = Mathf.Sqrt(jumpHeight * -2f * gravity);
        }

        if((characterController.collisionFlags & CollisionFlags.Sides) != 0)
        {
            Debug.Log("hit");
        }

        SetPlayerAnimation(isGrounded);
    }

    public void SetCanMove(bool NewCanMove){
        canMove = NewCanMove;
    }

    public void SetPlayerTransform()
    {
        Debug.Log("SetPlayerTransform");
        if(playerValue.playerTeam.Value == Team.TeamA)
        {
            power.transform.position = new Vector3(power.transform.position.x,2,power.transform.position.z);
            Debug.Log(transform.position = power.GetSpawnPosition());
        }
        else
        {
            power.transform.position = new Vector3(power.transform.position.x,2,power.transform.position.z);
            Debug.Log(transform.position = power.GetSpawnPosition());
        }
    }

    public void SetMoveSpeed(float speed = 1){
        CcMoveSpeed = speed;
        CcMoveSpeed = Mathf.Lerp(CcMoveSpeed,speed,1f);
    }

    public float GetMoveSpeed(){
        return CcMoveSpeed;
    }

    void SetPlayerAnimation(bool isGrounded){
        if(playerInput.jumpPressed & isGrounded){
            playerAnimation.SetJump();
        }else{
            playerAnimation.SetLanded();
        }
    }
}
