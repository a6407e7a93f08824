/*
 * Shows a tournament's opponents and its boss as a row of cards and animates progress through
 * them. LoadTournament rebuilds the cards for a given place and sets a localized title and
 * counter. It then either pans from the previous card to the card at place or, at place 0, plays
 * an intro pan from the boss back to the first card. DoLoad steps place through 0 up to the number
 * of opponents, one per call, wrapping back to 0.
 */
using UnityEngine;
using QuadaTroPlugin;
using UnityEngine.UI;
using System.Collections.Generic;

public class TournamentProgressDialog : DialogController
{
	private const float backgroundScale = 0.8f;
	private const float cardWidth = 244;
	private const float cardSpacer = 100;
	private const float PROGRESS_DIALOG_ANIM_TIME = 1f;

	public TournamentCard CardPrefab;
	public RectTransform CardContainer;
	public Text Title;
	public Text Counter;

	int lastItem = -1;
	List<TournamentCard> cards = new List<TournamentCard>();
	public void DoLoad()
	{
		Tournament tournament = TournamentManager.Instance.GetWeeklyTournament();
		// With three opponents, successive calls load places 0, 1, 2, 3 and then 0 again; the +1
		// counts the boss card.
		lastItem = (lastItem + 1) % (tournament.opponents.Length + 1);
		LoadTournament(tournament, lastItem);
	}

	public override void Enter()
	{
		base.Enter();
		Entered();
	}

	public void LoadTournament(Tournament tournament, int place)
	{
		foreach(TournamentCard card in cards)
		{
			Destroy(card.gameObject);
		}
		cards.Clear();
		List<BladeDescription> opponents = new List<BladeDescription>(tournament.opponents);
		opponents.Add(tournament.boss);
		for(int i = 0; i < opponents.Count; i++)
		{
			TournamentCard card = GameObject.Instantiate(CardPrefab);
			// The card at index place-1 is the current one and keeps full scale, while every other
			// card is scaled to 0.8. The last flag is true only for cards before it.
			bool current = i == place-1;
			card.LoadOpponent(opponents[i], i == opponents.Count-1, !current, i < place-1);
			card.transform.SetParent(CardContainer, false);
			card.transform.localScale = current? new Vector3(1,1,1) : new Vector3(backgroundScale, backgroundScale, 1);
			cards.Add(card);
		}
		// For Spanish, GenerateTitle gets "EL " instead of " ", and the counter reads "N DE M"
		// instead of "N/M".
		if(GBPlugin.GetLanguage().Equals("es"))
		{
			Title.text = tournament.GenerateTitle("EL ");
		}
		else
		{
			Title.text = tournament.GenerateTitle(" ");
		}
		if(GBPlugin.GetLanguage().Equals("es"))
		{
			Counter.text = (place + 1).ToString() + " DE " + opponents.Count.ToString();
		}
		else
		{
			Counter.text = (place + 1)+"/"+opponents.Count;
		}
		float containerY = CardContainer.anchoredPosition.y;
		if(place > 0)
		{
			// Each card takes its width plus two spacers, 444 units, so card k's centre is at 444k
			// + 122. Place 2 pans the container from -566 to -1010.
			float fromX = (cardWidth + cardSpacer * 2)* (place-1) + (cardWidth/2);
			float toX = (cardWidth + cardSpacer * 2)*place + (cardWidth/2);
			CardContainer.anchoredPosition = new Vector2(-fromX, containerY);
			// The previous card is marked complete and shrinks while the card at place is revealed
			// and grows, and all of these start at 2 s.
			cards[place-1].MarkComplete(1f);
			cards[place-1].gameObject.AnimateScaleTo(new Vector3(backgroundScale, backgroundScale, 1f), PROGRESS_DIALOG_ANIM_TIME, EaseMode.InOut, EaseType.Cubic, startTime:2f);
			cards[place].Reveal(2f);
			cards[place].gameObject.AnimateScaleTo(new Vector3(1,1,1), PROGRESS_DIALOG_ANIM_TIME, EaseMode.InOut, EaseType.Cubic, startTime:2f);
			CardContainer.gameObject.AnimateUIPositionTo(new Vector2(-toX, containerY), PROGRESS_DIALOG_ANIM_TIME, EaseMode.InOut, EaseType.Cubic, startTime:2f);
		} else {
			// Starts the container at the last (boss) card so the intro pans back across the whole
			// row to the first card's centre, where a load at place 1 starts.
			float fromX = (cardWidth + cardSpacer * 2)* (opponents.Count-1) + (cardWidth/2);
			CardContainer.anchoredPosition = new Vector2(-fromX, containerY);
			CardContainer.gameObject.AnimateUIPositionTo(new Vector2(-(cardWidth/2), containerY), 1f, EaseMode.InOut, EaseType.Quadratic, startTime: 1f);
			// The first card is revealed at 1.75 s and scales up from 1.5 s, near the end of the 1
			// s pan that starts at 1 s.
			cards[0].Reveal(1.75f);
			cards[0].gameObject.AnimateScaleTo(new Vector3(1,1,1), PROGRESS_DIALOG_ANIM_TIME, EaseMode.InOut, EaseType.Cubic, startTime:1.5f);
		}
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		Exited();
	}
}
