/*
 * Models one trait of a character: whether it comes from the good or the bad perk enum, its index
 * in that enum, a level, and whether it is hidden. The constructor derives the paired opposite
 * trait once through GetOppositePerk, and perk generation in Wife compares against that value so a
 * character does not get both halves of a pair. TranslatePerk turns the trait into its display
 * name and shows only question marks while the trait is hidden; RevealPerk clears that flag.
 */
using System;

[System.Serializable]
public class MerchantPerk
{
    public bool IsGoodPerk { get; private set; }
    public int PerkIndex { get; private set; }
    public bool IsHiddenPerk { get; private set; }
    public int PerkLevel { get; private set; }
    /// <summary>
    /// Index of the paired trait in the other enum (a bad index for a good perk, a good index for a
    /// bad one), or -1 when the trait has no pair.
    /// </summary>
    public int OppositePerk { get; private set; }

    public MerchantPerk(bool isGoodPerk, int perkIndex, bool isHiddenPerk, int perkLevel)
    {
        IsGoodPerk = isGoodPerk;
        PerkIndex = perkIndex;
        IsHiddenPerk = isHiddenPerk;
        PerkLevel = perkLevel;

        // Needs IsGoodPerk and PerkIndex set first, because the lookup reads them; since PerkIndex
        // and IsGoodPerk only change here, the value stays consistent for the object's lifetime.
        OppositePerk = GetOppositePerk();
    }

    #region Cloning

    /// <summary>
    /// Gives a shallow copy, but every field is a value type, so the copy is fully independent,
    /// including its hidden flag.
    /// </summary>
    public object Clone()
    {
        return this.MemberwiseClone();
    }

    #endregion

    /// <summary>
    /// One-way: no member sets IsHiddenPerk back to true, so a revealed trait stays visible.
    /// </summary>
    public void RevealPerk()
    {
        IsHiddenPerk = false;
    }

    private int GetOppositePerk()
    {
        // Each bad case maps back to the good perk that maps to it, so the pairing is symmetric;
        // for example Moderate gives Ludo and Ludo gives Moderate. Good perks with no case here,
        // such as InventoryManager, Appraiser, Gigolo, BestInheritor and Bargainer, fall through
        // to -1.
        if (IsGoodPerk)
            switch ((MerchantGoodPerk)PerkIndex)
            {
                case MerchantGoodPerk.GoodMerchant:
                    return (int)MerchantBadPerk.BadMerchant;

                case MerchantGoodPerk.Longlived:
                    return (int)MerchantBadPerk.Shortlived;

                case MerchantGoodPerk.Charismatic:
                    return (int)MerchantBadPerk.Ugly;

                case MerchantGoodPerk.Kind:
                    return (int)MerchantBadPerk.Crooked;

                case MerchantGoodPerk.Moderate:
                    return (int)MerchantBadPerk.Ludo;

                case MerchantGoodPerk.ReputationRaiser:
                    return (int)MerchantBadPerk.ReputationLoser;

                case MerchantGoodPerk.GoodCreditor:
                    return (int)MerchantBadPerk.BadCreditor;

                case MerchantGoodPerk.Strong:
                    return (int)MerchantBadPerk.Weak;

                case MerchantGoodPerk.Fertile:
                    return (int)MerchantBadPerk.Sterile;
            }
        else
            switch ((MerchantBadPerk)PerkIndex)
            {
                case MerchantBadPerk.BadMerchant:
                    return (int)MerchantGoodPerk.GoodMerchant;

                case MerchantBadPerk.Shortlived:
                    return (int)MerchantGoodPerk.Longlived;

                case MerchantBadPerk.Ugly:
                    return (int)MerchantGoodPerk.Charismatic;

                case MerchantBadPerk.Crooked:
                    return (int)MerchantGoodPerk.Kind;

                case MerchantBadPerk.Ludo:
                    return (int)MerchantGoodPerk.Moderate;

                case MerchantBadPerk.BadCreditor:
                    return (int)MerchantGoodPerk.GoodCreditor;

                case MerchantBadPerk.ReputationLoser:
                    return (int)MerchantGoodPerk.ReputationRaiser;

                case MerchantBadPerk.Weak:
                    return (int)MerchantGoodPerk.Strong;

                case MerchantBadPerk.Sterile:
                    return (int)MerchantGoodPerk.Fertile;

            }

        // Reached only when no case matched, which marks a trait with no opposite.
        return -1;
    }

