/*
 * Keeps the stock, money and price factors of one trader. That trader is either the player, whose
 * stock array is passed in and whose slot count is fixed at 12, or a settlement whose setup
 * depends on its tile type. The settlement constructor picks specialities, purchased goods, slot
 * count, refill chance, refill interval and a SellRate per product. It may add one extra
 * speciality and one extra purchased good, then calls UpdateCapacity to fill the slots. It hooks
 * ProceedCapacityUpdateTimer to the time manager, so every time step counts down, and at zero the
 * stock is rerolled and the money reset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Economy {
	/// <summary>
	/// Slot count. For settlements it equals Products.Length; for the player it is set to 12
	/// whatever the length of the array passed in.
	/// </summary>
	public int InventoryAmount { get; private set; }
    /// <summary>
    /// One entry per slot, where null marks an empty slot; AddProduct, HasEmptyInProducts and the
    /// Find helpers all rely on that convention.
    /// </summary>
    public Ware[] Products  { get; private set; }
	public List<SellRate> SellRates { get; private set; }
	/// <summary>
	/// Number of time steps between stock rerolls; UpdateCapacity copies it into
	/// CapacityUpdateCurrent to restart the countdown.
	/// </summary>
	public int CapacityUpdateMax { get; private set; }
	public int CapacityUpdateCurrent { get; private set; }
	public int CurrentMoney { get; private set; }
	public bool IsPlayer { get; private set; }
	public TileType SettlementType { get; private set; }
	/// <summary>
	/// Percent chance, per slot and per reroll, that the slot receives new stock instead of being
	/// cleared.
	/// </summary>
	public int UpdateCapacityChance { get; private set; }
	
    /// <summary>
    /// The ten tradeable types that random picks draw from, both for the extra speciality and
    /// purchase rolls in the constructor and for the one-in-ten off-speciality stock in
    /// UpdateCapacity.
    /// </summary>
    private List<ProductType> ProductTypes;
	/// <summary>
	/// Filled only by the settlement constructor; the player constructor leaves this and
	/// ProductPurchasing null.
	/// </summary>
	public List<ProductType> ProductSpecialities;
	public List<ProductType> ProductPurchasing;

	public void ChangeMoney(int amount) {
		CurrentMoney += amount;
	}

	public void SetMoney(int amount) {
		CurrentMoney = amount;
	}
	
	/// <summary>
	/// Handler for TimeManager.OnProceedTime; the action type is not used. Each call takes one step
	/// off the countdown, and the step that lands exactly on zero triggers a reroll, which also
	/// restarts the countdown.
	/// </summary>
	public void ProceedCapacityUpdateTimer(GameActionType type) {
        CapacityUpdateCurrent--;
		
		if (CapacityUpdateCurrent == 0) {
			UpdateCapacity();
		}
	}

    /// <summary>
    /// Restarts the countdown, then rerolls every slot. Each slot either gets a new ware of random
    /// fill or is emptied, so old stock never carries over into the new roll.
    /// </summary>
    public void UpdateCapacity() {
        CapacityUpdateCurrent = CapacityUpdateMax;
		
		for (int i = 0; i < Products.Length; i++) {
			if (Global.RND.Next(0, 100) < UpdateCapacityChance) {
				// One pick in ten comes from all ten ProductTypes and the rest from
				// ProductSpecialities, so a settlement mostly stocks its own specialities.
				ProductType randomProductType = (Global.RND.Next(0, 10) == 0) ? (ProductTypes[Global.RND.Next(0, ProductTypes.Count)]) : (ProductSpecialities[Global.RND.Next(0, ProductSpecialities.Count)]);
				Products[i] = Ware.GetWare(randomProductType, 0);
				// The lower bound 1 keeps a stocked slot from being drawn empty, and the upper
				// bound passed is one above MaxCapacity so a full stack can be rolled.
				Products[i].SetCurrentCapacity(Global.RND.Next(1, Products[i].MaxCapacity + 1));
			}
			else {
				Products[i] = null;
			}
		}

		// Money is replaced, not added to, so whatever the settlement gained or lost through trade
		// is reset at each reroll.
		UpdateSettlementMoney();
    }
	
	/// <summary>
	/// Puts a new ware in the first empty slot from the front; if every slot is taken, the goods
	/// are dropped without notice. The amount is not checked against the type's MaxCapacity, and no
	/// existing stack of the same type is topped up.
	/// </summary>
	public void AddProduct(ProductType productType, int amount) {
		int empty = FindEmptyIndexInProducts(false);
		
		if (empty != -1) {
			Products[empty] = Ware.GetWare(productType, amount);
		}
    }

	/// <summary>
	/// Sums price times quantity over occupied slots, skipping zero-priced items such as Baggage,
	/// Wife and Child. For example, 2 Spice at 600 and 10 Bread at 15 give 1200 + 150 = 1350.
	/// </summary>
	public int GetBelongingsPrice() {
		int result = 0;
		
		for (int i = 0; i < Products.Length; i++) {
			if (Products[i] != null && Products[i].StandartPrice > 0) {
				result += Products[i].StandartPrice * Products[i].CurrentCapacity;
			}
		}
		
		return result;
	}

    /// <summary>
    /// Player economy: stores the given array itself and the given starting money. Specialities,
    /// purchase lists and the time subscription stay unset, so the time manager does not reroll
    /// this stock.
    /// </summary>
    public Economy(Ware[] products, int startingMoney) {
        ProductTypes = new List<ProductType> {
            ProductType.Wheat, ProductType.Meat, ProductType.IronOre, ProductType.Gems, ProductType.Leather,
            ProductType.Bread, ProductType.Jewelry, ProductType.Weapon, ProductType.Armor, ProductType.Spice
        };
        CapacityUpdateMax = 1;
        CurrentMoney = startingMoney;
        Products = products;
        InventoryAmount = 12;
        SellRates = new List<SellRate>();
		IsPlayer = true;
	}	
	
    /// <summary>
    /// Settlement economy. SettlementType is set first because the final UpdateCapacity call reads
    /// it through UpdateSettlementMoney. Each switch branch must create Products and
    /// ProductSpecialities before that call.
    /// </summary>
    public Economy(TileType type) {
        ProductTypes = new List<ProductType> {
            ProductType.Wheat, ProductType.Meat, ProductType.IronOre, ProductType.Gems, ProductType.Leather,
            ProductType.Bread, ProductType.Jewelry, ProductType.Weapon, ProductType.Armor, ProductType.Spice
        };
		SettlementType = type;

		// From here every time step reaches ProceedCapacityUpdateTimer for this economy.
		Global.TimeManager.OnProceedTime += ProceedCapacityUpdateTimer;
		IsPlayer = false;

		// Each branch sets the same group of fields. The first SellRate factor is drawn as
		// hundredths by group: Next(50, 75) for specialities, Next(125, 175) for purchased goods
		// and Next(90, 110) for the rest. The other three factors use the same ranges for every
		// product.
		switch (type) {
			case TileType.Village:
			// Village settings also serve any tile type that has no case of its own.
			default: {
				ProductSpecialities = new List<ProductType> { ProductType.Wheat, ProductType.Leather };
				ProductPurchasing = new List<ProductType> { ProductType.Bread, ProductType.Meat, ProductType.Spice };
				CapacityUpdateMax = Global.RND.Next(60, 120);
				InventoryAmount = Global.RND.Next(2, 5);
				Products = new Ware[InventoryAmount];
				UpdateCapacityChance = Global.RND.Next(50, 75);
				SellRates = new List<SellRate> {
					new SellRate(ProductType.Wheat, Global.RND.Next(50, 75) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.Leather, Global.RND.Next(50, 75) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.Bread, Global.RND.Next(125, 175) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.Meat, Global.RND.Next(125, 175) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.Spice, Global.RND.Next(125, 175) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.IronOre, Global.RND.Next(90, 110) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.Gems, Global.RND.Next(90, 110) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.Jewelry, Global.RND.Next(90, 110) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.Weapon, Global.RND.Next(90, 110) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.Armor, Global.RND.Next(90, 110) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f)
				};
				break;
			}
			case TileType.City: {
				ProductSpecialities = new List<ProductType> { ProductType.Bread, ProductType.Meat };
				ProductPurchasing = new List<ProductType> { ProductType.Wheat, ProductType.Gems, ProductType.Jewelry };
				CapacityUpdateMax = Global.RND.Next(150, 250);
				InventoryAmount = Global.RND.Next(4, 9);
				Products = new Ware[InventoryAmount];
				UpdateCapacityChance = Global.RND.Next(35, 75);
				SellRates = new List<SellRate> {
					new SellRate(ProductType.Bread, Global.RND.Next(50, 75) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.Meat, Global.RND.Next(50, 75) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.Wheat, Global.RND.Next(125, 175) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.Gems, Global.RND.Next(125, 175) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.Jewelry, Global.RND.Next(125, 175) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.IronOre, Global.RND.Next(90, 110) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.Armor, Global.RND.Next(90, 110) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.Leather, Global.RND.Next(90, 110) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.Weapon, Global.RND.Next(90, 110) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.Spice, Global.RND.Next(90, 110) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f)
				};
				break;
			}
			case TileType.Port: {
				ProductSpecialities = new List<ProductType> { ProductType.Spice, ProductType.Jewelry };
				ProductPurchasing = new List<ProductType> { ProductType.Leather, ProductType.Weapon, ProductType.Armor };
				CapacityUpdateMax = Global.RND.Next(250, 350);
				InventoryAmount = Global.RND.Next(4, 9);
				Products = new Ware[InventoryAmount];
				UpdateCapacityChance = Global.RND.Next(40, 85);
				SellRates = new List<SellRate> {
					new SellRate(ProductType.Spice, Global.RND.Next(50, 75) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.Jewelry, Global.RND.Next(50, 75) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.Leather, Global.RND.Next(125, 175) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.Weapon, Global.RND.Next(125, 175) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.Armor, Global.RND.Next(125, 175) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.IronOre, Global.RND.Next(90, 110) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.Meat, Global.RND.Next(90, 110) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.Bread, Global.RND.Next(90, 110) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.Wheat, Global.RND.Next(90, 110) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.Gems, Global.RND.Next(90, 110) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f)
				};
				break;
			}
			case TileType.Mine: {
				ProductSpecialities = new List<ProductType> { ProductType.Gems, ProductType.IronOre };
				ProductPurchasing = new List<ProductType> { ProductType.Meat, ProductType.Weapon, ProductType.Bread };
				CapacityUpdateMax = Global.RND.Next(40, 80);
				InventoryAmount = Global.RND.Next(2, 4);
				Products = new Ware[InventoryAmount];
				UpdateCapacityChance = Global.RND.Next(75, 100);
				SellRates = new List<SellRate> {
					new SellRate(ProductType.Gems, Global.RND.Next(50, 75) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.IronOre, Global.RND.Next(50, 75) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.Meat, Global.RND.Next(125, 175) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.Weapon, Global.RND.Next(125, 175) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.Bread, Global.RND.Next(125, 175) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.Jewelry, Global.RND.Next(90, 110) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.Leather, Global.RND.Next(90, 110) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.Armor, Global.RND.Next(90, 110) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.Wheat, Global.RND.Next(90, 110) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.Spice, Global.RND.Next(90, 110) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f)
				};
				break;
			}
			case TileType.Stronghold: {
				ProductSpecialities = new List<ProductType> { ProductType.Weapon, ProductType.Armor };
				ProductPurchasing = new List<ProductType> { ProductType.IronOre, ProductType.Meat, ProductType.Bread };
				CapacityUpdateMax = Global.RND.Next(100, 200);
				InventoryAmount = Global.RND.Next(2, 9);
				Products = new Ware[InventoryAmount];
				UpdateCapacityChance = Global.RND.Next(25, 60);
				SellRates = new List<SellRate> {
					new SellRate(ProductType.Weapon, Global.RND.Next(50, 75) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.Armor, Global.RND.Next(50, 75) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.IronOre, Global.RND.Next(125, 175) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.Meat, Global.RND.Next(125, 175) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.Bread, Global.RND.Next(125, 175) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.Jewelry, Global.RND.Next(90, 110) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.Leather, Global.RND.Next(90, 110) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.Gems, Global.RND.Next(90, 110) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.Wheat, Global.RND.Next(90, 110) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f),
					new SellRate(ProductType.Spice, Global.RND.Next(90, 110) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f)
				};
				break;
			}
		}

		// One chance in five to add a random extra speciality. If it is added, its SellRate is
		// replaced by one drawn from the speciality range and moved to the end of the list.
		// ProductPurchasing is not checked here, so the type may then sit in both lists.
		if (Global.RND.Next(0, 5) == 0) {
			ProductType randomProduct = ProductTypes[Global.RND.Next(0, ProductTypes.Count)];

			if (!ProductSpecialities.Contains(randomProduct)) {
				ProductSpecialities.Add(randomProduct);
				int sellRate = SellRates.FindIndex(x => x.Type == randomProduct);

				if (sellRate != -1) {
					SellRates.RemoveAt(sellRate);
					SellRates.Add(new SellRate(randomProduct, Global.RND.Next(50, 75) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f));
				}
			}
		}

		// Another one-in-five roll, for an extra purchased good. It is skipped if the pick is
		// already bought or is a speciality; otherwise its rate is redrawn from the purchase
		// range.
		if (Global.RND.Next(0, 5) == 0) {
			ProductType randomProduct = ProductTypes[Global.RND.Next(0, ProductTypes.Count)];

			if (!ProductPurchasing.Contains(randomProduct) && !ProductSpecialities.Contains(randomProduct)) {
				ProductPurchasing.Add(randomProduct);
				int sellRate = SellRates.FindIndex(x => x.Type == randomProduct);

				if (sellRate != -1) {
					SellRates.RemoveAt(sellRate);
					SellRates.Add(new SellRate(randomProduct, Global.RND.Next(125, 175) / 100f, Global.RND.Next(5, 25) / 100f, Global.RND.Next(8, 12) / 100f, Global.RND.Next(175, 225) / 100f));
				}
			}
		}

		// Fills the stock and sets the starting money; CapacityUpdateCurrent gets its first value
		// here.
		UpdateCapacity();
	}

	/// <summary>
	/// Money a settlement of the given type receives at creation and at each reroll; types without
	/// a case get the Village range.
	/// </summary>
	public static int GetSettlementMoney(TileType type) {
		switch (type) {
			case TileType.Village:
				return Global.RND.Next(800, 1500);
			case TileType.City:
				return Global.RND.Next(2500, 7000);
			case TileType.Mine:
				return Global.RND.Next(1000, 1200);
			case TileType.Stronghold:
				return Global.RND.Next(2500, 3000);
			case TileType.Port:
				return Global.RND.Next(3500, 8000);
		}
		
		return Global.RND.Next(800, 1500);
	}

	public void UpdateSettlementMoney() {
		CurrentMoney = GetSettlementMoney(SettlementType);
	}

	/// <summary>
	/// Returns the first stack of the type that still has room, so a caller can add to it. Full
	/// stacks and other types are skipped, and when nothing matches it logs and returns null.
	/// </summary>
	public Ware FindWareByTypeCapacity(ProductType type) {
		for (int i=0;i<Products.Length;i++) {
			if (Products[i] != null && Products[i].Type == type && Products[i].CurrentCapacity < Products[i].MaxCapacity) {
				return Products[i];
			}
		}
		
		Debug.Log("No warez");
		return null;
	}

	/// <summary>
	/// Matches type and exact quantity and returns the slot index, or -1 without logging.
	/// </summary>
	public int FindWareIndexByTypeCapacity(ProductType type, int capacity) {
		for (int i=0;i<Products.Length;i++) {
			if (Products[i] != null && Products[i].Type == type && Products[i].CurrentCapacity == capacity) {
				return i;
			}
		}
		
		return -1;
	}

	public bool HasEmptyInProducts() {
		for (int i=0;i<Products.Length;i++) {
			if (Products[i] == null) {
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Scans from the front, or from the back when isBackwards is set, and returns the first null
	/// slot. For 4 slots going backwards, start 3, end -1 and step -1 visit 3, 2, 1, 0. With no
	/// slots, start equals end in both directions and the loop does not run. Logs and returns -1
	/// when every slot is filled.
	/// </summary>
	public int FindEmptyIndexInProducts(bool isBackwards) {
		int start = (isBackwards) ? Products.Length - 1 : 0;
		int end = (isBackwards) ? -1 : Products.Length;
		int step = (isBackwards) ? -1 : 1;
		
		for (int i=start;i!=end;i+=step) {
			if (Products[i] == null) {
				return i;
			}
		}

		Debug.Log("No warez");
		return -1;
	}
}
