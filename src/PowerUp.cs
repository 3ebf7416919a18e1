/*
 * While a player of the linked Power's team stays inside this trigger, that player is recharged
 * every physics step.
 */
using UnityEngine;

public class PowerUp : MonoBehaviour
{
	[SerializeField]
	private Power power;


	private void OnTriggerStay(Collider other)
	{
		PlayerValue playerValue = other.GetComponent<PlayerValue>();
		if (playerValue && playerValue.playerTeam.Value==power.team)
		{
			playerValue.ReCharge();
		}
	}
}
