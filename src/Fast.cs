/*
 * Copies each weapon's Clips from From to To once, including in the editor, then sets Do to block
 * repeat copies.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[ExecuteInEditMode]
public class Fast : MonoBehaviour
{
    public Gun_All From, To;
    public bool Do;
    void Update()
    {
        if (!Do)
        {
            if (From && To)
            {
                // Indexes To by From's length, so To must have at least as many weapons.
                for (int i = 0; i < From.Weapons.Length; i++)
                {
                    To.Weapons[i].Clips = From.Weapons[i].Clips;
                }
                Do = true;
            }
        }
    }
}
