/*
 * Holds a friend's name, online state and room; only derived types or the same assembly can set
 * them.
 */
using System;


public class FriendInfo
{
    public string Name
    {
        get;
        protected internal set;
    }


    public bool IsOnline
    {
        get;
        protected internal set;
    }
    
    public string Room
    {
        get;
        protected internal set;
    }


    /// <summary>
    /// A friend counts as in a room only when online with a non-empty room name.
    /// </summary>
    public bool IsInRoom
    {
        get
        {
            return IsOnline && !String.IsNullOrEmpty(this.Room);
        }
    }


    public override string ToString()
    {
        return string.Format("{0}\t is: {1}", Name, !IsOnline?"offline":IsInRoom?"playing":"on master");
    }
}
