/*
 * Describes a generated heir with a random male name, one of the first three ChildAvatar values
 * (Next(0, 3) gives 0 to 2), pose 1, and a love value from 0 to 9. The default constructor also
 * rolls four random skins, while the other constructor takes a perk list instead.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class Inheritor
{
    public string Name { get; private set; }
    public List<MerchantPerk> Perks { get; private set; }
    public ChildAvatar Avatar { get; private set; }
    public int Pose { get; private set; }
    public int Love { get; private set; }
    public List<CharacterSkin> Skins { get; private set; }

    public Inheritor()
    {
        Name = Global.GenerateMaleName();
        Avatar = (ChildAvatar)Global.RND.Next(0, 3);
        Pose = 1; // В основном они стоят так
        Love = Global.RND.Next(0, 10); // Любовь к герою

        Skins = new List<CharacterSkin>()
        {
            Global.GetSkin(ReplacerType.Body),
            Global.GetSkin(ReplacerType.Hair),
            Global.GetSkin(ReplacerType.Eyes),
            Global.GetSkin(ReplacerType.Clothes)
        };
    }

    /// <summary>
    /// Stores the caller's list itself rather than a copy, so later edits to that list show here;
    /// SetPerks replaces it the same way.
    /// </summary>
    public Inheritor(List<MerchantPerk> perks)
    {
        Perks = perks;
        Name = Global.GenerateMaleName();
        Avatar = (ChildAvatar)Global.RND.Next(0, 3);
        Pose = 1; // В основном они стоят так
        Love = Global.RND.Next(0, 10); // Любовь к герою
    }

    public void SetPerks(List<MerchantPerk> perks)
    {
        Perks = perks;
    }
}
