/*
 * Spins the rotate transform by Rotate degrees per second on each axis, accumulating the Euler
 * angles.
 */
using UnityEngine;

public class Rotator : MonoBehaviour {
    public Vector3 Rotate;
    private Vector3 Rotated;
    public Transform rotate;
	void Update () {
        Rotated += Rotate * Time.deltaTime;
        rotate.localRotation = Quaternion.Euler(Rotated);
    }
}
