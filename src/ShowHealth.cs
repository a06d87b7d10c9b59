/*
 * A HUD that copies a TankController's Health and a ShieldAnimator's shield into sliders and texts
 * every frame. Maximum health comes from the NullTanks entry of the saved current tank ID. The
 * shield group is shown only while the shield is above zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowHealth : MonoBehaviour
{
    public Slider Shield;
    public Text ShieldText;
    public Text ShieldValue;
    public GameObject ShieldAll;
    public Slider Health;
    public Text HealthText;
    public Text HealthValue;
    public TankController Tank;
    public ShieldAnimator ShieldInfo;
    int maxHP;
    // Start is called before the first frame update
    void Start()
    {
        maxHP = Virtual.Save.NullTanks[Virtual.Save.Data.CurTankID].Health;
        Health.maxValue = maxHP;
        // Health is a float, so the division is not truncated. For example, 75 of 150 gives
        // 0.5*100, which shows "50%".
        HealthText.text = (int)(Tank.Health/maxHP*100)+"%";
        HealthValue.text = Tank.Health.ToString();
        // The slider starts full at maxHP, and Update sets the real health on the next frame.
        Health.value = maxHP;
        // The shield scale is fixed at 100, and its raw value is shown with a percent sign.
        Shield.maxValue = 100;
        if(ShieldInfo.ShieldHealth > 0)
        {
            ShieldAll.SetActive(true);
            ShieldText.text = ShieldInfo.ShieldHealth + "%";
            ShieldValue.text = ShieldInfo.ShieldHealth.ToString(); 
        }else
        {
            ShieldAll.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        HealthText.text = (int)(Tank.Health/maxHP*100)+"%";
        HealthValue.text = Tank.Health.ToString();
        Health.value = Tank.Health;
        if(ShieldInfo.ShieldHealth > 0)
        {
            // The activeSelf checks avoid calling SetActive every frame when the state has not
            // changed.
            if(!ShieldAll.activeSelf)
            {
                ShieldAll.SetActive(true);
            }
            ShieldText.text = ShieldInfo.ShieldHealth+ "%";
            ShieldValue.text = ShieldInfo.ShieldHealth.ToString();   
            Shield.value = ShieldInfo.ShieldHealth;
        }
        else
        {
            if(ShieldAll.activeSelf)
            {
                ShieldAll.SetActive(false);
            }
        }
    }
}
