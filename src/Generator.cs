using UnityEngine;

/// <summary>
/// Builds a maze on a grid twice the size in each direction. Even indices are cells and odd indices
/// the joints between them. a marks where a cube goes; avalible marks even cells that walls have
/// not reached yet.
/// </summary>
public class Generator : MonoBehaviour {

    public GameObject Cube;
    public int Width;
    public int High;

    bool[][] avalible;
    int[] ways;
    bool[][] a;
    int[][] choise;
    int a_Start = 1;

    /// <summary>
    /// Counts neighbours two steps away (the next even cell) that are still available and inside
    /// the grid. The result is 0 to 4.
    /// </summary>
    void setWays(int index, int x, int y)
    {
        int ans = 0;
        if (x > 1 && avalible[x - 2][y])
        {
            ans++;
        }
        if (y > 1 && avalible[x][y - 2])
        {
            ans++;
        }
        if (x < High * 2 - 2 && avalible[x + 2][y])
        {
            ans++;
        }
        if (y < Width * 2 - 2 && avalible[x][y + 2])
        {
            ans++;
        }
        ways[index] = ans;
    }
    /// <summary>
    /// Quicksort on ways, ascending. Each choise pair is swapped with it, so every point keeps its
    /// own count.
    /// </summary>
    void sort(int l, int r)
    {
        int i = l;
        int j = r;
        int temp;
        int v = ways[(l + r) / 2];
        while (i < j)
        {
            while (ways[i] < v)
            {
                i++;
            }
            while (ways[j] > v)
            {
                j--;
            }
            if (i <= j)
            {
                temp = ways[j];
                ways[j] = ways[i];
                ways[i] = temp;

                temp = choise[j][0];
                choise[j][0] = choise[i][0];
                choise[i][0] = temp;

                temp = choise[j][1];
                choise[j][1] = choise[i][1];
                choise[i][1] = temp;
                i++;
                j--;
            }
        }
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
    /// Recounts free neighbours for the first n growth points. a_Start counts those with none;
    /// after sorting they sit first, so every index from a_Start up has at least one way out.
    /// </summary>
    void doGoodWays(int n)
    {
        a_Start = 0;
        for (int i = 0; i < n; i++)
        {
            setWays(i,choise[i][0], choise[i][1]);
            if(ways[i] == 0)
            {
                a_Start++;
            }
        }
        sort(0, n - 1);

    }
    void Start()
    {
        // choise and ways hold up to Width*High*4 positions, one per cell of the doubled grid.
        avalible = new bool[High * 2][];
        a = new bool[High * 2][];
        ways = new int [Width * High * 4];
        choise = new int[Width * High * 4][];
        for (int i = 0; i < High*2; i++)
            avalible[i] = new bool[Width*2];
        for (int i = 0; i < High * 2; i++)
            a[i] = new bool[Width * 2];
        for (int i = 0; i < Width * High * 4; i++)
            choise[i] = new int[2];
        int k = 0;
        for(int i = 0;i < High*2; i++)
        {
            for(int j = 0; j < Width*2; j++)
            {
                avalible[i][j] = true;
                a[i][j] = false;
            }
        }

        // Seeds the border as walls: top and bottom rows, then left and right columns. Each step
        // marks an even cell and the joint after it, and records the cell as a growth point. For
        // example, Width 3 gives i = 0 and 2, so 4 entries from this loop.
        for (int i = 0;i < Width*2-2; i+=2)
        {
            a[0][i] = true;
            a[0][i+1] = true;
            avalible[0][i] = false;
            choise[k][0] = 0;
            choise[k][1] = i;
            k++;
            a[High*2-2][i] = true;
            a[High*2-2][i+1] = true;
            avalible[High*2-2][i] = false;
            choise[k][0] = High * 2 - 2;
            choise[k][1] = i;
            k++;
        }

        for (int i = 0;i < High*2-2; i+=2)
        {
            a[i][0] = true;
            a[i+1][0] = true;
            avalible[i][0] = false;
            choise[k][0] = i;
            choise[k][1] = 0;
            k++;
            a[i][Width*2-2] = true;
            a[i+1][Width*2-2] = true;
            avalible[i][Width*2-2] = false;
            choise[k][0] = i;
            choise[k][1] = Width * 2 - 2;
            k++;
        }
        // Neither loop reaches the bottom-right corner.
        a[High*2-2][Width*2-2] = true;
        avalible[High*2-2][Width*2-2] = false;
        while (true)
        {
            // Stops once no more than about six growth points can still grow.
            if (a_Start >= k - 6)
            {
                break;
            }
            doGoodWays(k);
            // Reseeding with 0 every pass makes the maze the same for a given Width and High.
            Random.InitState(0);
            int bestWay = Random.Range(a_Start, k);
            Debug.Log(bestWay+" start "+ a_Start+" "+k);
            bool f = true;
            // Retries random directions until one hits an available cell. The pick is at or above
            // a_Start, so one such direction exists and the loop ends.
            while (f)
            {
                int ans = Random.Range(0, 4);
                Debug.Log(bestWay+" "+choise[bestWay][0]);
                // Directions: 0 moves two rows down in index, 1 two columns down, 2 two columns
                // up, 3 two rows up. The joint passed over also gets a cube.
                if (ans == 0)
                {
                    if (choise[bestWay][0] > 1 && avalible[choise[bestWay][0] - 2][choise[bestWay][1]])
                    {
                        f = false;
                        avalible[choise[bestWay][0] - 2][choise[bestWay][1]] = false;
                        a[choise[bestWay][0] - 1][choise[bestWay][1]] = true;
                        a[choise[bestWay][0] - 2][choise[bestWay][1]] = true;
                        choise[k][0] = choise[bestWay][0] - 2;
                        choise[k][1] = choise[bestWay][1];
                        k++;
                    }
                }
                else if (ans == 1)
                {
                    if (choise[bestWay][1] > 1 && avalible[choise[bestWay][0]][choise[bestWay][1] - 2])
                    {
                        f = false;
                        avalible[choise[bestWay][0]][choise[bestWay][1] - 2] = false;
                        a[choise[bestWay][0]][choise[bestWay][1] - 1] = true;
                        a[choise[bestWay][0]][choise[bestWay][1] - 2] = true;
                        choise[k][0] = choise[bestWay][0];
                        choise[k][1] = choise[bestWay][1] - 2;
                        k++;
                    }
                }
                else if (ans == 2)
                {
                    if (choise[bestWay][1] < Width * 2 - 2 && avalible[choise[bestWay][0]][choise[bestWay][1] + 2])
                    {
                        f = false;
                        avalible[choise[bestWay][0]][choise[bestWay][1] + 2] = false;
                        a[choise[bestWay][0]][choise[bestWay][1] + 1] = true;
                        a[choise[bestWay][0]][choise[bestWay][1] + 2] = true;

                        choise[k][0] = choise[bestWay][0];
                        choise[k][1] = choise[bestWay][1] + 2;
                        k++;

                    }



                }
                else if (ans == 3)
                {
                    if (choise[bestWay][0] < High * 2 - 2 && avalible[choise[bestWay][0] + 2][choise[bestWay][1]])
                    {
                        f = false;
                        avalible[choise[bestWay][0] + 2][choise[bestWay][1]] = false;
                        a[choise[bestWay][0] + 1][choise[bestWay][1]] = true;
                        a[choise[bestWay][0] + 2][choise[bestWay][1]] = true;

                        choise[k][0] = choise[bestWay][0] + 2;
                        choise[k][1] = choise[bestWay][1];
                        k++;
                    }

                }
            }
        }


        for(int i = 0;i < High * 2; i++)
        {
            for (int j = 0; j < Width * 2; j++)
            {
                if(a[i][j] == true)
                {
                    // Row becomes x and column becomes y, one world unit per grid cell.
                    Vector3 pos = new Vector3(i, j);
                    Instantiate(Cube, pos, Quaternion.identity);
                }
            }
        }
    }

}
