/*
 * Shows one enemy marker per opponent. On Start and on every player data list change, it reads the
 * local team and enemy count from GameMultyPlayer. It then hides all markers, sets the background
 * width to 178 units per enemy, and turns on the first enemyNum markers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EnemysUI : MonoBehaviour
{
    [SerializeField] private RectTransform bg;

    [SerializeField] private List<GameObject> B_enemys = new List<GameObject>();

    [SerializeField] Team myTeam = Team.None;

    [SerializeField] int enemyNum = 0;

    private void Awake()
    {
        
        GameMultyPlayer.Instance.OnPlayerDataNetworkListChanged += EnemysUI_OnPlayerDataNetworkListChanged;
    }

    private void Start()
    {
        EnemysUI_OnPlayerDataNetworkListChanged();

    }

    private void EnemysUI_OnPlayerDataNetworkListChanged(object sender = null, System.EventArgs e = null)
    {
        Debug.Log("EnemysUI_OnPlayerDataNetworkListChanged");

        myTeam = GameMultyPlayer.Instance.localPlayerdata.playerTeam;

        enemyNum = GameMultyPlayer.Instance.GetEnemyNum();
        SetEnemysUI(enemyNum);
        for(int i = 0; i < enemyNum; i++)
        {
            // B_enemys must hold at least enemyNum entries, or indexing goes out of range.
            B_enemys[i].SetActive(true);
        }

    }

    public void SetEnemysUI(int enemy)
    {

        foreach (GameObject go in B_enemys) { go.SetActive(false); }

        if (!bg)
        {
            return;
        }

        Vector2 bgsize  = bg.sizeDelta;
        bgsize.x = 178 * enemy;

        bg.sizeDelta = bgsize;
    }
}
