using System;
using UnityEngine;

/// <summary>
/// Countdown to the next store restock, one sale duration after the sale started; a sold out
/// store shows its label instead.
/// </summary>
public class StoreTimerController : MonoBehaviour
{
	[SerializeField]
	private TimerDisplay timer;

	[SerializeField]
	private GameObject soldOutLabel;

	private bool _soldOut;

	public bool SoldOut
	{
		get { return _soldOut; }
		set
		{
			_soldOut = value;
			soldOutLabel.SetActive(value);
			timer.gameObject.SetActive(!value);
		}
	}

	public void Init(DateTime saleStart)
	{
		timer.Init(saleStart.AddSeconds(StoreDialog.kStoreSaleDuration));
	}
}
