/*
 * Holds the resource name, view ID, owning player ID and scene ID of a networked object; the
 * constructor copies its four arguments into public fields.
 */
using UnityEngine;

namespace AlmeDor.Network
{
    public class ViewInWait
    {
        public string ObjectName;
        public int ViewID;
        public ulong PlayerID;
        public ulong sceneID;
        public ViewInWait(string Resource, int ViewID, ulong PlayerID, ulong sceneID)
        {
            this.ObjectName = Resource;
            this.ViewID = ViewID;
            this.PlayerID = PlayerID;
            this.sceneID = sceneID;
        }
    }
}
