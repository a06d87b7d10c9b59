using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One weapon of the garage list.
/// </summary>
[Serializable]
public class WeaponInGarage
{
    public WeaponType Type;
    public int Price;
    public Sprite sprite;
    public Translator GunNAME;
    public int NeedLevel;
    public int Damage;
    /// <summary>What buying costs or, once bought, what the next upgrade costs: half the price plus 100.</summary>
    public int NextPrice(bool bought) { return bought ? Price / 2 + 100 : Price; }
}

/// <summary>
/// Garage weapon page: one WeaponTank card per entry of Weapons, cloned from the (inactive) Card
/// template. Selecting a bought weapon makes it the tank's weapon; TryBuy buys the selected one, or
/// upgrades it for Price/2+100 while its Level is below MaxLevel, and saves.
/// </summary>
public class ChangeWeapon : MonoGarage
{
    public int Selected;
    public WeaponInGarage[] Weapons;
    public GameObject Card;
    public Transform Parent;
    public SelectedControl Control;
    List<WeaponTank> Cards = new List<WeaponTank>();
    SaveController Save;
    void Start()
    {
        Save = Virtual.Save;
        for (int i = 0; i < Weapons.Length; i++)
        {
            GameObject go = Instantiate(Card);
            Transform tr = go.transform;
            tr.SetParent(Parent);
            tr.localPosition = Vector3.zero;
            tr.localRotation = Quaternion.identity;
            tr.localScale = Vector3.one;
            WeaponTank card = go.GetComponent<WeaponTank>();
            card.Controller = this;
            if (Weapons[i].Type == Save.Data.CurTank.CurWeaponType)
                Selected = i;
            card.SetInfo(Weapons[i], i, Selected);
            Cards.Add(card);
            go.SetActive(true);
        }
        // After SelectedControl.Start has its save, so the panel's price colour uses the coins.
        Invoke("UpdatePage", 0f);
    }
    SaveWeapon SelectedWeapon { get { return Save.Data.CurTank.Weapons[Cards[Selected].GlobalID]; } }
    public void Select(int id)
    {
        Selected = id;
        if (SelectedWeapon.isBuyed)
            Save.Data.CurTank.CurWeaponID = Cards[id].GlobalID;
        UpdatePage();
    }
    public override void UpdatePage()
    {
        foreach (WeaponTank card in Cards)
            card.UpdateWeapon(Selected);
        WeaponInGarage info = Weapons[Selected];
        SaveWeapon weapon = SelectedWeapon;
        int level = Save.Data.Profile.Level;
        if (weapon.isBuyed)
            Control.SetActiveUpgrade(info.NextPrice(true), info.GunNAME.LastText, level, info.NeedLevel, weapon.MaxLevel, weapon.Level + 1, info.Damage, false);
        else
            Control.SetActive(true, false, info.Price, info.GunNAME.LastText, level, info.NeedLevel, info.Damage, false);
    }
    public override void TryBuy()
    {
        WeaponInGarage info = Weapons[Selected];
        SaveWeapon weapon = SelectedWeapon;
        ProfileSave profile = Save.Data.Profile;
        int price = info.NextPrice(weapon.isBuyed);
        if (profile.Coins < price || profile.Level < info.NeedLevel || weapon.isBuyed && weapon.Level + 1 >= weapon.MaxLevel)
            return;
        profile.Coins -= price;
        if (weapon.isBuyed)
        {
            weapon.Level++;
        }
        else
        {
            weapon.isBuyed = true;
            Save.Data.CurTank.CurWeaponID = Cards[Selected].GlobalID;
        }
        Save.SaveAll();
        UpdatePage();
    }
}
