/*
 * Shows the help panel until the player dismisses it. Close and OpenPage both set
 * Save.Data.HelpClosed, which DoStart reads.
 */
using UnityEngine;

public class HelpControl : MonoBehaviour
{
    public GameObject All;
    public string Link;
    public void DoStart()
    {
        All.SetActive(!Virtual.Save.Data.HelpClosed);
    }
    public void Close()
    {
        Virtual.Save.Data.HelpClosed = true;
        All.SetActive(false);
    }
    public void OpenPage()
    {
        Application.OpenURL(Link);
        Close();
    }
}
