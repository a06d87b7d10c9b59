/*
 * Shows one group of menu objects at a time. Start opens the input selection page when no Input1
 * preference exists and the main menu otherwise, then starts the gift and help panels. ChangePage
 * parses the page name and handles Exit. For any other page it hides every page's objects and
 * shows the matching ones, calling their page script first.
 */
using UnityEngine;
using System.Collections;
using System;

public class MenuController : MonoBehaviour
{
    public menuPage curPage;
    public MenuPage[] Pages;
    public DayGift Gift;
    public HelpControl Help;
    private void Start()
    {
        if (PlayerPrefs.GetInt("Input1", -1) == -1)
        {
            ChangePage(menuPage.SelectInput.ToString());
        }
        else
        {
            ChangePage(menuPage.Menu.ToString());
        }
        Gift.DoStart();
        Help.DoStart();
    }
    IEnumerator Exit()
    {
        // Quitting waits for the end of the frame, after PhotonNetwork.Disconnect has been called.
        yield return new WaitForEndOfFrame();
        Application.Quit();
    }
    public void ChangePage(string Page)
    {
        // Enum.Parse throws on a name that is not a menuPage value.
        menuPage page = (menuPage)Enum.Parse(typeof(menuPage), Page);
        if (page == menuPage.Exit)
        {
            PhotonNetwork.Disconnect();
            StartCoroutine(Exit());
            return;
        }
        // Choosing the page already shown returns to Menu. SelectInput is the exception and can be
        // reopened.
        if (page == curPage && page != menuPage.SelectInput)
        {
            page = menuPage.Menu;
        }
        foreach (MenuPage pg in Pages)
        {
            foreach (GameObject go in pg.Page)
            {
                if (go.activeSelf)
                {
                    go.SetActive(false);
                }
            }
        }
        foreach(MenuPage entry in Pages)
        {
            if(entry.ThePage == page)
            {
                if(entry.Script != null)
                {
                    entry.Script.OpenPage();
                }
                foreach (GameObject go in entry.Page)
                {
                    if (!go.activeSelf)
                        go.SetActive(true);
                }
            }
        }
        curPage = page;
    }
    public void CloseMultiplayer()
    {
        ChangePage(menuPage.Menu.ToString());
    }
    public void OpenLeaderboard()
    {
        Virtual.Service.OpenLeaderboard();
    }
    public void OpenAchivement()
    {
        Virtual.Service.OpenAchivement();
    }
}
[System.Serializable]
public class MenuPage
{
    public GameObject[] Page;
    public menuPage ThePage;
    public PageControl Script;
}
