/*
 * Static fields hold the world's grids, the list of settlements and a reference to each manager;
 * managers such as CutsceneManager fill in their own field from Awake, so reading one before that
 * Awake gives null. The helpers all draw from the one shared RND: the name generators pick from
 * fixed lists, and GetSkin picks from the Database lists, so DB must be set before any skin is
 * asked for. MoneyText picks the Russian plural form of the coin word, and UpdateWorld refreshes
 * every settlement in Settlements.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Game-wide state shared by every script: the seeded random source, the world grids, the
/// settlements and the managers that register themselves in Awake.
/// </summary>
public static class Global
{
    public static System.Random RND = new System.Random();
    public static int IDPlacer;

    public static GameState GameState;
    public static bool GameOver;
    public static bool CanDraw;
    public static bool StartGame;
    public static Vector2Int WorldSize;
    public static Vector3 WorldPivot;
    public static float CubeSize;

    public static WorldPoint[,] WorldObjectGrid;
    public static WorldPoint[,] AddObjectGrid;
    public static GameObject[,] WorldInstanceGrid;
    public static GameObject[,] AddInstanceGrid;
    public static float[,] PathfinderGrid;
    public static List<Settlement> Settlements = new List<Settlement>();

    public static MusicBox MusicBox;
    public static Database DB;
    public static TimeManager TimeManager;
    public static PlayerManager PlayerManager;
    public static PlayerDrawer PlayerDrawer;
    public static CameraMoving CameraMoving;
    public static GameUI GameUI;
    public static TradeUI TradeUI;
    public static BirthManager BirthManager;
    public static HeritageManager HeritageManager;
    public static BankManager BankManager;
    public static EncounterManager EncounterManager;
    public static CutsceneManager CutsceneManager;

    /// <summary>
    /// The sum with the word "монета" in the form its number takes: 1 монета, 3 монеты, 11 монет.
    /// </summary>
    public static string MoneyText(int amount)
    {
        // Only the last two digits decide the form and the sign is dropped, so -21 and 121 both
        // give rest 21 and take монета.
        int rest = Mathf.Abs(amount) % 100;
        // 11 to 14 are kept out of the first two forms: 12 gives rest 12, whose last digit 2 would
        // mean монеты, but 12 lies in 12 to 14, so it takes монет; 22 takes монеты and 11 takes
        // монет.
        string word = rest % 10 == 1 && rest != 11 ? "монета" : rest % 10 >= 2 && rest % 10 <= 4 && (rest < 12 || rest > 14) ? "монеты" : "монет";
        return amount + " " + word;
    }

    public static string GenerateMaleName()
    {
        string[] names = { "Иван", "Пётр", "Фёдор", "Василий", "Григорий", "Никита", "Савва", "Тимофей", "Емельян", "Афанасий", "Кузьма", "Прохор", "Трофим", "Ярослав", "Мирон", "Демид" };
        return names[RND.Next(0, names.Length)];
    }

    public static string GenerateFemaleName()
    {
        string[] names = { "Мария", "Анна", "Дарья", "Марфа", "Аграфена", "Ульяна", "Василиса", "Евдокия", "Пелагея", "Арина", "Любава", "Злата", "Милослава", "Ефросинья", "Олеся", "Забава" };
        return names[RND.Next(0, names.Length)];
    }

    public static CharacterSkin GetSkin(ReplacerType type)
    {
        List<CharacterSkin> skins = type switch
        {
            ReplacerType.Body => DB.BodySkins,
            ReplacerType.Hair => DB.HairSkins,
            ReplacerType.Eyes => DB.EyesSkins,
            _ => DB.ClothSkins,
        };
        // The upper bound of Next is exclusive, so every entry can be drawn; an empty list makes
        // Next return 0 and the index throw.
        return skins[RND.Next(0, skins.Count)];
    }

    /// <summary>
    /// A new trader finds new brides and new loans in every settlement.
    /// </summary>
    public static void UpdateWorld()
    {
        foreach (Settlement settlement in Settlements)
        {
            settlement.SetWives();
            settlement.SetLoans();
        }
    }
}
