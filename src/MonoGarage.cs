/*
 * Base for garage pages, with empty UpdatePage and TryBuy methods for subclasses to override.
 */
using UnityEngine;

public class MonoGarage : MonoBehaviour
{
    public virtual void UpdatePage() { }
    public virtual void TryBuy() { }
}
