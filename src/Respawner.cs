/*
 * Counts down whole seconds in a UI text by re-invoking itself once per second, then clears the
 * text when the count goes below zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class Respawner : MonoBehaviour
{
    [SerializeField]
    public Text RespawnTime;
    private float time;
    // Start is called before the first frame update
    void Start()
    {
    }


    public void RespawnTank(float seconds)
    {
        time = seconds;
        UpdateRespawn();
    }

    void UpdateRespawn()
    {
        RespawnTime.enabled = true;
        RespawnTime.text = ((int)time).ToString();
        // Starting at 3, the text shows 3, 2, 1 and 0 a second apart, then is cleared.
        if (time >= 0)
        {
            Invoke("UpdateRespawn", 1);
        }
        else
        {
            RespawnTime.text = string.Empty;
        }

        time--;
    }
}