    /// <summary>
    /// Returns the display name, followed by the level when addLevel is true. A visible Charismatic
    /// perk of level 2 gives "Харизма УР.2", and a hidden one gives "??? УР.2", so the level still
    /// shows while the name is hidden.
    /// </summary>
    public string TranslatePerk(bool addLevel)
    {
        string perkName;

        // The hidden check comes first, so no real name of a hidden trait reaches the returned
        // text.
        if (IsHiddenPerk)
            perkName = "???";
        else
        {
            if (IsGoodPerk)
                switch ((MerchantGoodPerk)PerkIndex)
                {
                    // Because default shares this branch, any good index without its own case is
                    // shown with the GoodMerchant name.
                    case MerchantGoodPerk.GoodMerchant:
                    default:

                        perkName = "Склонность к торговле";
                        break;

                    case MerchantGoodPerk.InventoryManager:

                        perkName = "Упаковка";
                        break;

                    case MerchantGoodPerk.Longlived:

                        perkName = "Долгожительство";
                        break;

                    case MerchantGoodPerk.Charismatic:

                        perkName = "Харизма";
                        break;

                    case MerchantGoodPerk.Appraiser:

                        perkName = "Оценщик цены";
                        break;

                    case MerchantGoodPerk.Kind:

                        perkName = "Добродушность";
                        break;

                    case MerchantGoodPerk.Moderate:

                        perkName = "Умеренность привычек";
                        break;

                    case MerchantGoodPerk.Gigolo:

                        perkName = "Альфонс";
                        break;

                    case MerchantGoodPerk.Fertile:

                        perkName = "Фертильость";
                        break;

                    case MerchantGoodPerk.BestInheritor:

                        perkName = "Любимый наследник";
                        break;

                    case MerchantGoodPerk.ReputationRaiser:

                        perkName = "Искатель репутации";
                        break;

                    case MerchantGoodPerk.GoodCreditor:

                        perkName = "Добросовестный кредитор";
                        break;

                    case MerchantGoodPerk.Strong:

                        perkName = "Защитник обоза";
                        break;

                    case MerchantGoodPerk.Bargainer:

                        perkName = "Держатель цены";
                        break;
                }
            else
                switch ((MerchantBadPerk)PerkIndex)
                {
                    // Likewise, any bad index without its own case gets the BadMerchant name.
                    case MerchantBadPerk.BadMerchant:
                    default:

                        perkName = "Плохой торговец";
                        break;

                    case MerchantBadPerk.Shortlived:

                        perkName = "Короткая жизнь";
                        break;

                    case MerchantBadPerk.Ludo:

                        perkName = "Лудомания";
                        break;

                    case MerchantBadPerk.Crooked:

                        perkName = "Коварность";
                        break;

                    case MerchantBadPerk.Ugly:

                        perkName = "Уродливость";
                        break;

                    case MerchantBadPerk.Sterile:

                        perkName = "Импотенция";
                        break;

                    case MerchantBadPerk.ReputationLoser:

                        perkName = "Транжира репутации";
                        break;

                    case MerchantBadPerk.BadCreditor:

                        perkName = "Недобросовестный кредитор";
                        break;

                    case MerchantBadPerk.Weak:

                        perkName = "Трусость";
                        break;
                }
        }

        return perkName + (addLevel ? " УР." + PerkLevel : "");
    }
}
