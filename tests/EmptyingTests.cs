using System;
using System.IO;
using ColossalFramework;
using CitiesEmptyingMod;
using Xunit;

// The stand-in's singletons are static, so no two tests may run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class EmptyingTests
{
    /// <summary>
    /// xUnit builds a new class instance for every test, so each test starts from an empty buffer
    /// of the same size that Program uses.
    /// </summary>
    private readonly Building[] buffer = new Building[49152];
    private readonly ThreadingEmptyingMod mod = new ThreadingEmptyingMod();

    public EmptyingTests()
    {
        // The mod reaches this buffer only through the singleton, so writes to the array are what
        // the next tick sees.
        Singleton<BuildingManager>.instance = new BuildingManager { m_buildings = new Array16<Building> { m_buffer = buffer } };
        Singleton<SimulationManager>.instance = new SimulationManager();
    }

    /// <summary>
    /// Puts BuildingInfo and the AI on one GameObject, so GetComponent on the info finds the AI.
    /// </summary>
    private static T Info<T>(out BuildingInfo info) where T : BuildingAI, new()
    {
        info = new UnityEngine.GameObject().AddComponent<BuildingInfo>();
        return info.gameObject.AddComponent<T>();
    }

    /// <summary>
    /// The stored amount is thousands times 1000 plus rest. For example, 3 and 700 against a
    /// capacity of 4000 gives 3700, which is 92.5%.
    /// </summary>
    private void Landfill(int slot, int capacity, int electricity, ushort thousands, ushort rest, bool emptying)
    {
        LandfillSiteAI ai = Info<LandfillSiteAI>(out BuildingInfo info);
        ai.m_garbageCapacity = capacity;
        ai.m_electricityProduction = electricity;
        buffer[slot] = new Building { Info = info, m_customBuffer1 = thousands, m_garbageBuffer = rest, m_emptying = emptying };
    }

    private void Ticks(int count)
    {
        for (int i = 0; i < count; i++)
            mod.OnAfterSimulationTick();
    }

    [Theory]
    [InlineData(4000, 0, 3, 700, false, true)]  // 92.5% starts
    [InlineData(4000, 0, 3, 600, false, false)] // exactly 90% does not
    [InlineData(4000, 0, 2, 0, true, true)]     // emptying keeps on between 0 and 90%
    [InlineData(4000, 0, 0, 0, true, false)]    // empty stops
    [InlineData(4000, 1, 4, 0, false, false)]   // recycler left alone
    [InlineData(0, 0, 0, 0, true, true)]        // zero capacity left alone
    public void LandfillEmptiesAboveNinetyPercentUntilEmpty(int capacity, int electricity, ushort thousands, ushort rest, bool before, bool after)
    {
        Landfill(1, capacity, electricity, thousands, rest, before);
        Ticks(1);
        Assert.Equal(after, buffer[1].m_emptying);
    }

    [Theory]
    [InlineData(1000, 950, false, true)] // above 90% starts
    [InlineData(1000, 500, true, true)]  // emptying keeps on in between
    [InlineData(1000, 0, true, false)]   // none occupied stops
    [InlineData(0, 0, true, true)]       // no graves left alone
    public void CemeteryEmptiesAboveNinetyPercentUntilEmpty(int graves, ushort occupied, bool before, bool after)
    {
        Info<CemeteryAI>(out BuildingInfo info).m_graveCount = graves;
        buffer[1] = new Building { Info = info, m_customBuffer1 = occupied, m_emptying = before };
        Ticks(1);
        Assert.Equal(after, buffer[1].m_emptying);
    }

    [Fact]
    public void WalkVisitsSlotThousandPlusKOnTickKAndSlotZeroLast()
    {
        // Slot 1005 must stay off for four ticks and switch on at the fifth. Slot 0 must switch on
        // only at the thousandth tick.
        Landfill(1005, 1000, 0, 1, 0, false);
        Landfill(0, 1000, 0, 1, 0, false);
        Ticks(4);
        Assert.False(buffer[1005].m_emptying);
        Ticks(1);
        Assert.True(buffer[1005].m_emptying);
        Ticks(994);
        Assert.False(buffer[0].m_emptying);
        Ticks(1);
        Assert.True(buffer[0].m_emptying);
    }

    [Fact]
    public void WalkPassesOverEmptySlotsAndOtherBuildings()
    {
        // Slot 1 holds a plain BuildingAI, and the same tick must still reach slot 2001.
        Info<BuildingAI>(out BuildingInfo info);
        buffer[1] = new Building { Info = info };
        Landfill(2001, 1000, 0, 1, 0, false);
        Ticks(1);
        Assert.True(buffer[2001].m_emptying);
    }

    [Fact]
    public void MissingManagersEndTheTickQuietly()
    {
        Landfill(1, 1000, 0, 1, 0, false);
        // The landfill is full, yet neither tick may change its flag.
        Singleton<SimulationManager>.instance = null;
        Ticks(1);
        Singleton<BuildingManager>.instance = null;
        Ticks(1);
        Assert.False(buffer[1].m_emptying);
    }

    [Fact]
    public void BrokenBufferIsLoggedAndRethrownWithItsStep()
    {
        Singleton<BuildingManager>.instance.m_buildings = null;
        TextWriter standardError = Console.Error;
        StringWriter log = new StringWriter();
        Console.SetError(log);
        // The stub's LogError writes to Console.Error, so the swapped writer captures the logged
        // text, which must equal the thrown message.
        Exception e = Assert.Throws<Exception>(() => Ticks(1));
        Console.SetError(standardError);
        Assert.StartsWith("Autoemptyer error!", e.Message);
        Assert.Contains("(line -3)", e.Message);
        Assert.Equal(e.Message, log.ToString().TrimEnd());
    }
}
