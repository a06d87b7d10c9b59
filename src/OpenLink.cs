/*
 * Opens the LINK string through Application.OpenURL when Use is called.
 */
using UnityEngine;

public class OpenLink : MonoBehaviour
{
    public string LINK;
    public void Use()
    {
        Application.OpenURL(LINK);
    }
}
