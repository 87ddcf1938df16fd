/// <summary>
/// A road event: its check decides between the positive and the negative outcome. Turn is the turn
/// after the start on which a first encounter opens.
/// </summary>
[System.Serializable]
public class Encounter
{
    public string Name;
    public string Text;
    public EncounterCheckType CheckType;
    public int Amount;
    public ProductType Ware;
    public EncounterEffectType PositiveEffect;
    public EncounterEffectType NegativeEffect;
    public string PositiveText;
    public string NegativeText;
    public int Turn;
}
