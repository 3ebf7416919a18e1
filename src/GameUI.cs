/*
 * Game-scene HUD that mirrors team scores from GameManager, shows a short-lived winner banner, and
 * locks or frees the cursor; other objects reach it through the static Instance set in Awake.
 */
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameUI : MonoBehaviour
{
	public Transform LocoCharacter;

	[SerializeField]
	[Header("UI")]
	private GameObject P_Winner;

	[SerializeField]
	[Header("Text")]
	private TextMeshProUGUI T_playersCount;

	[SerializeField]
	private TextMeshProUGUI T_teamAScore;

	[SerializeField]
	private TextMeshProUGUI T_teamBScore;

	public SettingUI settingUI;
	public static GameUI Instance { get; private set; }

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		// The handler reads both scores from GameManager, not from the event arguments.
		GameManager.Instance.OnScoreChanged += SetScoreUI;

		DisableCursor();
	}

	private void SetScoreUI(object sender, EventArgs e)
	{
		T_teamAScore.text = GameManager.Instance.TeamAScore.ToString();
		T_teamBScore.text = GameManager.Instance.TeamBScore.ToString();
	}

	public void ShowWinMessage(string team)
	{
		GameObject P_WinnerObj = Instantiate(P_Winner, transform);
		// The banner is destroyed three seconds after creation, and its text is set right after
		// that is scheduled.
		Destroy(P_WinnerObj, 3);
		P_WinnerObj.GetComponentInChildren<TextMeshProUGUI>().text = team + "得分";
	}

	public void EnableCursor()
	{
		Cursor.lockState = CursorLockMode.None;
		Cursor.visible = true;
	}

	public void DisableCursor()
	{
		Cursor.lockState = CursorLockMode.Locked;
		Cursor.visible = false;
	}
}
