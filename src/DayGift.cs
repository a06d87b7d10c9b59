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

	private Color c;

	private Color c2;

	private float Alpha;

	public Text CoinsGeted;

	private bool DoNewDay;

	private DateTime DateNaw;

	private WaitForEndOfFrame waitEnd = new WaitForEndOfFrame();

	private WaitForSeconds wait2 = new WaitForSeconds(2f);

	public void DoStart()
	{
		this.c = Color.white;
		this.c2 = this.c;
		this.save = Virtual.Save;
		bool flag = true;
		this.DateNaw = Virtual.GetNistTime();
		if (this.DateNaw != DateTime.MinValue)
		{
			double totalDays = (this.DateNaw - this.save.Data.LastGiftTime).TotalDays;
			if (totalDays > 0.0 && totalDays < 2.0 && this.save.Data.GiftDay < 5)
			{
				flag = false;
			}
			else
			{
				flag = true;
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
		if (flag)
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
			this.Gifts[this.save.Data.GiftDay].CurrentGift.enabled = true;
			this.save.Data.GiftDay++;
			if (this.save.Data.GiftDay == 5)
			{
				this.save.Data.GiftDay = 0;
			}
			this.save.Data.lastGiftTime = this.DateNaw.ToString();
			this.save.Data.hasTime = true;
			this.save.SaveAll();
		}
	}

	public void TakeGift()
	{
		int num = UnityEngine.Random.Range(this.save.Data.GiftDay * 25, 150);
		this.save.Data.Profile.Coins += num;
		this.CoinsGeted.text = string.Empty + num;
		this.All.SetActive(false);
		this.save.SaveAll();
		base.StartCoroutine(this.Show());
	}

	private IEnumerator Show()
	{
		this.GetedGift.SetActive(true);
		while (this.Alpha < 1f)
		{
			this.Alpha += Time.deltaTime;
			this.c.a = this.Alpha;
			this.c2.a = this.Alpha;
			foreach (Image image in this.GetGiftAlpha)
			{
				image.color = this.c;
			}
			this.CoinsGeted.color = this.c2;
			yield return this.waitEnd;
		}
		yield return this.wait2;
		while (this.Alpha > 0f)
		{
			this.Alpha -= Time.deltaTime;
			this.c.a = this.Alpha;
			this.c2.a = this.Alpha;
			foreach (Image image2 in this.GetGiftAlpha)
			{
				image2.color = this.c;
			}
			this.CoinsGeted.color = this.c2;
			yield return this.waitEnd;
		}
		this.GetedGift.SetActive(false);
		yield break;
	}
}
