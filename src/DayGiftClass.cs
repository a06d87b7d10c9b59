/*
 * Images set in the Inspector for one day's slot in the daily gift panel.
 */
using System;
using UnityEngine.UI;

[Serializable]
public class DayGiftClass
{
	public Image IMG;

	public Image Geted;

	public Image CurrentGift;
}
