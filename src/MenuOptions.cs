/*
 * Fills the options controls from PlayerPrefs, AudioListener and Virtual whenever the panel is
 * enabled, and each handler writes one setting back.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuOptions : MonoBehaviour
{
    public InputField Username;
    public Slider Audio;
    public Dropdown Input;
    public Toggle UseMusic;
    public Toggle CameraLock;
    public Toggle ShowNick;
    void OnEnable()
    {
        // With no saved name, a random one from Player 1 to Player 499 is shown. It is saved only
        // if ChangeUsername runs.
        Username.text = PlayerPrefs.GetString("PlayerName", "Player " + Random.Range(1, 500));
        Audio.value = AudioListener.volume;
        // Reads 0 when Input1 was never set.
        Input.value = PlayerPrefs.GetInt("Input1");
        UseMusic.isOn = Virtual.UseMusic;
        CameraLock.isOn = Virtual.Save.Data.CameraLock;
        ShowNick.isOn = Virtual.Save.Data.EnableNick;
    }
    public void ChangeUsername(string newName)
    {
        PlayerPrefs.SetString("PlayerName", newName);
    }
    public void ChangeAudio(float newAudio)
    {
        AudioListener.volume = newAudio;
    }
    public void ChangeInput(int inputType)
    {
        PlayerPrefs.SetInt("Input1", inputType);
    }
    public void ChangeMusic(bool use) {
        Virtual.UseMusic = use;
        if (use)
            PlayerPrefs.SetInt("UseMusic", 1);
        else
            PlayerPrefs.SetInt("UseMusic", 0);
    }
    public void ChangeCameraLock(bool use) {
        Virtual.Save.Data.CameraLock = use;
    }
    public void ChangeNick(bool use) {
        Virtual.Save.Data.EnableNick = use;
    }
}
