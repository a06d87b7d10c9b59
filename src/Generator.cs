/*
 * Grows maze walls from the outer border inward on the doubled grid, then places one Cube at every
 * marked position when the scene starts. Start claims the border and lists its even cells as
 * growth points. It then repeats a loop: doGoodWays recounts free neighbours through setWays and
 * sorts the points so the stuck ones come first. A point past them is picked at random and its
 * wall is extended two steps in a random free direction, marking the joint and the new cell and
 * appending that cell as a point. Every step starts from an existing wall cell, so all walls stay
 * joined to the border.
 */
using UnityEngine;

/// <summary>
/// Builds a maze on a grid twice the size in each direction. Even indices are cells and odd indices
/// the joints between them. hasCube marks where a cube goes; available marks even cells that walls have
/// not reached yet.
/// </summary>
public class Generator : MonoBehaviour {

    /// <summary>
    /// Prefab instantiated once for every position where hasCube is true.
    /// </summary>
    public GameObject Cube;
    /// <summary>
    /// Width counts cells along the second index and High along the first; every array is High*2 by
    /// Width*2.
    /// </summary>
    public int Width;
    public int High;

    /// <summary>
    /// Indexed [x][y]; only even positions are ever read or cleared.
    /// </summary>
    bool[][] available;
    /// <summary>
    /// Parallel to points: ways[k] is the free-neighbour count of points[k], set by setWays and
    /// reordered together by sort.
    /// </summary>
    int[] ways;
    bool[][] hasCube;
    /// <summary>
    /// Growth points as {x, y} pairs; only the first pointCount entries in Start are in use.
    /// </summary>
    int[][] points;
    /// <summary>
    /// Starts at 1 so the first loop check in Start has a value before doGoodWays has run.
    /// </summary>
    int stuckCount = 1;

