/*
 * SettlementTypeBase is the serialized spawn configuration for one kind of settlement, and
 * WorldGenerator.PlaceSettlements reads it. Settlement is one placed settlement, and its
 * constructor rolls all its values from the shared Global.RND. The constructor sets position and
 * type first, then derives the name, economy and layout from them. It then draws a district
 * percentage, takes the next value of the global ID counter, and fills fresh wife and loan lists.
 * The economy and the mansion and met flags can be changed later through the public methods.
 */
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
public class SettlementTypeBase
{
    public string Name;
    public GameObject HousePrefab;
    /// <summary>
    /// The center and every district tile must stand on one of these types. CheckSurface returns
    /// false for an empty list, so a type with no biomes never places.
    /// </summary>
    public List<TileType> SpawnBiomes;
    public TileType Type;
    /// <summary>
    /// PlaceSettlements casts both values to int and passes them to Next, which excludes the upper
    /// bound. For example, (2, 5) tries to place 2 to 4 settlements.
    /// </summary>
    public Vector2 AmountRange;
    public float BetweenDistance;
    /// <summary>
    /// Radius in tiles around the center, drawn with an exclusive upper bound, so (1, 3) gives a
    /// radius of 1 or 2.
    /// </summary>
    public Vector2Int SizeRange;
    /// <summary>
    /// Range for SettlementDistrictChance, drawn with an exclusive upper bound.
    /// </summary>
    public Vector2Int DistrictSpawnRange;
    public bool CanSpawn;
    /// <summary>
    /// When set, a tile must also have at least one edge neighbour that is not water.
    /// </summary>
    public bool CheckEarthCorners;
}

public class Settlement
{
    public string Name { get; private set; }

    public TileType Type { get; private set; }

    public Vector2Int Position { get; private set; }

    public Economy Economy { get; private set; }

    public int ID { get; private set; }

    public int SettlementSize { get; private set; }

    /// <summary>
    /// Compared against Next(0, 100) in PlaceSettlementLayout, so a value of 40 keeps about 40
    /// percent of the district tiles that fit.
    /// </summary>
    public int SettlementDistrictChance { get; private set; }

    public SettlementLayout SettlementLayout { get; private set; }

    public List<Wife> Wives { get; private set; }
    
    public List<Loan> Loans { get; private set; }

    public bool HasMansion { get; private set; }
    public bool HasPlayerMet { get; private set; }

    public Settlement(Vector2Int position, TileType type, int size, Vector2Int settlementDistrictRange)
    {
        HasPlayerMet = false;
        HasMansion = false;
        Position = position;
        Type = type;
        Name = GenerateName(Type);
        Economy = new Economy(type);
        SettlementSize = size;
        SettlementLayout = SetSettlementLayout(size, type);
        SettlementDistrictChance = Global.RND.Next(settlementDistrictRange.x, settlementDistrictRange.y);
        // The settlement takes the current counter value and then advances the shared counter.
        // WorldGenerator stores this ID in grid points and uses -1 for tiles that belong to no
        // settlement.
        ID = Global.IDPlacer;
        Global.IDPlacer++;
        // Each of these calls replaces its list instead of adding to it.
        SetWives();
        SetLoans();
    }

    public void MetSettlement() => HasPlayerMet = true;

    public void SetWives()
    {
        Wives = new List<Wife>();
        // Next excludes 4, so each settlement gets 1 to 3 wives.
        int amount = Global.RND.Next(1, 4);
        for (int i = 0; i < amount; i++)
        {
            Wives.Add(new Wife());
        }
    }
    public void SetLoans()
    {
        Loans = new List<Loan>();
        // Draws 1 to 3 loans, and each one is a Debt or a Credit with even odds.
        int amount = Global.RND.Next(1, 4);
        for (int i = 0; i < amount; i++)
        {
            LoanType type = Global.RND.Next(0, 2) == 0 ? LoanType.Debt : LoanType.Credit;
            if (type == LoanType.Debt)
            {
                // Debts and credits differ only in the ranges of their second and
                // third arguments. All upper bounds are exclusive.
                Loans.Add(new Loan(type, Global.RND.Next(150, 1000), Global.RND.Next(100, 350), Global.RND.Next(30, 75)));
            }
            else
            {
                Loans.Add(new Loan(type, Global.RND.Next(150, 1000), Global.RND.Next(120, 250), Global.RND.Next(30, 100)));
            }
        }
    }

    public void SetEconomy(Economy economy)
    {
        Economy = economy;
    }

    public void PutMansion()
    {
        HasMansion = true;
    }

