/*
 * Drives the player's Animator: it picks the avatar from the player's body ID at start, blends the
 * movement parameters, and toggles the Jumping flag.
 */
using Unity.Netcode;
using UnityEngine;

public class PlayerAnimation : MonoBehaviour
{
	[SerializeField]
	private PlayerValue playerValue;

	[SerializeField]
	private PlayerMovement playerMovement;

	public Animator animator;

	private void Start()
	{
		SetPlayerAvatar(GameMultyPlayer.Instance.GetPlayerAvatar(playerValue.GetPlayerData().bodyId));
	}
	public void SetPlayerAvatar(Avatar newAvatar,int characterIndex = 0)
	{
		animator.avatar = newAvatar;
	}

	public void SetApplyRootMotion(bool rootMotion)
	{
		animator.applyRootMotion = rootMotion;
	}
	public void SetMoveAnimation(float newH, float newV)
    {
        // Each call moves the blend halfway: from 0 toward 1 it gives 0.5, then 0.75, then 0.875.
        float lerpSpeed = 0.5f;
        float H = animator.GetFloat("Horizontal");
        float V = animator.GetFloat("Vertical");

		// Playback speed follows the current movement speed.
		animator.speed = playerMovement.GetMoveSpeed();
        animator.SetFloat("Horizontal", Mathf.Lerp(H, newH, lerpSpeed));
        animator.SetFloat("Vertical", Mathf.Lerp(V, newV, lerpSpeed));
    }
    public void SetJump()
	{
		animator.SetBool("Jumping", true);
	}

	public void SetLanded()
	{
		animator.SetBool("Jumping", false);
	}
}
