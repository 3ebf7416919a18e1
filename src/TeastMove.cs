/*
 * Pushes a Rigidbody each frame with a force along the object's forward and right axes taken from
 * Player_Input's moveDirection, scaled by moveSpeed and frame time, and logs the direction as it
 * goes.
 */
using UnityEngine;

public class TeastMove : MonoBehaviour
{
    public Player_Input input;
    public float moveSpeed = 30;
    public Rigidbody rb;

    void Start()
    {
        input = GetComponent<Player_Input>();
        rb = GetComponent<Rigidbody>();
    }

    void Update()
    {
        Debug.Log(input.moveDirection);
        Vector3 moveDir = transform.forward * input.moveDirection.z + transform.right * input.moveDirection.x;
        TestMove(moveDir);
    }

    void TestMove(Vector3 moveDir)
    {
        rb.AddForce(moveDir * moveSpeed * Time.deltaTime, ForceMode.Force);
    }
}
