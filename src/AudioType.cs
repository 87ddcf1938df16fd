/// <summary>
/// Names eighteen audio cues, from short effects such as Click and Steps to named themes.
/// </summary>
public enum AudioType {
	Click, Steps, Trade, Error, EnterSettlement, LeaveSettlement,
	Kiss, EncounterArrive, LoanTake, PerkShow, Birth, Heritage,
	MenuVagon, MenuTheme, StartCutsceneTheme, WorldTheme, BadEndingTheme, GoodEndingTheme
}
