using UnityEngine;

/// <summary>
/// One AI's path slot: the path the worker delivered and the state of its search.
/// </summary>
public class PathByID
{
    public Vector3[] Path = new Vector3[0];
    public bool WorkInThread;
    public bool HasPath;
    public bool Used;
}
