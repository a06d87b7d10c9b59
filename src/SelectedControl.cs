/*
 * Drives the panel that describes the selected shop item and shows the player's coin count every
 * frame. SetActive fills the panel for items that may still be bought and SetActiveUpgrade fills
 * it for upgrades: name, price, required level and a single stat number. useHealth decides whether
 * the Health or the Damage label is shown beside Info. Prices turn yellow when affordable and red
 * when not, and required levels turn white when met and red when not.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectedControl : MonoBehaviour
{
    public GameObject All;
    public GameObject BuyKey;
    public GameObject UpgradeKey;
    public Text Name;
    public Text Coins;
    public Text Price;
    public Text Level;
    public Text Health;
    public Text Damage;
    public Text Info;
    SaveController Save;
    /// <summary>
    /// Any exception while reading the coins, for example a null Save or Data, yields 0 instead, so
    /// Update and the colour checks keep running.
    /// </summary>
    int Money
    {
        get
        {
            try
            {
                return Save.Data.Profile.Coins;
            }
            catch
            {
                return 0;
            }
        }
    }
    void Start()
    {
        Save = Virtual.Save;
    }
    void Update()
    {
        Coins.text = "" + Money;
    }
    /// <summary>
    /// With Active false, the panel and both stat labels are hidden and Info is cleared. An item
    /// not yet bought shows BuyKey with its price and level requirement; a bought item shows no key
    /// and blank price and level. Example: Price 100 with 80 coins gives a red price. The Price and
    /// Name parameters hide the fields, hence this.
    /// </summary>
    public void SetActive(bool Active, bool Buyed, int Price, string Name, int level, int needLvl, int infoHowMuch, bool useHealth)
    {
        if (Active)
        {
            if(useHealth == true)
        {
                Health.enabled = true;
                Damage.enabled = false;
            }
            else
            {
                Health.enabled = false;
                Damage.enabled = true;
            }
            Info.text = "" + infoHowMuch;
            BuyKey.SetActive(!Buyed);
            UpgradeKey.SetActive(false);
            this.All.SetActive(true);
            if (Buyed == false)
            {
                if (Money >= Price) this.Price.color = Color.yellow;
                else this.Price.color = Color.red;
                if (level >= needLvl) this.Level.color = Color.white;
                else this.Level.color = Color.red;
                Level.text = "" + needLvl;
                this.Price.text = "" + Price;
            }
            else
            {
                this.Price.text = "";
                this.Level.text = "";
            }
            this.Name.text = Name;
        }
        else
        {
            this.All.SetActive(false);
            Health.enabled = false;
            Damage.enabled = false;
            Info.text = "";
        }
    }
    /// <summary>
    /// While curLevel is below MaxLevel, the upgrade key is shown with price and level. At or above
    /// it, for example MaxLevel 3 and curLevel 3, both keys are hidden and price and level are
    /// blank, but the panel, name and stat stay visible.
    /// </summary>
    public void SetActiveUpgrade(int Price, string Name, int level, int needLvl, int MaxLevel, int curLevel, int infoHowMuch, bool useHealth)
    {
        if (MaxLevel > curLevel)
        {
            if (useHealth == true)
            {
                Health.enabled = true;
                Damage.enabled = false;
            }
            else
            {
                Health.enabled = false;
                Damage.enabled = true;
            }
            Info.text = "" + infoHowMuch;
            BuyKey.SetActive(false);
            UpgradeKey.SetActive(true);
            this.All.SetActive(true);
            if (Money >= Price) this.Price.color = Color.yellow;
            else this.Price.color = Color.red;
            if (level >= needLvl) this.Level.color = Color.white;
            else this.Level.color = Color.red;
            Level.text = "" + needLvl;
            this.Price.text = "" + Price;
            this.Name.text = Name;
        }
        else
        {
            BuyKey.SetActive(false);
            UpgradeKey.SetActive(false);
            this.All.SetActive(true);
            this.Price.text = "";
            this.Level.text = "";
            this.Name.text = Name;
            if (useHealth == true)
            {
                Health.enabled = true;
                Damage.enabled = false;
            }
            else
            {
                Health.enabled = false;
                Damage.enabled = true;
            }
            Info.text = "" + infoHowMuch;
        }
    }
}
