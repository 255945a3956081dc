/*
 * Checks, through the Host helpers, three things about the loaded plugin. Loading it makes each
 * newly woken scene hold the trough prefab, and unloading it stops that. The trough enters the
 * hammer's table once, with the workbench and recovered costs. The trough's slots show items taken
 * from the back of the container's list.
 */
using System;
using System.Linq;
using SeltaVel;
using UnityEngine;
using Xunit;

// Harmony patches are process-wide: the tests stay in one class, so they run one at a time, and
// each unloads the plugin.
public class PluginTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test loads the plugin afresh and Dispose
    /// unloads it afterward.
    /// </summary>
    private readonly GameObject loader = Host.Load();

    public void Dispose()
    {
        loader.SendMessage("OnDestroy");
    }

    [Fact]
    public void LoadAddsTroughToWakingSceneUntilUnloaded()
    {
        Assert.NotNull(Launch.animalTrough.GetComponent<TopAnimal>());
        Assert.NotNull(Host.Wake(Host.Hammer()).GetPrefab("piece_chest_trough"));

        loader.SendMessage("OnDestroy");
        Assert.Null(Host.Wake(Host.Hammer()).GetPrefab("piece_chest_trough"));
    }

    [Fact]
    public void TroughIsHammerPieceOnceWithWorkbenchAndRecoveredCost()
    {
        GameObject hammer = Host.Hammer();
        Piece piece = Host.Wake(hammer).GetPrefab("piece_chest_trough").GetComponent<Piece>();
        // A second wake with the same hammer, so the single-entry check below shows the trough was
        // not added to the table again.
        Host.Wake(hammer);

        Assert.Equal("piece_workbench", piece.m_craftingStation.name);
        // The costs must come in this order, BronzeNails before Wood, each recovered when the
        // piece is removed.
        Assert.Equal(new[] { "2 BronzeNails True", "4 Wood True" }, piece.m_resources.Select(x => x.m_amount + " " + x.m_resItem.name + " " + x.m_recover));
        Assert.Single(Host.Table(hammer).m_pieces, x => x == piece.gameObject);
    }

    [Fact]
    public void TroughShowsItemsFromTheBackAndClearsEmptiedSlots()
    {
        GameObject trough = Host.Wake(Host.Hammer()).GetPrefab("piece_chest_trough");
        var items = Host.Place(trough, new[] { "Barley", "Stone", "Carrot" });
        // Trace: with Barley, Stone and Carrot stored, slot 0 shows the last item, Carrot. Slot 1
        // has no model for Stone, so it shows nothing. Slot 2 shows Barley.
        Assert.Equal(new[] { "Carrot", null, "Barley" }, Host.Tick(trough));

        items.RemoveAt(0);
        // Removing Barley leaves Stone and Carrot. Slot 0 still shows Carrot, and slot 2, which
        // has no third item from the back, is cleared.
        Assert.Equal(new[] { "Carrot", null, null }, Host.Tick(trough));

        items.AddRange(new[] { "Turnip", "Barley" }.Select(x => Host.Drop(x).m_itemData));
        // With Stone, Carrot, Turnip and Barley stored, the three slots show the last three items
        // in reverse, and Stone, fourth from the back, gets no slot.
        Assert.Equal(new[] { "Barley", "Turnip", "Carrot" }, Host.Tick(trough));
    }
}
