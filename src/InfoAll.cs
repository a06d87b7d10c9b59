/*
 * Registers itself as Virtual.Info and holds a shared Players list. Every 3 seconds, starting 1
 * second after Awake, it rebuilds the list from only the entries that are not null.
 */
using System.Collections.Generic;
using UnityEngine;

public class InfoAll : MonoBehaviour
{
    public List<ThePlayer> Players = new List<ThePlayer>(0);
    void Awake()
    {
        Virtual.Info = this;
        InvokeRepeating("AutoUpdate", 1f, 3f);
    }
    void AutoUpdate()
    {
        List<ThePlayer> newPlayers = new List<ThePlayer>(0);
        foreach (ThePlayer player in Players)
        {
            if (player != null)
            {
                newPlayers.Add(player);
            }

        }
        Players = newPlayers;
    }
}
