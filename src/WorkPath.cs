using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

/// <summary>
/// Shortest path search over the maze matrix (entries != 0 are open, 4-neighbour steps). The
/// result is the world points of the entries passed after the start, up to the goal; it is empty
/// when the goal is the start, unreachable, or the search was interrupted. The callback always runs.
/// </summary>
public class WorkPath
{
    int x, z, xEnemy, zEnemy, id, xSize, ySize;
    int[,] matrix;
    Action<Vector3[], int> callback;
    float Buffer;

    public WorkPath(int x, int z, int xEnemy, int zEnemy, int[,] matrix, Action<Vector3[], int> callback, int id, int xSize, int ySize)
    {
        this.x = x;
        this.z = z;
        this.xEnemy = xEnemy;
        this.zEnemy = zEnemy;
        this.matrix = matrix;
        this.callback = callback;
        this.id = id;
        this.xSize = xSize;
        this.ySize = ySize;
        Buffer = Virtual.Generator.Buffer;
    }

    public void Work()
    {
        List<Vector3> path = new List<Vector3>();
        try
        {
            // from[i, j] holds 1 + the index of the entry the search came from; 0 = not reached.
            int[,] from = new int[xSize, ySize];
            Queue<int> open = new Queue<int>();
            int start = x * ySize + z;
            from[x, z] = start + 1;
            open.Enqueue(start);
            while (open.Count > 0 && from[xEnemy, zEnemy] == 0)
            {
                Thread.Sleep(0); // lets an Interrupt end the search
                int cell = open.Dequeue();
                for (int dir = 0; dir < 4; dir++)
                {
                    int nx = cell / ySize + (dir == 0 ? 1 : dir == 1 ? -1 : 0);
                    int nz = cell % ySize + (dir == 2 ? 1 : dir == 3 ? -1 : 0);
                    if (nx >= 0 && nz >= 0 && nx < xSize && nz < ySize && matrix[nx, nz] != 0 && from[nx, nz] == 0)
                    {
                        from[nx, nz] = cell + 1;
                        open.Enqueue(nx * ySize + nz);
                    }
                }
            }
            if (from[xEnemy, zEnemy] != 0)
            {
                for (int cell = xEnemy * ySize + zEnemy; cell != start; cell = from[cell / ySize, cell % ySize] - 1)
                {
                    path.Insert(0, new Vector3((cell / ySize - 1) * Buffer / 2f, 0f, (cell % ySize - 1) * Buffer / 2f));
                }
            }
        }
        catch (ThreadInterruptedException)
        {
            path.Clear();
        }
        callback(path.ToArray(), id);
    }
}
