using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A text in the player's language; LastText is the text it shows.
/// </summary>
public class Translator : MonoBehaviour
{
    public string LastText;
    void Start()
    {
        Text text = GetComponent<Text>();
        if (text != null)
            text.text = LastText;
    }
}