    /// <summary>
    /// Counts how many of the four cells two steps away are still available and stores the count in
    /// ways[index]. The guards keep every lookup inside the grid: x &gt; 1 allows x-2 ≥ 0, and x
    /// &lt; High*2-2 keeps x+2 at most High*2-2, the last even row. Example: on a 3×3 maze after
    /// the border is claimed, point (0, 2) sees (0,0) and (0,4) taken and x-2 out of range, and
    /// only (2,2) free, so it gets 1.
    /// </summary>
    void setWays(int index, int x, int y)
    {
        int count = 0;
        if (x > 1 && available[x - 2][y])
        {
            count++;
        }
        if (y > 1 && available[x][y - 2])
        {
            count++;
        }
        if (x < High * 2 - 2 && available[x + 2][y])
        {
            count++;
        }
        if (y < Width * 2 - 2 && available[x][y + 2])
        {
            count++;
        }
        ways[index] = count;
    }
    /// <summary>
    /// Quicksort on ways, ascending. Each pair in points is swapped with it, so every point keeps its
    /// own count.
    /// </summary>
    void sort(int l, int r)
    {
        int i = l;
        int j = r;
        int temp;
        // The pivot is a value taken from the middle, not a position, so it stays valid while
        // swaps move entries around.
        int pivot = ways[(l + r) / 2];
        while (i < j)
        {
            while (ways[i] < pivot)
            {
                i++;
            }
            while (ways[j] > pivot)
            {
                j--;
            }
            // Values equal to the pivot are swapped too, which moves i and j past runs of equal
            // counts; the many equal small counts here make that common.
            if (i <= j)
            {
                temp = ways[j];
                ways[j] = ways[i];
                ways[i] = temp;

                temp = points[j][0];
                points[j][0] = points[i][0];
                points[i][0] = temp;

                temp = points[j][1];
                points[j][1] = points[i][1];
                points[i][1] = temp;
                i++;
                j--;
            }
        }
        // After the pass, i..r holds values at or above the pivot and l..j holds values at or
        // below it, so each side is sorted separately.
        if (i < r)
        {
            sort(i, r);
        }
        if (l < j)
        {
            sort(l, j);
        }
    }
    /// <summary>
    /// Recounts free neighbours for the first n growth points. stuckCount counts those with none;
    /// after sorting they sit first, so every index from stuckCount up has at least one way out.
    /// </summary>
    void doGoodWays(int n)
    {
        stuckCount = 0;
        for (int i = 0; i < n; i++)
        {
            // Every count is recomputed, not only the picked point's, because a newly claimed cell
            // can close off neighbours of any earlier point.
            setWays(i,points[i][0], points[i][1]);
            if(ways[i] == 0)
            {
                stuckCount++;
            }
        }
        sort(0, n - 1);

    }
    void Start()
    {
        // points and ways hold up to Width*High*4 positions, one per cell of the doubled grid.
        available = new bool[High * 2][];
        hasCube = new bool[High * 2][];
        ways = new int [Width * High * 4];
        points = new int[Width * High * 4][];
        for (int i = 0; i < High*2; i++)
            available[i] = new bool[Width*2];
        for (int i = 0; i < High * 2; i++)
            hasCube[i] = new bool[Width * 2];
        for (int i = 0; i < Width * High * 4; i++)
            points[i] = new int[2];
        int pointCount = 0;
        // Each available flag is set to true explicitly, since new bool arrays start false; the
        // border loops below then claim their cells.
        for(int i = 0;i < High*2; i++)
        {
            for(int j = 0; j < Width*2; j++)
            {
                available[i][j] = true;
                hasCube[i][j] = false;
            }
        }

        // Top and bottom rows: each step claims an even cell and the joint after it, and records
        // the cell as a growth point. The loop stops before Width*2-2, so the last column is left
        // to the side loop. Example: Width 3 gives i = 0 and 2, marking columns 0 to 3 on rows 0
        // and High*2-2.
        for (int i = 0;i < Width*2-2; i+=2)
        {
            hasCube[0][i] = true;
            hasCube[0][i+1] = true;
            available[0][i] = false;
            points[pointCount][0] = 0;
            points[pointCount][1] = i;
            pointCount++;
            hasCube[High*2-2][i] = true;
            hasCube[High*2-2][i+1] = true;
            available[High*2-2][i] = false;
            points[pointCount][0] = High * 2 - 2;
            points[pointCount][1] = i;
            pointCount++;
        }

        // Left and right columns for rows 0 to High*2-3, so (0, Width*2-2) comes from here and
        // (0,0) is listed a second time. After both loops there are 2(Width-1) + 2(High-1) points,
        // e.g. 8 for a 3×3 maze.
        for (int i = 0;i < High*2-2; i+=2)
        {
            hasCube[i][0] = true;
            hasCube[i+1][0] = true;
            available[i][0] = false;
            points[pointCount][0] = i;
            points[pointCount][1] = 0;
            pointCount++;
            hasCube[i][Width*2-2] = true;
            hasCube[i+1][Width*2-2] = true;
            available[i][Width*2-2] = false;
            points[pointCount][0] = i;
            points[pointCount][1] = Width * 2 - 2;
            pointCount++;
        }
        // Neither loop reaches the bottom-right corner.
        hasCube[High*2-2][Width*2-2] = true;
        available[High*2-2][Width*2-2] = false;
        // Each pass grows one wall segment. The loop ends once stuckCount, as last computed, is at
        // least pointCount - 6. On the first pass stuckCount is still 1, so a 3×3 maze with 8
        // points runs at least one pass.
        while (true)
        {
            if (stuckCount >= pointCount - 6)
            {
                break;
            }
            doGoodWays(pointCount);
            // Reseeding with 0 on every pass makes the draws depend only on stuckCount and
            // pointCount, so a given Width and High always give the same maze.
            Random.InitState(0);
            // Integer Random.Range leaves out the upper bound, so pick falls in
            // stuckCount..pointCount-1, among the sorted points with at least one free neighbour.
            int pick = Random.Range(stuckCount, pointCount);
            Debug.Log(pick+" start "+ stuckCount+" "+pointCount);
            bool searching = true;
            // Retries random directions until one hits an available cell. The pick is at or above
            // stuckCount, so one such direction exists and the loop ends.
            while (searching)
            {
                // Direction 0 lowers x by 2, 1 lowers y, 2 raises y and 3 raises x. On success,
                // the target cell is made unavailable, cubes are set on the joint and the cell,
                // and the cell is appended as a new growth point.
                int direction = Random.Range(0, 4);
                Debug.Log(pick+" "+points[pick][0]);
                if (direction == 0)
                {
                    if (points[pick][0] > 1 && available[points[pick][0] - 2][points[pick][1]])
                    {
                        searching = false;
                        available[points[pick][0] - 2][points[pick][1]] = false;
                        hasCube[points[pick][0] - 1][points[pick][1]] = true;
                        hasCube[points[pick][0] - 2][points[pick][1]] = true;
                        points[pointCount][0] = points[pick][0] - 2;
                        points[pointCount][1] = points[pick][1];
                        pointCount++;
                    }
                }
                else if (direction == 1)
                {
                    if (points[pick][1] > 1 && available[points[pick][0]][points[pick][1] - 2])
                    {
                        searching = false;
                        available[points[pick][0]][points[pick][1] - 2] = false;
                        hasCube[points[pick][0]][points[pick][1] - 1] = true;
                        hasCube[points[pick][0]][points[pick][1] - 2] = true;
                        points[pointCount][0] = points[pick][0];
                        points[pointCount][1] = points[pick][1] - 2;
                        pointCount++;
                    }
                }
                else if (direction == 2)
                {
                    if (points[pick][1] < Width * 2 - 2 && available[points[pick][0]][points[pick][1] + 2])
                    {
                        searching = false;
                        available[points[pick][0]][points[pick][1] + 2] = false;
                        hasCube[points[pick][0]][points[pick][1] + 1] = true;
                        hasCube[points[pick][0]][points[pick][1] + 2] = true;

                        points[pointCount][0] = points[pick][0];
                        points[pointCount][1] = points[pick][1] + 2;
                        pointCount++;

                    }



                }
                else if (direction == 3)
                {
                    if (points[pick][0] < High * 2 - 2 && available[points[pick][0] + 2][points[pick][1]])
                    {
                        searching = false;
                        available[points[pick][0] + 2][points[pick][1]] = false;
                        hasCube[points[pick][0] + 1][points[pick][1]] = true;
                        hasCube[points[pick][0] + 2][points[pick][1]] = true;

                        points[pointCount][0] = points[pick][0] + 2;
                        points[pointCount][1] = points[pick][1];
                        pointCount++;
                    }

                }
            }
        }


        // The first index becomes world x and the second world y, one unit per grid position, so
        // joints fill the gaps between cells.
        for(int i = 0;i < High * 2; i++)
        {
            for (int j = 0; j < Width * 2; j++)
            {
                if(hasCube[i][j] == true)
                {
                    Instantiate(Cube, new Vector3(i, j), Quaternion.identity);
                }
            }
        }
    }

}
