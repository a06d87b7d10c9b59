using UnityEngine;
using System.Collections;

public class CamShake : MonoBehaviour
{
    public Transform tr;
    // How long the object should shake for.
    public float duration = 0.5f;

    // Amplitude of the shake. A larger value shakes the camera harder.
    public float magnitude = 0.1f;

    void Start()
    {
        Virtual.Shake = this;
    }

    /// <summary>
    /// Restarts the shake from the beginning. Any shake already running, and every other coroutine
    /// on this object, is stopped first.
    /// </summary>
    public void PlayShake()
    {
        StopAllCoroutines();
        StartCoroutine("Shake");
    }

    Vector3 zero = Vector3.zero;
    IEnumerator Shake()
    {
        float elapsed = 0.0f;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;

            float percentComplete = elapsed / duration;
            // Full strength for the first 75% of the duration, then fades linearly to 0 at the
            // end.
            float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);

            // map value to [-1, 1]
            float x = Random.value * 2.0f - 1.0f;
            float y = Random.value * 2.0f - 1.0f;
            x *= magnitude * damper;
            y *= magnitude * damper;

            tr.localPosition = new Vector3(x, y, 0);

            yield return null;
        }

        // Resets to the rest position, since the final frame leaves a random offset.
        tr.localPosition = zero;
    }
}
