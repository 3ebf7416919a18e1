/*
 * Gives the owning client its own camera and turns look input into rotation: horizontal input yaws
 * the whole body each frame, and vertical input accumulates into a clamped head pitch.
 */
using Unity.Netcode;
using UnityEngine;

public class LocoCameraManager : NetworkBehaviour
{

    public Transform cameraAnchorPoint;

    private Vector2 rotateInput;
    private float cameraRotateX = 0f;
    private float cameraRotateY = 0f;
    public Camera locoCamera;
    public AudioListener audioListener;

    [SerializeField] private PlayerMovement playerMovement;

    void Awake()
    {
        locoCamera = GetComponent<Camera>();
        audioListener = GetComponent<AudioListener>();
        playerMovement = GetComponentInParent<PlayerMovement>();
    }

    private void Start()
    {
        // Only the owner switches from the main camera to this one, so each client renders and
        // hears through its own player.
        if (Camera.main && IsOwner)
        {
            Camera.main.enabled = false;
            locoCamera.enabled = true;
            audioListener.enabled = true;

            GameManager.Instance.localPlayerCam = locoCamera.transform;
        }
    }

    private void Update()
    {
        if (!IsOwner)
        {
            return;
        }
        if (playerMovement.canMove)
        {
            // Pitch accumulates and is clamped between -90 and 50 degrees; for example, input 1 at
            // speed 2 over 0.02 seconds adds 0.2 degrees, while the yaw below is a fresh per-frame
            // delta.
            cameraRotateX += rotateInput.y * Time.deltaTime * playerMovement.rotationSpeed_V * 5;
            cameraRotateX = Mathf.Clamp(cameraRotateX, -90f, 50f);
            cameraRotateY = rotateInput.x * Time.deltaTime * playerMovement.rotationSpeed_H * 5;

            playerMovement.WholeBody.transform.Rotate(Vector3.up, cameraRotateY);

            playerMovement.Haed.transform.localRotation = Quaternion.Euler(cameraRotateX, 0, 0);
        }
    }

    public void SetRotateInputVector(Vector2 rotateInput)
    {
        this.rotateInput = rotateInput;
    }

    private void OnDestroy()
    {
    }

}
