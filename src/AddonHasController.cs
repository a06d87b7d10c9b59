/*
 * Empty MonoBehaviour whose Start and Update do nothing each frame.
 */
using UnityEngine;

public class AddonHasController : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
