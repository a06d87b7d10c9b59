/*
 * Holds references to a transform and its TankController.
 */
using UnityEngine;

public class ThePlayer : MonoBehaviour
{
    public Transform tr;
    public TankController Tank;
}
