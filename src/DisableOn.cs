/*
 * Hides this object at start on each peer where the view's isMine equals MineState.
 */
using UnityEngine;

public class DisableOn : MonoBehaviour
{
    public PhotonView PView;
    public PhotonView View { get { return PView; } }
    public bool MineState;
    private void Start()
    {
        if (MineState == View.isMine)
        {
            gameObject.SetActive(false);
        }
    }
}
