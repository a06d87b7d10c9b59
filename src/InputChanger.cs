/*
 * Builds the key-rebinding list. Start loads each entry's key from the saved InputList, falling
 * back to and recording its default, then clones the Helper row template once per entry.
 * StartChange toggles capture mode for one row, and Update takes the first key pressed and stores
 * it on the entry and in the save data under NameLocal. Only InputSaved is a protobuf member of
 * InputList.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using ProtoBuf;

public class InputChanger : MonoBehaviour
{
    public KeyLister[] Keys;
    private SaveController save;
    public InputHelper Helper;
    public Transform ChildHere;
    public RectTransform rect;
    public LayoutElement Element;
    public MenuController Menu;
    public Scrollbar Scroll;
    void Start()
    {
        save = Virtual.Save;
        KeyLister lister;
        // Save data without an input list gets an empty one, so every entry falls back to its
        // default key.
        if (save.Data.Input == null)
        {
            save.Data.Input = new InputList();
        }
        for (int i = 0; i < Keys.Length; i++)
        {
            lister = Keys[i];
            // JustName entries are headings with no key: they keep their UseKey, and their row
            // hides the key display.
            if (!lister.JustName)
            {
                Keys[i].UseKey = save.Data.Input.GetifHas(lister.NameLocal, lister.DefaultKey);
            }
        }
        GameObject go;
        Transform tr;
        InputHelper helper;
        KeyLister key;
        for (int i = 0; i < Keys.Length; i++)
        {
            key = Keys[i];
            // The template's texts are set before cloning, so each copy starts out showing its own
            // key and name.
            Helper.Key.text = key.UseKey.ToString();
            Helper.Name.text = key.Name.LastText;
            go = Instantiate(Helper.All);
            tr = go.transform;
            tr.SetParent(ChildHere);
            tr.localPosition = zero;
            tr.localRotation = identity;
            tr.localScale = one;

            helper = go.GetComponent<InputHelper>();
            helper.ID = i;
            helper.myTranslator = key.Name;
            helpers.Add(helper);
            helper.KeyShow.SetActive(!key.JustName);
        }
        // Each row gets minHeight plus 10. With minHeight 40 and 12 rows the height is 600, and
        // the anchored y of -300 shifts the list by half of that.
        rect.sizeDelta = new Vector2(0, (Element.minHeight + 10) * helpers.Count);
        rect.anchoredPosition = rect.sizeDelta / -2;

    }
    bool KeyChangeNow;
    int KeyID;
    List<InputHelper> helpers = new List<InputHelper>();
    /// <summary>
    /// Clicking while a capture is running ends it and restores the bound key of the row that
    /// started it, whichever row is clicked.
    /// </summary>
    public void StartChange(int id)
    {
        if (!KeyChangeNow)
        {
            KeyChangeNow = true;
            KeyID = id;
            // The key text is blanked while waiting. SetKeyChange flips the colour on each call,
            // so start and end calls must alternate.
            helpers[id].Key.text = string.Empty;
            helpers[id].SetKeyChange();
        }
        else
        {
            KeyChangeNow = false;
            helpers[KeyID].Key.text = Keys[KeyID].UseKey.ToString();
            helpers[KeyID].SetKeyChange();
        }
    }
    /// <summary>
    /// All KeyCode values are read once. FindKey returns the first of them that went down this
    /// frame.
    /// </summary>
    private KeyCode[] KeyCodes = (KeyCode[])Enum.GetValues(typeof(KeyCode));
    void Update()
    {
        if (KeyChangeNow)
        {
            if (Input.anyKeyDown)
            {
                KeyCode key = FindKey();
                // A frame in which no listed key went down keeps capture running.
                if (key != KeyCode.None)
                {
                    Keys[KeyID].UseKey = key;
                    helpers[KeyID].Key.text = key.ToString();
                    helpers[KeyID].SetKeyChange();
                    // The key is stored under NameLocal, replacing any earlier binding for that
                    // entry.
                    save.Data.Input.AddKey(Keys[KeyID].NameLocal, key);
                    KeyChangeNow = false;
                }
            }
        }
    }
    public void ChangeInputType(int id) {
        // MenuController.Start also checks Input1, and any stored value there skips the input
        // selection page.
        PlayerPrefs.SetInt("Input1", id);
        Menu.ChangePage(menuPage.Menu.ToString());
    }
    private KeyCode FindKey() {
        foreach (KeyCode kcode in KeyCodes)
        {
            if (Input.GetKeyDown(kcode))
            {
                return kcode;
            }
        }
        return KeyCode.None;
    }
    private Quaternion identity = Quaternion.identity;
    private Vector3 one = Vector3.one;
    private Vector3 zero = Vector3.zero;
}
[System.Serializable]
public class KeyLister
{
    public string NameLocal;
    public Translator Name;
    public KeyCode DefaultKey;
    public KeyCode UseKey;
    public bool JustName;
}
[System.Serializable]
[ProtoContract]
public class InputList
{
    /// <summary>
    /// Only InputSaved has a ProtoMember tag, so protobuf-net does not write DefaultKeys.
    /// </summary>
    [ProtoMember(1)]
    public Dictionary<string, KeyCode> InputSaved = new Dictionary<string, KeyCode>();
    public Dictionary<KeyCode, string> DefaultKeys = new Dictionary<KeyCode, string>();
    public void AddKey(string key, KeyCode code)
    {
        if (InputSaved == null)
        {
            InputSaved = new Dictionary<string, KeyCode>();
        }
        InputSaved[key] = code;
    }
    public KeyCode GetifHas(string key, KeyCode DefaultKey)
    {
        // Maps the default key to the entry's name. Entries that share a default overwrite each
        // other, and the last one wins.
        DefaultKeys[DefaultKey] = key;
        if(InputSaved == null)
        {
            InputSaved = new Dictionary<string, KeyCode>();
        }
        if (InputSaved.ContainsKey(key))
        {
            return InputSaved[key];
        }
        else
        {
            // A missing name is stored with its default, so later lookups and saves include it.
            InputSaved[key] = DefaultKey;
            return DefaultKey;
        }
    }
}
