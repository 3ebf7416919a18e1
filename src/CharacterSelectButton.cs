/*
 * Turns a UI button into a body choice: a click asks the multiplayer singleton to set the local
 * player's body id to this button's bodyId. Each change to the networked player data list rescales
 * the button to 1.5 when that id matches the local player's, and back to 1 otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterSelectButton : MonoBehaviour
{
    [SerializeField] private int bodyId;
    [SerializeField] private Image image;

    private void Awake() {
        GetComponent<Button>().onClick.AddListener(()=>{
            GameMultyPlayer.Instance.ChangePlayerBodyId(bodyId);
        });
    }

    private void Start() {
        GameMultyPlayer.Instance.OnPlayerDataNetworkListChanged += GameMultyPlayer_OnPlayerDataNetworkListChanged;
        // Called once here so the scale is right before the first list change arrives.
        UpdateIsSelected();
    }

    private void GameMultyPlayer_OnPlayerDataNetworkListChanged(object sender, System.EventArgs e)
    {
        UpdateIsSelected();
    }

    private void UpdateIsSelected(){
        if(GameMultyPlayer.Instance.GetPlayerData().bodyId == bodyId)
        {
            gameObject.transform.localScale = new Vector3(1.5f,1.5f,1.5f);
        }
        else
        {
            gameObject.transform.localScale = new Vector3(1f,1f,1f);
        }    
    }

    private void OnDestroy() {
        GameMultyPlayer.Instance.OnPlayerDataNetworkListChanged -= GameMultyPlayer_OnPlayerDataNetworkListChanged;
    }
}
