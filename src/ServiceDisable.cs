/*
 * Holds one inspector flag, DisableOnPC, with an empty Awake.
 */
using UnityEngine;

public class ServiceDisable : MonoBehaviour
{
    public bool DisableOnPC;
    void Awake()
    {
    }
}
