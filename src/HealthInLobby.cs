/*
 * Shows the health of the tank the lobby player has chosen, read from the SaveController's
 * NullTanks entry for that index, and rewrites the text only when player.TheTank differs from the
 * cached LastID.
 */
using UnityEngine;
using UnityEngine.UI;
public class HealthInLobby : MonoBehaviour
{
    public PlayerInLobby player;
    public Text Health;
    SaveController Save;
    int LastID = -1;

    void Start()
    {
        Save = Virtual.Save;
        LastID = player.TheTank;
        Health.text = Save.NullTanks[player.TheTank].Health.ToString();
    }
    void Update()
    {
        if(this.LastID != player.TheTank)
        {
            LastID = player.TheTank;
            Health.text = Save.NullTanks[player.TheTank].Health.ToString();

        }
    }
}
