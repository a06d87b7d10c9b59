/*
 * Mirrors the current tank from the save into three images: the hull sprite and colour, plus the
 * head and weapon sprites, both tinted with the weapon colour. Update repeats the copy from Start
 * every frame, so a change to Save.Data.CurTank shows at once.
 */
using UnityEngine;
using UnityEngine.UI;
public class ShowCurrentTankColor : MonoBehaviour
{
    public Image Tank;
    public Image Head;
    public Image Weapon;
    SaveController Save;
    void Start()
    {
        Save = Virtual.Save;
        TankSave tank = Save.Data.CurTank;
        Head.sprite = tank.TankHeadSprite;
        Head.color = tank.WeaponColor;
        Tank.sprite = tank.TankSprite;
        Tank.color = tank.TankColor;
        Weapon.sprite = tank.CurWeapon.WeaponSprite;
        Weapon.color = tank.WeaponColor;
    }
    void Update()
    {
        TankSave tank = Save.Data.CurTank;
        Head.sprite = tank.TankHeadSprite;
        Head.color = tank.WeaponColor;
        Tank.sprite = tank.TankSprite;
        Tank.color = tank.TankColor;
        Weapon.sprite = tank.CurWeapon.WeaponSprite;
        Weapon.color = tank.WeaponColor;
    }
}
