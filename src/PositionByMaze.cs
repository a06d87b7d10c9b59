/*
 * Places tr according to the generated maze's size, then refreshes each flag's stored position
 * from its transform.
 */
using UnityEngine;
using System;

public class PositionByMaze : MonoBehaviour
{
    public Transform tr;
    public FlagsControl FlagControl;
    public void DoStart()
    {
        // The *2/2 cancels out, so x is 1.5 times (GridSize.x minus one) and z is 1.5 times
        // GridSize.y minus 1.5. A 10 by 8 grid gives 13.5, 0.09, 10.5.
        tr.position = new Vector3((Virtual.Generator.GridSize.x * 2 / 2 - 1) * 1.5f, 0.09f, 1.5f * (Virtual.Generator.GridSize.y * 2 / 2) - 1 - 0.5f);
        foreach(TheFlag flag in FlagControl.Flags)
        {
            flag.position = flag.tr.position;
        }
    }
}
