/*
 * Daily login reward. DoStart compares the current network time with the saved last-gift time,
 * keeps or resets a five-day streak, and shows the gift panel and saves when a new day is due.
 * TakeGift then grants random coins scaled by the streak and plays a fade-in, hold and fade-out of
 * the reward display. If the time lookup returns DateTime.MinValue, nothing is shown or saved.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DayGift : MonoBehaviour
{
	private SaveController save;

	private DateTime Date;

	public GameObject All;

	public DayGiftClass[] Gifts;

	public GameObject GetedGift;

	public Image[] GetGiftAlpha;

	public Image GiftImage;

	private Color imageColor;

	private Color textColor;

	private float Alpha;

	public Text CoinsGeted;

	private bool DoNewDay;

	private DateTime DateNow;

	private WaitForEndOfFrame waitEnd = new WaitForEndOfFrame();

	private WaitForSeconds waitTwoSeconds = new WaitForSeconds(2f);

	public void DoStart()
	{
		this.imageColor = Color.white;
		this.textColor = this.imageColor;
		this.save = Virtual.Save;
		bool resetStreak;
		this.DateNow = Virtual.GetNistTime();
		if (this.DateNow != DateTime.MinValue)
		{
			// Example: a last gift 1.5 days ago with GiftDay 2 keeps the streak and, being over
			// one day, shows a gift. A gift 0.5 days ago keeps the streak and shows nothing. A
			// gift 3 days ago, or a zero or negative gap, resets GiftDay to 0 and shows a gift.
			double totalDays = (this.DateNow - this.save.Data.LastGiftTime).TotalDays;
			if (totalDays > 0.0 && totalDays < 2.0 && this.save.Data.GiftDay < 5)
			{
				resetStreak = false;
			}
			else
			{
				resetStreak = true;
				this.DoNewDay = true;
			}
			if (totalDays > 1.0)
			{
				this.DoNewDay = true;
			}
		}
		else
		{
			return;
		}
		if (resetStreak)
		{
			this.save.Data.GiftDay = 0;
		}
		if (this.DoNewDay)
		{
			this.All.SetActive(true);
			for (int i = 0; i < this.Gifts.Length; i++)
			{
				if (i < this.save.Data.GiftDay)
				{
					this.Gifts[i].Geted.enabled = true;
				}
				else
				{
					this.Gifts[i].Geted.enabled = false;
				}
			}
			// GiftDay is 0 to 4 here, so Gifts needs at least five entries. It is incremented
			// after today's slot is lit and wraps from 5 back to 0.
			this.Gifts[this.save.Data.GiftDay].CurrentGift.enabled = true;
			this.save.Data.GiftDay++;
			if (this.save.Data.GiftDay == 5)
			{
				this.save.Data.GiftDay = 0;
			}
			this.save.Data.lastGiftTime = this.DateNow.ToString();
			this.save.Data.hasTime = true;
			this.save.SaveAll();
		}
	}

	public void TakeGift()
	{
		// Needs DoStart to have run first, since that sets save. The int Range excludes its
		// maximum, and GiftDay is already incremented here, so a value of 2 gives 50 to 149 coins.
		int coins = UnityEngine.Random.Range(this.save.Data.GiftDay * 25, 150);
		this.save.Data.Profile.Coins += coins;
		this.CoinsGeted.text = coins.ToString();
		this.All.SetActive(false);
		this.save.SaveAll();
		base.StartCoroutine(this.Show());
	}

	/// <summary>
	/// Alpha is never reset. A later run therefore starts from the value the last fade-out left, at
	/// or just below 0.
	/// </summary>
	private IEnumerator Show()
	{
		this.GetedGift.SetActive(true);
		while (this.Alpha < 1f)
		{
			this.Alpha += Time.deltaTime;
			this.imageColor.a = this.Alpha;
			this.textColor.a = this.Alpha;
			foreach (Image image in this.GetGiftAlpha)
			{
				image.color = this.imageColor;
			}
			this.CoinsGeted.color = this.textColor;
			yield return this.waitEnd;
		}
		yield return this.waitTwoSeconds;
		while (this.Alpha > 0f)
		{
			this.Alpha -= Time.deltaTime;
			this.imageColor.a = this.Alpha;
			this.textColor.a = this.Alpha;
			foreach (Image image in this.GetGiftAlpha)
			{
				image.color = this.imageColor;
			}
			this.CoinsGeted.color = this.textColor;
			yield return this.waitEnd;
		}
		this.GetedGift.SetActive(false);
	}
}
