/*
 * Builds a tile world into the shared Global grids and then spawns it as GameObjects. ClearWorld
 * allocates the grids at worldSize and must run before GenerateWorld. GenerateWorld fills the
 * grids in a fixed order: landscape tiles from layered Perlin noise, trees on dry land below the
 * mountains, each enabled settlement type, and then roads joining the settlement centers. Base
 * tiles live in WorldObjectGrid, at most one extra object per tile lives in AddObjectGrid, and
 * travel costs live in PathfinderGrid; each later step overwrites the cells it places objects on.
 * InstantiateWorld reads the finished grids, creates the scene objects and picks road shapes from
 * their neighbours.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class WorldGenerator : MonoBehaviour
{
    #region Fields
    Queue<System.Action> mainThreadActions = new Queue<System.Action>();
    [SerializeField] Vector2Int worldSize;
    [SerializeField] GameObject earthPrefab;
    [SerializeField] GameObject waterPrefab;
    [SerializeField] GameObject mountainPrefab;
    [SerializeField] GameObject mountainPeakPrefab;
    [SerializeField] GameObject treePrefab;
    [SerializeField] GameObject cityHousePrefab;
    [SerializeField] GameObject villagePrefab;
    [SerializeField] List<GameObject> roadPrefabs;
    /// <summary>
    /// World position of grid cell (0, 0). Cell (x, y) is placed at worldPivot + (x, 0, y) *
    /// cubeSize.
    /// </summary>
    [SerializeField] Vector3 worldPivot;
    [SerializeField] float cubeSize;

    [SerializeField] List<GenerationLayer> generationLayers;
    /// <summary>
    /// Scales the summed landscape noise but not mediumLevel, so raising it pushes more tiles past
    /// the water and mountain thresholds.
    /// </summary>
    [SerializeField] float globalScaler;
    [SerializeField] bool isFixedOffset;
    /// <summary>
    /// These three levels are factors that GetPrefab multiplies by mediumLevel to get its
    /// thresholds.
    /// </summary>
    [SerializeField] float waterLevel;
    [SerializeField] float mountainLevel;
    [SerializeField] float mountainPeakLevel;

    [Space]
    [Header("Civilization")]
    [SerializeField] List<SettlementTypeBase> settlementTypes;
    [SerializeField] Vector2 villagesAmount;
    [SerializeField] Vector2 citiesAmount;
    /// <summary>
    /// Measured between settlement centers only. The check is inclusive, so a candidate at exactly
    /// this distance is rejected.
    /// </summary>
    [SerializeField] float citiesBetweenDistance;
    /// <summary>
    /// Used for every pair of settlements that are not both cities.
    /// </summary>
    [SerializeField] float vllagesBetweenDistance;
    [SerializeField] Vector2Int citySizeRange;
    [SerializeField] Vector2Int villageSizeRange;
    [SerializeField] Vector2Int cityDistrictSpawnRange;
    [SerializeField] Vector2Int villageDistrictSpawnRange;
    [SerializeField] bool placeRoads;

    [Space]
    [Header("Forest")]
    [SerializeField] Vector2 forestAmount;
    /// <summary>
    /// Compared directly with the forest noise, without scaling by mediumLevel.
    /// </summary>
    [SerializeField] float treeLevel;
    [SerializeField] List<GenerationLayer> forestGenerationLayers;

    private Pathfinder pathfinder;
    #endregion

    private void Awake()
    {
        // Publishes the pivot and cube size to Global so that other code can map grid cells to
        // world positions.
        Global.WorldPivot = worldPivot;
        Global.CubeSize = cubeSize;
        Global.GameState = GameState.Menu;
    }

    public void ClearWorld()
    {
        // The old instances are destroyed using the previous grid's dimensions before the grids
        // are reallocated. This way every old cell is still visited even if worldSize changed
        // between runs.
        if (Global.WorldObjectGrid != null)
        {
            for (int y = 0; y < Global.WorldObjectGrid.GetLength(1); y++)
            {
                for (int x = 0; x < Global.WorldObjectGrid.GetLength(0); x++)
                {
                    Destroy(Global.AddInstanceGrid[x, y]);
                    Destroy(Global.WorldInstanceGrid[x, y]);
                }
            }
        }
        // New grids start with null entries, which InstantiateWorld and the road code treat as "no
        // object". The weight grid starts at 0.
        Global.WorldObjectGrid = new WorldPoint[worldSize.x, worldSize.y];
        Global.WorldInstanceGrid = new GameObject[worldSize.x, worldSize.y];
        Global.AddObjectGrid = new WorldPoint[worldSize.x, worldSize.y];
        Global.AddInstanceGrid = new GameObject[worldSize.x, worldSize.y];
        Global.PathfinderGrid = new float[worldSize.x, worldSize.y];
        Global.Settlements.Clear();
    }
    public void GenerateWorld()
    {
        Global.GameState = GameState.Menu;
        Global.WorldSize = worldSize;
        // Offsets are redrawn on every run before any sampling. With isFixedOffset, every layer
        // samples from (0, 0), so the same settings give the same terrain and forest.
        foreach (var item in generationLayers)
        {
            item.SetOffset(isFixedOffset);
        }
        foreach (var item in forestGenerationLayers)
        {
            item.SetOffset(isFixedOffset);
        }
        GlobalThreader.Threader.SetupLoadingBar(worldSize.x * worldSize.y, "Генерация ландшафта");
        // The order matters. The forest reads the landscape tile types, settlements overwrite
        // trees in AddObjectGrid, and roads need the settlement list and the weights written by
        // the earlier steps.
        GenerateLandscape();
        GlobalThreader.Threader.SetupLoadingBar(worldSize.x * worldSize.y, "Генерация леса");
        PlaceForest();
        foreach (var item in settlementTypes)
        {
            if (item.CanSpawn == false) continue;
            // The bar is sized to the maximum count, but AddLoadingBar runs only once per placed
            // settlement, so the bar may not fill.
            GlobalThreader.Threader.SetupLoadingBar(item.AmountRange.y, "Генерация: " + item.Name);
            PlaceSettlements(item);
        }
        if (placeRoads == true) PlaceRoads();
    }

    private void GenerateLandscape()
    {
        for (int y = 0; y < worldSize.y; y++)
        {
            for (int x = 0; x < worldSize.x; x++)
            {
                float medLevel;
                // Coordinates are normalized to 0..1, so the world keeps the same shape at any
                // worldSize; each layer's NoiseScale controls the detail.
                float noise = ApplyLayers(generationLayers, (float)x / worldSize.x, (float)y / worldSize.y, out medLevel);
                bool isWater;
                TileType type;
                GameObject prefab = GetPrefab(noise, medLevel, out isWater, out type);
                // The last argument, -1, marks a tile that belongs to no settlement.
                Global.WorldObjectGrid[x, y] = new WorldPoint(new Vector3(x, 0, y), prefab, isWater, type, medLevel, noise, -1);
                Global.PathfinderGrid[x, y] = GetPathfinderWeightValues(type, noise, medLevel);
                GlobalThreader.Threader.AddLoadingBar();
            }
        }
    }
    public void InstantiateWorld()
    {
        for (int y = 0; y < worldSize.y; y++)
        {
            for (int x = 0; x < worldSize.x; x++)
            {
                GameObject instance = Instantiate(Global.WorldObjectGrid[x, y].Prefab, worldPivot + Global.WorldObjectGrid[x, y].Position * cubeSize, Quaternion.identity);
                Global.WorldInstanceGrid[x, y] = instance;
                if (Global.WorldObjectGrid[x, y].IsWater == true)
                {
                    // Water cells are raised by the water threshold itself. mediumLevel depends
                    // only on the layer settings, not on position, so all water sits at one
                    // height.
                    instance.transform.position = instance.transform.position + new Vector3(0, Global.WorldObjectGrid[x, y].MediumLevel * waterLevel, 0);
                }
                else
                {
                    instance.transform.position = instance.transform.position + new Vector3(0, Global.WorldObjectGrid[x, y].YPos, 0);
                }
                instance.transform.parent = transform;
                if (Global.AddObjectGrid[x, y] != null)
                {
                    GameObject prefabObject = Global.AddObjectGrid[x, y].Prefab;
                    Quaternion euler = Quaternion.identity;
                    if (Global.AddObjectGrid[x, y].Type == TileType.Road)
                    {
                        // Road shape and rotation are chosen here, after every road exists,
                        // because they depend on the neighbouring tiles.
                        prefabObject = GetRoadPrefab(new Vector2Int(x, y), out euler);
                    }

                    // Extra objects are placed 0.4 units above their tile.
                    GameObject addinstance = Instantiate(prefabObject, instance.transform.position + new Vector3(0, 0.4f, 0), euler);
                    addinstance.transform.parent = transform;
                    Global.AddInstanceGrid[x, y] = addinstance;
                }
            }
        }
    }
    private void PlaceSettlements(SettlementTypeBase settlementType)
    {
        List<Settlement> sets = new List<Settlement>();
        // The count is drawn once. Next excludes the upper bound, so AmountRange.y itself is never
        // reached.
        for (int i = 0, amount = Global.RND.Next((int)settlementType.AmountRange.x, (int)settlementType.AmountRange.y); i < amount; i++)
        {
            bool done = false;
            Vector2Int position;
            int count = 0;
            // Tries up to 1000 random cells. A cell is accepted only if it keeps its distance from
            // every existing center and stands on an allowed biome.
            do
            {
                done = true;
                position = new Vector2Int(Global.RND.Next(0, worldSize.x), Global.RND.Next(0, worldSize.y));
                if (!CheckDistances(position, settlementType.Type) || !CheckSurface(position, settlementType.SpawnBiomes, settlementType.CheckEarthCorners))
                {
                    done = false;
                    count++;
                }
            } while (!done && count < 1000);
            // After 1000 failures this settlement is skipped, so fewer settlements than the drawn
            // amount can appear.
            if (count >= 1000)
            {
                continue;
            }
            else
            {
                int size = Global.RND.Next(settlementType.SizeRange.x, settlementType.SizeRange.y);
                Settlement settlement = new Settlement(position, settlementType.Type, size, settlementType.DistrictSpawnRange);
                Global.Settlements.Add(settlement);
                sets.Add(settlement);
                // The center tile is always claimed, without the district roll.
                Global.AddObjectGrid[position.x, position.y] = new WorldPoint(new Vector3(position.x, 0, position.y), settlementType.HousePrefab, false, settlementType.Type, 0, 0, settlement.ID);
                Global.PathfinderGrid[position.x, position.y] = GetPathfinderWeightValues(settlementType.Type, Global.WorldObjectGrid[position.x, position.y].YPos, Global.WorldObjectGrid[position.x, position.y].MediumLevel);

                // Scans the box of radius size around the center, clamped to the world. For
                // example, size 2 at (0, 5) covers x from 0 to 2 and y from 3 to 7.
                for (int y = Mathf.Clamp(position.y - size, 0, worldSize.y - 1); y <= Mathf.Clamp(position.y + size, 0, worldSize.y - 1); y++)
                {
                    for (int x = Mathf.Clamp(position.x - size, 0, worldSize.x - 1); x <= Mathf.Clamp(position.x + size, 0, worldSize.x - 1); x++)
                    {
                        if (PlaceSettlementLayout(settlement, settlementType, x, y))
                        {
                            Global.AddObjectGrid[x, y] = new WorldPoint(new Vector3(x, 0, y), settlementType.HousePrefab, false, settlementType.Type, 0, 0, settlement.ID);
                            Global.PathfinderGrid[x, y] = GetPathfinderWeightValues(settlementType.Type, Global.WorldObjectGrid[x, y].YPos, Global.WorldObjectGrid[x, y].MediumLevel);
                        }
                    }
                }
                GlobalThreader.Threader.AddLoadingBar();
            }
        }
        // One random city from this call gets the mansion.
        if (settlementType.Type == TileType.City && sets.Count > 0)
        {
            sets[Global.RND.Next(0, sets.Count)].PutMansion();
        }
    }
    /// <summary>
    /// In a Square layout, a tile fits anywhere in the box if its surface passes. In a Circle
    /// layout, it must also lie within Euclidean distance size of the center: with size 2, offset
    /// (2, 0) is inside but (2, 1), at about 2.24, is outside. A tile that fits is then kept with
    /// SettlementDistrictChance percent odds.
    /// </summary>
    private bool PlaceSettlementLayout(Settlement settlement, SettlementTypeBase typeBase, int x, int y)
    {
        bool fits = false;
        switch (settlement.SettlementLayout)
        {
            case SettlementLayout.Square:
                if (CheckSurface(new Vector2Int(x, y), typeBase.SpawnBiomes, typeBase.CheckEarthCorners))
                {
                    fits = true;
                }
                break;
            case SettlementLayout.Circle:
                if (Vector2.Distance(new Vector2(x, y), new Vector2(settlement.Position.x, settlement.Position.y)) <= settlement.SettlementSize)
                {
                    if (CheckSurface(new Vector2Int(x, y), typeBase.SpawnBiomes, typeBase.CheckEarthCorners))
                    {
                        fits = true;
                    }
                }
                break;
        }
        if (fits && Global.RND.Next(0, 100) < settlement.SettlementDistrictChance)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    private void PlaceRoads()
    {
        // GraphConnector receives the current weight grid, which already includes the forest and
        // settlement costs.
        GraphConnector graphConnector = new GraphConnector(Global.PathfinderGrid);
        List<Vector2Int> positions = new List<Vector2Int>();
        List<List<Vector2Int>> paths;
        // Only settlement centers are joined, in the order they appear in Global.Settlements.
        foreach (var item in Global.Settlements)
        {
            positions.Add(item.Position);
        }
        paths = graphConnector.ConnectGraphPoints(positions);
        GlobalThreader.Threader.SetupLoadingBar(paths.Count, "Прокладка дорог");
        foreach (var item in paths)
        {
            for (int i = 0; i < item.Count; i++)
            {
                if (Global.AddObjectGrid[item[i].x, item[i].y] != null)
                {
                    // Roads pass through settlements without replacing their tiles. Village and
                    // city tiles still count as connections in GetRoadPrefab.
                    if (Global.AddObjectGrid[item[i].x, item[i].y].SettlementID != -1) continue;
                }
                // Every road cell gets roadPrefabs[0] for now, replacing any trees or earlier road
                // on that cell. InstantiateWorld picks the actual shape later.
                Global.AddObjectGrid[item[i].x, item[i].y] = new WorldPoint(new Vector3(item[i].x, 0, item[i].y), roadPrefabs[0], false, TileType.Road, 0, 0, -1);
                Global.PathfinderGrid[item[i].x, item[i].y] = GetPathfinderWeightValues(TileType.Road, Global.WorldObjectGrid[item[i].x, item[i].y].YPos, Global.WorldObjectGrid[item[i].x, item[i].y].MediumLevel);
            }
            GlobalThreader.Threader.AddLoadingBar();
        }
    }
    private GameObject GetRoadPrefab(Vector2Int pos, out Quaternion euler)
    {
        euler = Quaternion.Euler(0, 0, 0);
        // Counts the four edge neighbours that hold a road, village or city. Right is +x, forward
        // is +y, left is -x and backward is -y. With no neighbours, the method falls through to
        // roadPrefabs[0] with no rotation.
        int sum = 0;
        sum += GetRoadPos(pos, 1, 0, out bool right);
        sum += GetRoadPos(pos, 0, 1, out bool forward);
        sum += GetRoadPos(pos, -1, 0, out bool left);
        sum += GetRoadPos(pos, 0, -1, out bool backward);
        switch (sum)
        {
            case 1:
                // A single neighbour uses roadPrefabs[0], turned 90 degrees when the neighbour
                // lies along y.
                if (forward == true || backward == true) euler = Quaternion.Euler(0, 90, 0);
                if (left == true || right == true) euler = Quaternion.Euler(0, 0, 0);
                return roadPrefabs[0];
            case 2:
                if (forward == true && backward == true)
                {
                    euler = Quaternion.Euler(0, 90, 0);
                    return roadPrefabs[0];
                }
                if (left == true && right == true)
                {
                    euler = Quaternion.Euler(0, 0, 0);
                    return roadPrefabs[0];
                }
                // Two neighbours at a right angle use roadPrefabs[1], rotated by the pair; for
                // example, forward and right give 270 degrees.
                if (forward == true && left == true) euler = Quaternion.Euler(0, 180, 0);
                if (forward == true && right == true) euler = Quaternion.Euler(0, 270, 0);
                if (backward == true && left == true) euler = Quaternion.Euler(0, 90, 0);
                if (backward == true && right == true) euler = Quaternion.Euler(0, 0, 0);
                return roadPrefabs[1];
            case 3:
                // Three neighbours use roadPrefabs[2], rotated by the one missing side: 0 degrees
                // for missing left, 90 for forward, 180 for right and 270 for backward.
                if (left == false) euler = Quaternion.Euler(0, 0, 0);
                if (forward == false) euler = Quaternion.Euler(0, 90, 0);
                if (right == false) euler = Quaternion.Euler(0, 180, 0);
                if (backward == false) euler = Quaternion.Euler(0, 270, 0);
                return roadPrefabs[2];
            case 4:
                // Four neighbours need a fourth entry in roadPrefabs.
                return roadPrefabs[3];
        }
        return roadPrefabs[0];
    }
    private int GetRoadPos(Vector2Int pos, int x, int y, out bool direction)
    {
        // Cells outside the world count as not connected. Stronghold, Mine and Port tiles do not
        // count either.
        if (pos.x + x >= 0 && pos.y + y >= 0 && pos.x + x < worldSize.x && pos.y + y < worldSize.y)
        {
            if (Global.AddObjectGrid[pos.x + x, pos.y + y] != null)
            {
                if (Global.AddObjectGrid[pos.x + x, pos.y + y].Type == TileType.Road || Global.AddObjectGrid[pos.x + x, pos.y + y].Type == TileType.Village || Global.AddObjectGrid[pos.x + x, pos.y + y].Type == TileType.City)
                {
                    direction = true;
                    return 1;
                }
            }
        }
        direction = false;
        return 0;
    }
    private bool CheckDistances(Vector2Int position, TileType type)
    {
        // Compares against every center already in Global.Settlements, including those placed for
        // earlier types. Example: with citiesBetweenDistance 10 and an existing city at (0, 0), a
        // candidate city at (6, 8) is exactly 10 away and is rejected.
        foreach (var item in Global.Settlements)
        {
            if (item.Type == TileType.City && type == TileType.City)
            {
                if (Vector2.Distance(item.Position, position) <= citiesBetweenDistance)
                {
                    return false;
                }
                continue;
            }
            if (Vector2.Distance(item.Position, position) <= vllagesBetweenDistance)
            {
                return false;
            }
        }
        return true;
    }
    private bool CheckEarthCorners(Vector2Int position)
    {
        // Returns true as soon as one of the four edge neighbours is not water. At the border the
        // clamped index falls back on the tile itself, so at x = worldSize.x - 1 the right-hand
        // check reads the tile's own type.
        if (Global.WorldObjectGrid[Mathf.Clamp(position.x + 1, 0, worldSize.x - 1), position.y].Type != TileType.Water)
        {
            return true;
        }
        if (Global.WorldObjectGrid[Mathf.Clamp(position.x - 1, 0, worldSize.x - 1), position.y].Type != TileType.Water)
        {
            return true;
        }
        if (Global.WorldObjectGrid[position.x, Mathf.Clamp(position.y + 1, 0, worldSize.y - 1)].Type != TileType.Water)
        {
            return true;
        }
        if (Global.WorldObjectGrid[position.x, Mathf.Clamp(position.y - 1, 0, worldSize.y - 1)].Type != TileType.Water)
        {
            return true;
        }
        return false;
    }
    private bool CheckSurface(Vector2Int position, List<TileType> tiles, bool checkEarthCorners)
    {
        // Accepts x from 1 to worldSize.x - 1, and y likewise, so row 0 and column 0 always fail.
        // Inside that range, the tile's type must be in the list, and the neighbour check applies
        // only when requested.
        if (position.x > 0 && position.y > 0 && position.x < worldSize.x && position.y < worldSize.y)
        {
            foreach (var item in tiles)
            {
                if (Global.WorldObjectGrid[position.x, position.y].Type == item)
                {
                    if (checkEarthCorners) return CheckEarthCorners(position);
                    return true;
                }
            }
        }
        return false;
    }
    private void PlaceForest()
    {
        for (int y = 0; y < worldSize.y; y++)
        {
            for (int x = 0; x < worldSize.x; x++)
            {
                float medLevel;
                // The forest uses its own layer list with its own offsets. Trees go on any tile
                // that is not water, mountain or peak where the forest noise reaches treeLevel.
                float noise = ApplyLayers(forestGenerationLayers, (float)x / worldSize.x, (float)y / worldSize.y, out medLevel);
                if (Global.WorldObjectGrid[x, y].Type != TileType.Water && Global.WorldObjectGrid[x, y].Type != TileType.Mountain && Global.WorldObjectGrid[x, y].Type != TileType.MountainPeak && noise >= treeLevel)
                {
                    Global.AddObjectGrid[x, y] = new WorldPoint(new Vector3(x, 0, y), treePrefab, false, TileType.Trees, 0, 0, -1);
                    // Trees cost 1.5 to cross.
                    Global.PathfinderGrid[x, y] = GetPathfinderWeightValues(TileType.Trees, Global.WorldObjectGrid[x, y].YPos, Global.WorldObjectGrid[x, y].MediumLevel);
                }
                GlobalThreader.Threader.AddLoadingBar();
            }
        }
    }

    private GameObject GetPrefab(float pos, float mediumLevel, out bool isWater, out TileType tile)
    {
        isWater = false;
        tile = TileType.Earth;
        // Thresholds scale with mediumLevel and are tested in the order water, peak, mountain, so
        // the highest band reached wins. Example: mediumLevel 2 with levels 0.1, 0.5 and 0.8 gives
        // thresholds 0.2, 1.0 and 1.6. Then pos 0.1 is water, 0.5 is earth, 1.2 is mountain and
        // 1.7 is peak.
        if (pos <= mediumLevel * waterLevel)
        {
            isWater = true;
            tile = TileType.Water;
            return waterPrefab;
        }
        if (pos >= mediumLevel * mountainPeakLevel)
        {
            tile = TileType.MountainPeak;
            return mountainPeakPrefab;
        }
        if (pos >= mediumLevel * mountainLevel)
        {
            tile = TileType.Mountain;
            return mountainPrefab;
        }
        return earthPrefab;
    }

    private float ApplyLayers(List<GenerationLayer> layers, float x, float y, out float mediumLevel)
    {
        float noisePoint = 0;
        mediumLevel = 0;
        foreach (var item in layers)
        {
            float xOffs = x * item.NoiseScale + item.Offset.x;
            float yOffs = y * item.NoiseScale + item.Offset.y;
            float noise = Mathf.PerlinNoise(xOffs, yOffs);
            noise = Mathf.Clamp(noise, item.Clamp.x, item.Clamp.y);
            // Each layer's clamped Perlin value is centred on 0.5 and scaled by
            // Attenuation*Impact. While Clamp stays within 0..1, the layer adds between -A*I/2 and
            // +A*I/2, and mediumLevel grows by A*I/2. Example: A 2, I 1 and Perlin 0.75 give
            // 0.75*2 - 1 = 0.5, and mediumLevel rises by 1. An empty list gives 0 for both.
            noisePoint += noise * item.Attenuation * item.Impact - item.Attenuation / 2 * item.Impact;
            mediumLevel += item.Attenuation / 2 * item.Impact;
        }
        return noisePoint * globalScaler;
    }
    private float GetPathfinderWeightValues(TileType type, float altitute, float mediumAltitude)
    {
        float sum = 0;
        // Travel cost for each tile type. Roads are cheapest at 0.1, water returns 0, and land
        // runs from 1 for earth and settlements up to 3 for peaks; any other type costs 1.
        switch (type)
        {
            case TileType.Water:
                return 0;
            case TileType.Earth:
                return 1 + sum;
            case TileType.Trees:
                return 1.5f + sum;
            case TileType.Mountain:
                return 2 + sum;
            case TileType.MountainPeak:
                return 3 + sum;
            case TileType.Village:
                return 1 + sum;
            case TileType.City:
                return 1 + sum;
            case TileType.Road:
                return 0.1f + sum;
            default:
                return 1 + sum;
        }
    }
}
