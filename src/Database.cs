/*
 * Holds the prefab and skin lists assigned in the Inspector and exposes them through read-only
 * properties that return the same list instances. Awake registers the component as Global.DB.
 * Callers pick a character prefab by casting an Avatar value to an int index, so each list's order
 * has to match that enum.
 */
using System.Collections.Generic;
using UnityEngine;

public class Database : MonoBehaviour
{
    [SerializeField] private List<GameObject> femaleCharacterPrefabs;
    public List<GameObject> FemaleCharacterPrefabs => femaleCharacterPrefabs;

    [SerializeField] private List<GameObject> maleCharacterPrefabs;
    public List<GameObject> MaleCharacterPrefabs => maleCharacterPrefabs;

    [SerializeField] private List<GameObject> childCharacterPrefabs;
    public List<GameObject> ChildCharacterPrefabs => childCharacterPrefabs;

    [SerializeField] private List<CharacterSkin> bodySkins;
    public List<CharacterSkin> BodySkins => bodySkins;

    [SerializeField] private List<CharacterSkin> hairSkins;
    public List<CharacterSkin> HairSkins => hairSkins;

    [SerializeField] private List<CharacterSkin> eyesSkins;
    public List<CharacterSkin> EyesSkins => eyesSkins;

    [SerializeField] private List<CharacterSkin> clothSkins;
    public List<CharacterSkin> ClothSkins => clothSkins;

    [SerializeField] private List<GameObject> warePrefabs;
    public List<GameObject> WarePrefabs => warePrefabs;

    private void Awake()
    {
        Global.DB = this;
    }
}
