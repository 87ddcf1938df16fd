/// <summary>
/// Values run 0 to 17 in declaration order across the wrapped lines.
/// </summary>
public enum AudioType {
	Click, Steps, Trade, Error, EnterSettlement, LeaveSettlement,
	Kiss, EncounterArrive, LoanTake, PerkShow, Birth, Heritage,
	MenuVagon, MenuTheme, StartCutsceneTheme, WorldTheme, BadEndingTheme, GoodEndingTheme
}
