/*
 * A countdown label registered in Virtual.TimeShow. ShowTheTime restarts a coroutine that ticks
 * once per second. The number stays blank until Winner.ShowTime has passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShowTime : MonoBehaviour
{
    public Text Time;
    WinShow Winner;
    int time = 0;
    WaitForSeconds oneSecond = new WaitForSeconds(1f);
    void Awake()
    {
        Virtual.TimeShow = this;
    }
    
    void Start()
    {
        Winner = Virtual.Winner;
    }
    public void ShowTheTime(int time)
    {
        this.time = time;
        // Stopping by name before starting keeps only one countdown running, and that works
        // because the coroutine is also started by name.
        StopCoroutine("UpdateTime");
        StartCoroutine("UpdateTime");
    }
    IEnumerator UpdateTime()
    {
        while(true)
        {
            if(Winner.ShowTime < UnityEngine.Time.time)
            {
                Time.text = time.ToString();
            }
            else
            {
                Time.text = string.Empty;
            }
            // Zero is cleared before it is drawn. ShowTheTime(3) shows 3, 2 and 1 over three
            // seconds, then an empty label.
            if(time == 0)
            {
                Time.text = string.Empty;
                yield break;
            }
            time--;
            yield return oneSecond;
        }
    }
}
