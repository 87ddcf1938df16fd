/*
 * Holds the name and perk list passed to Setup for one portrait, which the perks tooltip reads on
 * hover; the list is kept by reference.
 */
using System.Collections.Generic;
using UnityEngine;

public class PerksInfo : MonoBehaviour
{
    List<MerchantPerk> Perks;
    string Name;
    public List<MerchantPerk> GetPerks()
    {
        return Perks;
    }
    public string GetName()
    {
        return Name;
    }
    public void Setup(List<MerchantPerk> perks, string name)
    {
        Perks = perks;
        Name = name;
    }
}
