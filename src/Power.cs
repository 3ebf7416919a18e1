/*
 * A team's base: a player of another team who enters its trigger scores for their own team. The
 * score goes through a server RPC that fans out to every client, where GameManager runs the
 * scoring coroutine. The base also picks random spawn points and refills power.
 */
using System.Collections.Generic;
using TMPro;
using Unity.Netcode;
using UnityEngine;

public partial class Power : NetworkBehaviour
{
	public Team team;
	public List<Transform> SpawnPosition=new List<Transform>();

	[SerializeField]
	private TextMeshProUGUI T_Team;

	private void Start()
	{
		T_Team.text = team.ToString();
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag != "Player")
			return;
		Team playerTeam = other.GetComponent<PlayerValue>().playerTeam.Value;
		if (playerTeam != team)
		{
			Debug.Log(playerTeam.ToString()+" is winner");
			AddScoreServerRpc(playerTeam);
		}
	}

	[ServerRpc(RequireOwnership = false)]
	private void AddScoreServerRpc(Team team)
	{
		AddScoreClientRpc(team);
	}

	[ClientRpc]
	private void AddScoreClientRpc(Team team)
	{
		GameManager.Instance.StartCoroutine(GameManager.Instance.AddScore(team));
	}

	public Vector3 GetSpawnPosition()
	{
		// The upper bound is exclusive, so the index runs from 0 to Count-1; an empty list throws.
		int randomNum = Random.Range(0,SpawnPosition.Count);
		return SpawnPosition[randomNum].position;
	}
	public void ReCharge(PlayerValue playerValue)
	{
		Debug.Log("ReCharge "+playerValue.gameObject.name);
		playerValue.power.Value = playerValue.maxPower;
	}
}
