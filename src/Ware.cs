/*
 * Describes a stack of one product type with its quantity, per-type maximum and unit price. Static
 * tables keyed by ProductType give the display name, category label, standard price and stack
 * construction. GetWare is the factory Economy uses; it takes the maximum from its own table and
 * the price from GetWareStandartPrice, so these two tables together define a type's stack.
 */
using System;

public class Ware {
	public ProductType Type { get; private set; }
	public int CurrentCapacity { get; private set; }
	public int MaxCapacity { get; private set; }
	public int StandartPrice { get; private set; }

	/// <summary>
	/// Neither this nor SetCurrentCapacity keeps CurrentCapacity between 0 and MaxCapacity; callers
	/// adjusting it must check the bounds themselves.
	/// </summary>
	public void ChangeCurrentCapacity(int amount) {
		CurrentCapacity += amount;
	}

	public void SetCurrentCapacity(int amount) {
		CurrentCapacity = amount;
	}

	public Ware(ProductType type, int maxCapacity, int currentCapacity, int standartPrice) {
		Type = type;
		MaxCapacity = maxCapacity;
		CurrentCapacity = currentCapacity;
		StandartPrice = standartPrice;
	}

	/// <summary>
	/// Fixed Russian display names by type, except Wife, whose name is read from Player.Wife; types
	/// without a case get "%ERROR%".
	/// </summary>
	public static string GetWareName(ProductType type) {
		switch (type) {
			case ProductType.Wheat:
				return "Пшеница";
			case ProductType.Meat:
				return "Мясо";
			case ProductType.Fish:
				return "Рыба";
			case ProductType.Hop:
				return "Хмель";
			case ProductType.Grape:
				return "Виноград";
			case ProductType.IronOre:
				return "Железная руда";
			case ProductType.SilverOre:
				return "Серебряная руда";
			case ProductType.Wood:
				return "Древесина";
			case ProductType.Leather:
				return "Шкуры";
			case ProductType.Linen:
				return "Лён";
			case ProductType.Bread:
				return "Хлеб";
			case ProductType.DriedMeat:
				return "Вяленое мясо";
			case ProductType.SmokedFish:
				return "Копченая рыба";
			case ProductType.Ale:
				return "Эль";
			case ProductType.Wine:
				return "Вино";
			case ProductType.Jewelry:
				return "Ювелирные украшения";
			case ProductType.Armor:
				return "Броня";
			case ProductType.Weapon:
				return "Оружие";
			case ProductType.Clothes:
				return "Одежда";
			case ProductType.Spice:
				return "Специи";
			case ProductType.Gems:
				return "Драгоценные камни";
			case ProductType.UnicornHorn:
				return "Рог единорога";
			case ProductType.Poison:
				return "Яды";
			case ProductType.Contraband:
				return "Контрабанда";
			case ProductType.FakeDocuments:
				return "Поддельные бумаги";
			case ProductType.Baggage:
				return "Багаж";
			case ProductType.Wife:
				return Player.Wife.Name;
			case ProductType.Child:
				return "Ребенок";
		}

		return "%ERROR%";
	}

	/// <summary>
	/// Groups types into Russian category labels; types without a case, such as Fish or Wood, get a
	/// fallback label.
	/// </summary>
	public static string GetWareArchetype(ProductType type) {
		switch (type) {
			case ProductType.Wheat:
			case ProductType.IronOre:
			case ProductType.Leather:
			case ProductType.Gems:
				return "Сырье";
			case ProductType.Meat:
			case ProductType.Bread:
			case ProductType.Armor:
			case ProductType.Weapon:
				return "Продукт";
			case ProductType.Baggage:
				return "Ваша поклажа";
			case ProductType.Jewelry:
			case ProductType.Spice:
				return "Диковинка";
			case ProductType.Wife:
			case ProductType.Child:
				return "Семья";
		}

		return "НЕВЕДОМАЯ ШТУКА";
	}

	/// <summary>
	/// Unit price per type. Every type without a case, Wheat included, costs 5. Baggage, Wife and
	/// Child cost 0, so Economy.GetBelongingsPrice leaves them out.
	/// </summary>
	public static int GetWareStandartPrice(ProductType type) {
		switch (type) {
			case ProductType.Meat:
				return 10;
			case ProductType.Bread:
				return 15;
			case ProductType.Leather:
				return 40;
			case ProductType.IronOre:
				return 50;
			case ProductType.Gems:
				return 70;
			case ProductType.Weapon:
				return 150;
			case ProductType.Armor:
				return 200;
			case ProductType.Jewelry:
				return 300;
			case ProductType.Spice:
				return 600;
			case ProductType.Baggage:
				return 0;
			case ProductType.Wife:
				return 0;
			case ProductType.Child:
				return 0;
			default:
				return 5;
		}
	}
	
	/// <summary>
	/// Max stack per type: 20 for Wheat, Meat and Bread; 10 for Leather, IronOre and Gems; 5 for
	/// Weapon, Armor and Jewelry; and 3 for Spice.
	/// </summary>
	public static Ware GetWare(ProductType type, int amount) {
		switch (type) {
			case ProductType.Wheat:
				return new Ware(ProductType.Wheat, 20, amount, Ware.GetWareStandartPrice(type));
			case ProductType.Meat:
				return new Ware(ProductType.Meat, 20, amount, Ware.GetWareStandartPrice(type));
			case ProductType.Bread:
				return new Ware(ProductType.Bread, 20, amount, Ware.GetWareStandartPrice(type));
			case ProductType.Leather:
				return new Ware(ProductType.Leather, 10, amount, Ware.GetWareStandartPrice(type));
			case ProductType.IronOre:
				return new Ware(ProductType.IronOre, 10, amount, Ware.GetWareStandartPrice(type));
			case ProductType.Gems:
				return new Ware(ProductType.Gems, 10, amount, Ware.GetWareStandartPrice(type));
			case ProductType.Weapon:
				return new Ware(ProductType.Weapon, 5, amount, Ware.GetWareStandartPrice(type));
			case ProductType.Armor:
				return new Ware(ProductType.Armor, 5, amount, Ware.GetWareStandartPrice(type));
			case ProductType.Jewelry:
				return new Ware(ProductType.Jewelry, 5, amount, Ware.GetWareStandartPrice(type));
			case ProductType.Spice:
				return new Ware(ProductType.Spice, 3, amount, Ware.GetWareStandartPrice(type));
			case ProductType.Baggage:
				// Baggage, Wife and Child ignore amount and are always a single full item.
				return new Ware(ProductType.Baggage, 1, 1, Ware.GetWareStandartPrice(type));
			case ProductType.Wife:
				return new Ware(ProductType.Wife, 1, 1, Ware.GetWareStandartPrice(type));
			case ProductType.Child:
				return new Ware(ProductType.Child, 1, 1, Ware.GetWareStandartPrice(type));
			default:
				// Any other type becomes a Wheat stack. Its price is looked up for the requested
				// type, which falls to the same default of 5, so Fish, for example, yields a ware
				// identical to GetWare(Wheat, amount).
				return new Ware(ProductType.Wheat, 20, amount, Ware.GetWareStandartPrice(type));
		}
	}

	/// <summary>
	/// Shallow copy. All members are an enum and ints, so the copy's quantity changes independently
	/// of the original. The result is an object and must be cast back to Ware.
	/// </summary>
	public object Clone() {
		return MemberwiseClone();
	}
}
