/*
 * One row of the rebinding list. It refreshes its label whenever the translator's text changes,
 * and it forwards clicks to InputChanger with its ID. It flips its highlight between red and white
 * on each SetKeyChange call.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputHelper : MonoBehaviour
{
    public Text Name;
    public Text Key;
    public GameObject KeyShow;
    public int ID;
    public Image KeyChange;
    bool LastKeyChange;
    public InputChanger Changer;
    public GameObject All;
    public Translator myTranslator;
    string LastText;
    void Update()
    {
        if (LastText != myTranslator.LastText) {
            LastText = myTranslator.LastText;
            Name.text = LastText;
        }
    }
    public void StartChange()
    {
        Changer.StartChange(ID);
    }
    public void SetKeyChange()
    {
        LastKeyChange = !LastKeyChange;
        if (LastKeyChange)
        {
            KeyChange.color = Color.red;
        }
        else
        {
            KeyChange.color = Color.white;
        }
    }
}
