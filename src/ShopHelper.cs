/*
 * One shop row that forwards its item index to ShopMain.Buy.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopHelper : MonoBehaviour
{
    public int MyID;
    public ShopMain Shop;
    public Text Name;
    public Image Icon;
    public void Buy()
    {
        Shop.Buy(MyID);
    }
}