    /// <summary>
    /// Returns a fixed label for each type. Village, Trees, Road and any type without a case all
    /// get the Village label through the fallback below the switch.
    /// </summary>
    public static string GetArchtype(TileType type)
    {
        switch (type)
        {
            case TileType.Village: return "Деревня";
            case TileType.City: return "Город";
            case TileType.Trees: break;
            case TileType.Road: break;
            case TileType.Mine: return "Шахта";
            case TileType.Stronghold: return "Крепость";
            case TileType.Port: return "Порт";
        }
        return "Деревня";
    }
    private SettlementLayout SetSettlementLayout(int size, TileType type)
    {
        // Cities always pick Square or Circle with even odds, whatever their size. Other types do
        // this only when size is above 1, so a radius of 0 or 1 is always Square.
        switch (type)
        {
            case TileType.City:
                return new SettlementLayout[] { SettlementLayout.Square, SettlementLayout.Circle }[Global.RND.Next(0, 2)];
        }
        if (size > 1)
        {
            return new SettlementLayout[] { SettlementLayout.Square, SettlementLayout.Circle }[Global.RND.Next(0, 2)];
        }
        else
        {
            return SettlementLayout.Square;
        }
    }
    private string GenerateName(TileType type)
    {
        string name = "";
        // Each case joins randomly picked fragments. Types with no case here keep the initial
        // value of name.
        switch (type)
        {
            case TileType.Village:
                string[] vsStart = { "Живо", "Куче", "Куж", "По", "Ябло", "Ше", "Куча", "Земля", "Траве", "Зер", "Бор", "Клю", "Малин", "Оль", "Тимо", "Ястре" };
                string[] VsEnd = { "нка", "лье", "левка", "пка", "тня", "чка", "тное", "гря", "ка", "на", "во", "ск", "ево", "мак", "цы", "ха" };
                name = vsStart[Global.RND.Next(0, vsStart.Length)] + VsEnd[Global.RND.Next(0, VsEnd.Length)];
                break;
            case TileType.City:
                string[] csStart1 = { "Живо", "Кало", "По", "Китеж", "А", "О", "И", "У", "Красно", "Черно", "Сребро", "Железо", "Сине", "Жиро", "Светло", "Домо", "Гире", "Подло", "Добро", "Распо", "Флеше", "Славо", "Сило", "Умо", "Хитро", "Древне", "Дивно", "Зелено", "Лесо", "Холмо", "Плато", "Ерше" };
                string[] csEnd1 = { "град", "норд", "як", "дол", "лец", "мец", "мекка", "слав", "яр", "пец", "рад", "дольск", "польск", "горск", "кольск", "га", "го", "личи", "мичи" };
                string[] cAdds = { "Нижний", "Верхний", "Святой", "Большой", "Малый", "Ближний", "Дальний", "Великий" };
                // Next(0, 10) < 2 is true only for 0 or 1, so about one city in five gets a prefix
                // word followed by a space.
                name = (Global.RND.Next(0, 10) < 2 ? cAdds[Global.RND.Next(0, cAdds.Length)] + " " : "") + csStart1[Global.RND.Next(0, csStart1.Length)] + csEnd1[Global.RND.Next(0, csEnd1.Length)];
                break;
            case TileType.Stronghold:
                string[] stStart = { "Оплот", "Крепость", "Замок", "Твердыня", "Цитадель" };
                string[] stMiddles = { "Красный", "Прямой", "Холмистый", "Черный", "Зеленый", "Острый", "Кошачий", "Собачий", "Тупой", "Быстрый", "Летящий", "Разящий", "Синий", "Желтый", "Высокий", "Белый", "Шепчущий" };
                string[] stEnd = { "Клык", "Коголь", "Сокол", "Волк", "Лев", "Тигр", "Орел", "Коршун", "Ястреб", "Медведь", "Зуб", "Меч", "Лук", "Топор", "Щит", "Свет", "Луч" };
                name = stStart[Global.RND.Next(0, stStart.Length)] + " " + stMiddles[Global.RND.Next(0, stMiddles.Length)] + " " + stEnd[Global.RND.Next(0, stEnd.Length)];
                break;
            case TileType.Mine:
                string[] mnStart1 = { "Рудник", "Шахта", "Пещера", "Выкоп", "Ущелье", "Утес", "Дыра", "Каньон", "Жила" };
                string[] mnMids = { "Злато", "Сребро", "Медно", "Бронзо", "Алма", "Рубино", "Земле", "Горно", "Холмо", "Пико", "Глубо" };
                string[] mnEnd = { "копка", "ковка", "лия", "мия", "лин", "ня", "ка", "спа", "почка", "печень", "кров", "покой" };
                // The result is one word, a space, and then two fragments joined with no space
                // between them.
                name = mnStart1[Global.RND.Next(0, mnStart1.Length)] + " " + mnMids[Global.RND.Next(0, mnMids.Length)] + mnEnd[Global.RND.Next(0, mnEnd.Length)];
                break;
            case TileType.Port:
                string[] hrStart = { "Порт", "Верфь", "Причал", "Прибой", "Отдых", "Пристань", "Берег" };
                string[] hrMids = { "Морских", "Речных", "Водных", "Мерзких", "Огненных", "Воздушных", "Великих", "Диких", "Малых", "Огромных", "Взрослых", "Честных" };
                string[] hrEnd = { "Тварей", "Мужчин", "Женщин", "Рыб", "Китов", "Акул", "Осьминогов", "Матросов", "Капитанов", "Коков", "Пушек", "Парусов", "Весел", "Кораблей", "Лодок" };
                name = hrStart[Global.RND.Next(0, hrStart.Length)] + " " + hrMids[Global.RND.Next(0, hrMids.Length)] + " " + hrEnd[Global.RND.Next(0, hrEnd.Length)];
                break;
        }
        return name;
    }
}
