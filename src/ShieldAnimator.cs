using UnityEngine;

public class ShieldAnimator : MonoBehaviour
{
    public int ShieldHealth;
    /// <summary>
    /// Invoked by name when the tank's addon becomes "Shield".
    /// </summary>
    public void UpdateAddon()
    {
        ShieldHealth = 100;
    }
}
