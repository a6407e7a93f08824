/*
 * Fills a tournament panel from a Tournament: title, rewards, entry requirement, cost, boss color
 * and icon, countdowns and opponent spirit icons.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class TournamentPanel : MonoBehaviour {
	public GameObject weeklyHeader;
	public GameObject requirementContainer;
	public GameObject disabler;
	public Text tournamentName;
	public Text experienceGain;
	public Text currencyGain;
	public Text requirement;
	public Text cost;
	public Image highlighter;
	public SpiritIcon bossSpirit;
	public Countdown countdown;
	public Countdown disabledCountdown;
	public Transform opponentsWithTimer;
	public Transform opponents;
	public SpiritIcon iconPrefab;

	private List<SpiritIcon> loadedOpponents = new List<SpiritIcon>();

	public void LoadTournament(Tournament tournament) {
		tournamentName.text = tournament.GenerateTitle("\n");
		experienceGain.text = "+" + tournament.experienceReward + " ";
		currencyGain.text = "+" + tournament.currencyReward + " ";

		disabler.SetActive(tournament.completed);

		// Only the level, blade-type and spirit restrictions show a requirement line; any other
		// value hides the container. Any ability type not listed is shown as balance.
		switch (tournament.restriction) {
		case TournamentManager.RestrictionType.Level:
			requirementContainer.SetActive(true);
			requirement.text = "LVL " + tournament.requiredLevel + " BEYBLADE";
			break;
		case TournamentManager.RestrictionType.BladeType:
			requirementContainer.SetActive(true);
			switch (tournament.requiredType) {
			case Ability.AbilityType.ATTACK:
				requirement.text = "ATTACK BEYBLADE";
				break;
			case Ability.AbilityType.DEFEND:
				requirement.text = "DEFENSE BEYBLADE";
				break;
			case Ability.AbilityType.STAMINA:
				requirement.text = "STAMINA BEYBLADE";
				break;
			default:
				requirement.text = "BALANCE BEYBLADE";
				break;
			}
			break;
		case TournamentManager.RestrictionType.Spirit:
			requirementContainer.SetActive(true);
			requirement.text = tournament.requiredSpirit.ToUpper();
			break;
		default:
			requirementContainer.SetActive(false);
			requirement.text = string.Empty;
			break;
		}

		BladeLayer bladeTop = BladeManager.Instance.GetBladeTop(tournament.boss.Top);
		cost.text = tournament.entryCost.ToString();
		highlighter.color = bladeTop.UIColor2;
		
		Transform parent;
		// Tournaments with an expiry show the weekly header and one countdown, the disabled one
		// when completed. Their opponent icons go into the container that leaves room for the
		// timer.
		if (tournament.expires.HasValue) {
			countdown.SetTarget(tournament.expires.Value);
			countdown.gameObject.SetActive(!tournament.completed);
			disabledCountdown.SetTarget(tournament.expires.Value);
			disabledCountdown.gameObject.SetActive(tournament.completed);
			weeklyHeader.SetActive(true);
			parent = opponentsWithTimer;
		}
		else {
			countdown.gameObject.SetActive(false);
			disabledCountdown.gameObject.SetActive(false);
			weeklyHeader.SetActive(false);
			parent = opponents;
		}
		
				
		bossSpirit.iconName = bladeTop.SpiritThumb;

		// Icons from the previous load are destroyed and the list is cleared, so reloading the
		// panel does not pile up icons.
		foreach (var spirit in loadedOpponents) {
			Destroy(spirit.gameObject);
		}
		loadedOpponents.Clear();

		foreach (var opponent in tournament.opponents) {
			SpiritIcon icon = Instantiate(iconPrefab);
			icon.iconName = BladeManager.Instance.GetBladeTop(opponent.Top).SpiritThumb;
			icon.transform.SetParent(parent, false);
			loadedOpponents.Add(icon);
		}
	}
}
