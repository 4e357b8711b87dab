/// <summary>
/// Tutorial steps at which the card lists move the tutorial on: the card list during the deco
/// lesson, then the pet list and the list shown again after equipping the pet.
/// </summary>
public enum TutorialPhases
{
	PhaseRecommend = 4, PhaseMokkiGo = 7, PhaseMokki = 8
}
