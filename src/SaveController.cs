using System;
using System.IO;
using ProtoBuf;
using UnityEngine;

/// <summary>
/// Holds the player's save (Data) and the base definitions of the tanks and weapons. One copy
/// survives scene loads, so the match scene sees what the menu changed; a later copy removes
/// itself. Data is loaded in Awake and written by SaveAll (and on quit).
/// </summary>
public class SaveController : MonoBehaviour
{
    public SaveData Data;
    public TankSave[] NullTanks;
    public SaveWeapon[] Weapons;
    string FilePath { get { return Path.Combine(Application.persistentDataPath, "save.dat"); } }
    void Awake()
    {
        if (Virtual.Save != null && Virtual.Save != this)
        {
            Destroy(this);
            return;
        }
        Virtual.Save = this;
        DontDestroyOnLoad(gameObject);
        Data = null;
        try
        {
            if (File.Exists(FilePath))
                using (FileStream file = File.OpenRead(FilePath))
                    Data = Serializer.Deserialize<SaveData>(file);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        if (Data == null || Data.CurTank == null)
        {
            Data = new SaveData();
            Data.CurTank = NullTanks[0].Copy();
            Data.CurTank.Weapons = Array.ConvertAll(Weapons, w => w.Copy());
            Data.CurTank.Weapons[0].isBuyed = true;
        }
        // Sprites and maximum levels are not saved: they come back from the definitions, one weapon
        // per entry of Weapons in the same order (a weapon missing from the save starts fresh).
        TankSave tank = Data.CurTank;
        tank.TankSprite = NullTanks[Data.CurTankID].TankSprite;
        tank.TankHeadSprite = NullTanks[Data.CurTankID].TankHeadSprite;
        SaveWeapon[] weapons = new SaveWeapon[Weapons.Length];
        for (int i = 0; i < Weapons.Length; i++)
        {
            weapons[i] = Array.Find(tank.Weapons ?? new SaveWeapon[0], w => w.Type == Weapons[i].Type) ?? Weapons[i].Copy();
            weapons[i].WeaponSprite = Weapons[i].WeaponSprite;
            weapons[i].NotUsedSprite = Weapons[i].NotUsedSprite;
            weapons[i].MaxLevel = Weapons[i].MaxLevel;
        }
        tank.Weapons = weapons;
    }
    void OnApplicationQuit()
    {
        SaveAll();
    }
    public void SaveAll()
    {
        using (FileStream file = File.Create(FilePath))
            Serializer.Serialize(file, Data);
    }
}

[Serializable]
[ProtoContract]
public class SaveData
{
    [ProtoMember(1)]
    public ProfileSave Profile = new ProfileSave();
    [ProtoMember(2)]
    public int CurTankID;
    [ProtoMember(3)]
    public TankSave CurTank;
    [ProtoMember(4)]
    public InputList Input;
    [ProtoMember(5)]
    public int GiftDay;
    [ProtoMember(6)]
    public string lastGiftTime;
    [ProtoMember(7)]
    public bool hasTime;
    [ProtoMember(8)]
    public bool HelpClosed;
    [ProtoMember(9)]
    public bool CameraLock;
    [ProtoMember(10)]
    public bool EnableNick;
    [ProtoMember(11)]
    public bool AdDisable;
    /// <summary>
    /// lastGiftTime as written by DayGift (DateTime.ToString()); MinValue when empty or unreadable.
    /// </summary>
    public DateTime LastGiftTime
    {
        get
        {
            DateTime time;
            return DateTime.TryParse(lastGiftTime, out time) ? time : DateTime.MinValue;
        }
    }
}

[Serializable]
[ProtoContract]
public class ProfileSave
{
    [ProtoMember(1)]
    public int Coins;
    [ProtoMember(2)]
    public int Level;
    [ProtoMember(3)]
    public float Progress;
    [ProtoMember(4)]
    public int Kills;
    [ProtoMember(5)]
    public int Deaths;
    [ProtoMember(6)]
    public int Wins;
    [ProtoMember(7)]
    public int Fires;
}

[Serializable]
[ProtoContract]
public class TankSave
{
    [ProtoMember(1)]
    public string Name;
    [ProtoMember(2)]
    public int Health;
    public Sprite TankSprite;
    public Sprite TankHeadSprite;
    [ProtoMember(3)]
    public color TankColor;
    [ProtoMember(4)]
    public color WeaponColor;
    [ProtoMember(5)]
    public SaveWeapon[] Weapons;
    [ProtoMember(6)]
    public int CurWeaponID;
    public SaveWeapon CurWeapon { get { return Weapons[CurWeaponID]; } }
    public WeaponType CurWeaponType { get { return CurWeapon.Type; } }
    public TankSave Copy()
    {
        TankSave copy = (TankSave)MemberwiseClone();
        copy.TankColor = new color(TankColor);
        copy.WeaponColor = new color(WeaponColor);
        return copy;
    }
}

[Serializable]
[ProtoContract]
public class SaveWeapon
{
    [ProtoMember(1)]
    public WeaponType Type;
    public Sprite WeaponSprite;
    public Sprite NotUsedSprite;
    [ProtoMember(2)]
    public int Level;
    [ProtoMember(3)]
    public bool isBuyed;
    public int MaxLevel;
    public SaveWeapon Copy()
    {
        return (SaveWeapon)MemberwiseClone();
    }
}
