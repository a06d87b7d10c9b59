using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One maze cell. Position is its grid index (x, z); Realy is its index in the maze matrix.
/// </summary>
public class Cell : MonoBehaviour
{
    public Vector3 Position;
    public List<Transform> Adjacents = new List<Transform>();
    public List<Transform> AllAdjacents = new List<Transform>();
    public Vct2 Realy { get { return new Vct2((int)Position.x * 2 + 1, (int)Position.z * 2 + 1); } }
    public Vector3 GlobalPosition { get { return transform.position; } }
}
