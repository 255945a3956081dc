// Plays the host: the mod loader loads the plugin, the game wakes a world, and the player fills a
// trough built with the hammer: one item per argument.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BepInEx;
using SeltaVel;
using UnityEngine;

public static class Host
{
    public static void Main(string[] args)
    {
        // The plugin must be loaded first: the tests expect a scene woken after Load to hold the
        // trough prefab, and one woken after OnDestroy not to.
        Load();
        var plugin = typeof(Launch).GetCustomAttribute<BepInPluginAttribute>();
        Console.WriteLine("Loaded " + plugin.Name + " " + plugin.Version);

        GameObject hammer = Hammer();
        // GetPrefab gives null for any name the scene lacks, and the lines below would then throw
        // on the null trough.
        GameObject trough = Wake(hammer).GetPrefab("piece_chest_trough");
        Console.WriteLine("Hammer pieces: " + string.Join(", ", Table(hammer).m_pieces.Select(x => x.name)));
        Piece piece = trough.GetComponent<Piece>();
        Console.WriteLine(trough.name + " needs " + piece.m_craftingStation.name);
        foreach (Piece.Requirement req in piece.m_resources)
        {
            Console.WriteLine("  " + req.m_amount + " " + req.m_resItem.name + (req.m_recover ? ", recovered" : ""));
        }

        // Each argument becomes a new item in the container's own list. With no arguments the list
        // stays empty and the removal below is skipped.
        List<ItemDrop.ItemData> items = Place(trough, args);
        Print(Tick(trough));
        if (items.Count > 0)
        {
            // Because items is the inventory's live list, removing the first item is seen by the
            // next tick with no other call. The printed name comes from m_dropPrefab, which Drop
            // points at the item's own object.
            Console.WriteLine("Took out " + items[0].m_dropPrefab.name);
            items.RemoveAt(0);
            Print(Tick(trough));
        }
    }

    /// <summary>
    /// No engine loop runs here, so Awake is sent by hand. The loader is returned so the tests can
    /// send it OnDestroy to unload the plugin.
    /// </summary>
    public static GameObject Load()
    {
        var loader = new GameObject("BepInEx_Manager");
        loader.AddComponent<Launch>();
        loader.SendMessage("Awake");
        return loader;
    }

    /// <summary>
    /// The table starts with only the workbench, which carries a CraftingStation, so Wake can find
    /// it by name and register it as a prefab.
    /// </summary>
    public static GameObject Hammer()
    {
        var workbench = new GameObject("piece_workbench");
        workbench.AddComponent<CraftingStation>();
        ItemDrop hammer = Drop("Hammer");
        hammer.m_itemData.m_shared.m_buildPieces = new PieceTable();
        hammer.m_itemData.m_shared.m_buildPieces.m_pieces.Add(workbench);
        return hammer.gameObject;
    }

    /// <summary>
    /// The object must carry an ItemDrop with a piece table, as Hammer builds it; otherwise this
    /// throws a null reference.
    /// </summary>
    public static PieceTable Table(GameObject hammer)
    {
        return hammer.GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces;
    }

    /// <summary>
    /// Each call makes a new scene. Prefabs are added before Awake because the scene fills its name
    /// lookup from m_prefabs only then, and GetPrefab does not find anything added later.
    /// </summary>
    public static ZNetScene Wake(GameObject hammer)
    {
        var world = new GameObject("_NetScene");
        ZNetScene scene = world.AddComponent<ZNetScene>();
        GameObject workbench = Table(hammer).m_pieces.Find(x => x.name == "piece_workbench");
        scene.m_prefabs.AddRange(new[] { hammer, Drop("Wood").gameObject, Drop("BronzeNails").gameObject, workbench });
        world.SendMessage("Awake");
        return scene;
    }

    /// <summary>
    /// Each call makes a new object, so the same name twice gives two distinct items with equal
    /// names.
    /// </summary>
    public static ItemDrop Drop(string name)
    {
        ItemDrop drop = new GameObject(name).AddComponent<ItemDrop>();
        drop.m_itemData.m_dropPrefab = drop.gameObject;
        return drop;
    }

    // Builds the trough, as the game does with a placed piece, and puts the items in its container.
    public static List<ItemDrop.ItemData> Place(GameObject trough, IEnumerable<string> names)
    {
        // Awake must come before reading m_inventory, because the Container creates its Inventory
        // there and the field is null until then. Messages reach only the trough's own components,
        // not its slots.
        trough.SendMessage("Awake");
        trough.SendMessage("Start");
        List<ItemDrop.ItemData> items = trough.GetComponent<Container>().m_inventory.GetAllItems();
        items.AddRange(names.Select(x => Drop(x).m_itemData));
        return items;
    }

    // The model each slot shows after a tick, null where it shows none.
    public static string[] Tick(GameObject trough)
    {
        // FixedUpdate lets the trough's components refresh what each slot shows. Each child of the
        // trough is a slot, in the order the children were added, and a slot's shown model is its
        // first active child.
        trough.SendMessage("FixedUpdate");
        return trough.transform.Cast<Transform>()
            .Select(slot => slot.Cast<Transform>().FirstOrDefault(x => x.gameObject.activeSelf)?.name)
            .ToArray();
    }

    private static void Print(string[] shown)
    {
        // Slots print by index, and a null entry, meaning a slot with no active model, prints as
        // nothing.
        for (int i = 0; i < shown.Length; i++)
        {
            Console.WriteLine("  slot " + i + ": " + (shown[i] ?? "nothing"));
        }
    }
}
