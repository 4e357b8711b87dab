/// <summary>
/// Tutorial steps at which the card lists move the tutorial on: a list opening while the pet is
/// equipped (the member to pair), the pet list shown again after the equip, and the list coming
/// back after the pet deco.
/// </summary>
public enum TutorialPhases
{
	PhaseRecommend = 7, PhaseMokkiGo = 8, PhaseMokki = 9
}
