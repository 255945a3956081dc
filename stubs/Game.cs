// Stand-ins for the game's classes: only the members that the plugin and its host call.
using System.Collections.Generic;
using UnityEngine;

public class ZNetScene : MonoBehaviour
{
    public List<GameObject> m_prefabs = new List<GameObject>();
    private readonly Dictionary<string, GameObject> namedPrefabs = new Dictionary<string, GameObject>();

    private void Awake()
    {
        foreach (GameObject prefab in m_prefabs)
        {
            namedPrefabs[prefab.name] = prefab;
        }
    }

    public GameObject GetPrefab(string name)
    {
        return namedPrefabs.GetValueOrDefault(name);
    }
}

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();

    public class ItemData
    {
        public SharedData m_shared = new SharedData();
        public GameObject m_dropPrefab;
    }

    public class SharedData
    {
        public PieceTable m_buildPieces;
    }
}

public class PieceTable
{
    public List<GameObject> m_pieces = new List<GameObject>();
}

public class Piece : MonoBehaviour
{
    public CraftingStation m_craftingStation;
    public Requirement[] m_resources;

    public class Requirement
    {
        public ItemDrop m_resItem;
        public int m_amount;
        public bool m_recover;
    }
}

public class CraftingStation : MonoBehaviour
{
}

public class Container : MonoBehaviour
{
    public Inventory m_inventory;

    private void Awake()
    {
        m_inventory = new Inventory();
    }
}

public class Inventory
{
    private readonly List<ItemDrop.ItemData> items = new List<ItemDrop.ItemData>();

    // The live list: the player's hand adds to it and takes from it.
    public List<ItemDrop.ItemData> GetAllItems()
    {
        return items;
    }
}

public class ZNetView : MonoBehaviour
{
    private bool awake;

    private void Awake()
    {
        awake = true;
    }

    public bool IsValid()
    {
        return awake;
    }
}
