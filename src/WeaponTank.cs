/*
 * Fills one garage row for a weapon: its name, price, level pips and a highlight when it is the
 * selected row. SetInfo takes the row's position in the list as id and looks up GlobalID, the
 * weapon's index in Save.Weapons, which selects the current tank's saved data for that weapon.
 * AutoUpdate then refreshes the row every 2 seconds, and Select passes id back to the controller.
 */
using UnityEngine;
using UnityEngine.UI;
public class WeaponTank : MonoBehaviour
{
    public ChangeWeapon Controller;
    int id;
    public int GlobalID;
    public bool isSelected;
    public bool isBuyed;
    public Color Normal;
    public Color Selected;
    public Text Name;
    public Text Price;
    public Image Image;
    public Image Weapon;
    public WeaponInGarage MyWeapon;
    SaveController Save;
    public Color Yellow = Color.yellow;
    public Color Black = Color.black;
    public Image[] Levels;
    /// <summary>
    /// The saved Level counts from zero, so a saved Level of 1 lights two pips.
    /// </summary>
    public int TheLevel
    {
        get
        {
            return Save.Data.CurTank.Weapons[GlobalID].Level + 1;
        }
    }
    public int MaxLevel
    {
        get
        {
            return Save.NullTanks[Save.Data.CurTankID].Weapons[GlobalID].MaxLevel;
        }
    }
    int Money
    {
        get
        {
            return Save.Data.Profile.Coins;
        }
    }
    void Start()
    {
        Save = Virtual.Save;
        InvokeRepeating("AutoUpdate", 0f, 2f);
    }
    /// <summary>
    /// Save is set again here so the row works even when SetInfo runs before Start. GlobalID
    /// becomes the first Save.Weapons entry with the same Type; if none matches, it keeps its
    /// previous value.
    /// </summary>
    public void SetInfo(WeaponInGarage weapon, int MyId, int selectedID)
    {
        Save = Virtual.Save;
        id = MyId;
        for(int i = 0; i < Save.Weapons.Length; i++)
        {
            if(Save.Weapons[i].Type == weapon.Type)
            {
                GlobalID = i;
                break;
            }
        }
        MyWeapon = weapon;
        this.Weapon.sprite = MyWeapon.sprite;
        UpdateWeapon(selectedID);
    }
    void AutoUpdate()
    {
        this.Name.text = MyWeapon.GunNAME.LastText;
        UpdateWeapon(Controller.Selected);
    }
    public void UpdateWeapon(int selectID)
    {
        if(Save.Data.CurTank.CurWeaponType == MyWeapon.Type)
        {
            isSelected = true;
        }
        if (selectID == id)
        {
            isSelected = true;
            this.Image.color = this.Selected;
        }
        else
        {
            isSelected = false;
            this.Image.color = this.Normal;
        }
        isBuyed = Save.Data.CurTank.Weapons[GlobalID].isBuyed;
        if (isBuyed == true)
        {
            int theLevel = TheLevel;
            // With every pip lit there is no next step, so the price is cleared. Example: with 5
            // pips and a saved Level of 2, theLevel is 3, so pips 0 to 2 are yellow, 3 and 4 are
            // black, and NextPrice(true) is shown.
            if (theLevel == this.Levels.Length)
            {
                Price.text = "";
            }
            else
            {
            this.Price.text = "" + MyWeapon.NextPrice(true);
            }
            for (int i = 0; i < this.Levels.Length; i++)
            {
                Levels[i].enabled = true;
                if (i < theLevel)
                {
                    Levels[i].color = Yellow;
                }
                else
                {
                    Levels[i].color = Black;
                }
            }
        }
        else
        {
            // An unbought weapon shows its purchase price and hides every pip.
            this.Price.text = "" + MyWeapon.Price;
            for(int i = 0; i < this.Levels.Length; i++)
            {
                if(Levels[i].enabled == true)
                {
                    Levels[i].enabled = false;
                }
            }
        }
        // The price colour compares the coins with NextPrice(isBuyed), yellow when affordable.
        if (Money >= MyWeapon.NextPrice(isBuyed)) this.Price.color = Color.yellow;
        else this.Price.color = Color.red;
    }
    public void Select()
    {
        // Passes the list position id, not GlobalID.
        Controller.Select(id);
    }
}
