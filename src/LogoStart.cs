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
    private float waitTimer;
    public string NextScene;
    private bool Started;
    private bool start = true;
    public float WaitTimer = 5;
    public float Koefitsent = 1;
	private void Start()
	{
        // Resets the time scale so the deltaTime-based fades run even after a paused scene.
        Time.timeScale = 1;
	}
	IEnumerator load()
	{
		AsyncOperation oper = SceneManager.LoadSceneAsync(NextScene, LoadSceneMode.Single);
		yield return oper;
		oper.allowSceneActivation = true;
	}
	/// <summary>
	/// The phases are: fade in at Koefitsent alpha per second until alpha reaches 1, hold for
	/// WaitTimer seconds, fade out, then load NextScene. With 1 and 5 this takes about 1 s in, 5 s
	/// held and 1 s out.
	/// </summary>
	void Update () {
        if (!Started)
        {
            if (Image.color.a >= 1 && start)
            {
                start = false;
                // The hold end is fixed once, when full alpha is first reached.
                waitTimer = Time.timeSinceLevelLoad + WaitTimer;
            }
            else
            {
                // waitTimer starts at 0, so this never returns during the fade-in.
                if (Time.timeSinceLevelLoad < waitTimer)
                    return;
            }
            if (start)
            {
                Color col = Image.color;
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
            if (!start)
            {
                if (Image.color.a <= 0)
                {
                    StartCoroutine(load());
                    // Started stops the scene from loading a second time.
                    Started = true;
                }
            }
        }
    }
}
