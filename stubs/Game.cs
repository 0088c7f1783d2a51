// Stands in for the game's own building classes: only what the mod uses.
using UnityEngine;

/// <summary>A fixed-size buffer of game objects, indexed by 16-bit IDs.</summary>
public class Array16<T>
{
    public T[] m_buffer;
}

public class BuildingManager
{
    public Array16<Building> m_buildings;
}

public class SimulationManager
{
}

public struct Building
{
    public BuildingInfo Info;
    public ushort m_customBuffer1;
    public ushort m_garbageBuffer;

    /// <summary>Whether the building is emptying to another facility.</summary>
    public bool m_emptying;
}

public class BuildingInfo : MonoBehaviour
{
}

public class BuildingAI : MonoBehaviour
{
}

public class PlayerBuildingAI : BuildingAI
{
    /// <summary>Starts or stops emptying the building to another facility.</summary>
    public void SetEmptying(ushort buildingID, ref Building data, bool emptying)
    {
        data.m_emptying = emptying;
    }
}

public class LandfillSiteAI : PlayerBuildingAI
{
    public int m_garbageCapacity;
    public int m_electricityProduction;
}

public class CemeteryAI : PlayerBuildingAI
{
    public int m_graveCount;

    /// <summary>Whether every grave is occupied (m_customBuffer1 holds the occupied ones).</summary>
    public bool IsFull(ushort buildingID, ref Building data)
    {
        return data.m_customBuffer1 >= m_graveCount;
    }

    /// <summary>Whether no grave is occupied.</summary>
    public bool CanBeRelocated(ushort buildingID, ref Building data)
    {
        return data.m_customBuffer1 == 0;
    }
}
