/*
 * A serializable, mutable pair of integer x and y values that is copied on assignment because it
 * is a struct.
 */
using System;


[Serializable]
public struct Vct2
{
    public int x;
    public int y;
    public Vct2(int x,int y)
    {
        this.x = x;
        this.y = y;
    }
}
