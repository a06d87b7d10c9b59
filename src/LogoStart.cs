/*
 * Fades a logo Image, and an optional Text in the same color, up to full alpha, holds it for
 * WaitTimer seconds, fades it to zero, then loads NextScene once, asynchronously, in Single mode.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
public class LogoStart : MonoBehaviour {
    public float Timer;
    public Color MaxColor;
    public Image Image;
    public Text Image2;
    public Color MinColor;
    private float holdEnd;
    public string NextScene;
    private bool loadStarted;
    private bool fadingIn = true;
    public float WaitTimer = 5;
    public float Koefitsent = 1;
	private void Start()
	{
        // Time.deltaTime is scaled by timeScale, so resetting it to 1 keeps the fade moving even
        // if a previous scene paused time.
        Time.timeScale = 1;
	}
	IEnumerator load()
	{
		AsyncOperation oper = SceneManager.LoadSceneAsync(NextScene, LoadSceneMode.Single);
		yield return oper;
		oper.allowSceneActivation = true;
	}
	void Update () {
        if (!loadStarted)
        {
            // On the frame this switch happens, the code falls through to the fade-out step, so
            // the hold starts just below full alpha.
            if (Image.color.a >= 1 && fadingIn)
            {
                fadingIn = false;
                // Example: alpha reaching 1 at 2.0 s with WaitTimer 5 holds the logo until 7.0 s
                // after the scene loaded.
                holdEnd = Time.timeSinceLevelLoad + WaitTimer;
            }
            else
            {
                // holdEnd starts at 0, so this never returns during the fade-in.
                if (Time.timeSinceLevelLoad < holdEnd)
                    return;
            }
            if (fadingIn)
            {
                Color col = Image.color;
                // Koefitsent is alpha per second: at 1 a fade from 0 to 1 takes about one second,
                // and at 2 about half a second.
                col.a += Time.deltaTime * Koefitsent;
                Image.color = col;
                if (Image2 != null)
                {
                    Image2.color = col;
                }
            }
            else
            {
                Color col = Image.color;
                col.a -= Time.deltaTime * Koefitsent;
                Image.color = col;
                if (Image2 != null)
                {
                    Image2.color = col;
                }
            }
            if (!fadingIn)
            {
                if (Image.color.a <= 0)
                {
                    StartCoroutine(load());
                    // loadStarted stops the scene from loading a second time.
                    loadStarted = true;
                }
            }
        }
    }
}
