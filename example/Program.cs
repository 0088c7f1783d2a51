// Plays the game's part: lists the mod, loads a city from a text file, runs 1000 simulation ticks
// through the mod and prints whether each building is emptying.
using System;
using System.Collections.Generic;
using System.IO;
using ColossalFramework;
using UnityEngine;

// Lists the mod as the game's content manager does.
ICities.IUserMod userMod = new CitiesEmptyingMod.CitiesEmptyingMod();
Console.WriteLine(userMod.Name);
Console.WriteLine(userMod.Description);

BuildingManager manager = new BuildingManager { m_buildings = new Array16<Building> { m_buffer = new Building[49152] } };
Building[] buffer = manager.m_buildings.m_buffer;
List<string> lines = new List<string>();
foreach (string line in File.ReadAllLines(args[0]))
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0 || words[0].StartsWith("#"))
        continue;
    // The Nth building goes into slot N.
    lines.Add(line);
    ref Building building = ref buffer[lines.Count];
    GameObject gameObject = new GameObject();
    building.Info = gameObject.AddComponent<BuildingInfo>();
    building.m_emptying = words[words.Length - 1] == "emptying";
    switch (words[0])
    {
        case "landfill":
            LandfillSiteAI landfill = gameObject.AddComponent<LandfillSiteAI>();
            landfill.m_garbageCapacity = int.Parse(words[1]);
            landfill.m_electricityProduction = int.Parse(words[2]);
            building.m_customBuffer1 = ushort.Parse(words[3]);
            building.m_garbageBuffer = ushort.Parse(words[4]);
            break;
        case "cemetery":
            gameObject.AddComponent<CemeteryAI>().m_graveCount = int.Parse(words[1]);
            building.m_customBuffer1 = ushort.Parse(words[2]);
            break;
        case "other":
            gameObject.AddComponent<BuildingAI>();
            break;
        default:
            throw new FormatException("Unknown building: " + line);
    }
}
Singleton<BuildingManager>.instance = manager;
Singleton<SimulationManager>.instance = new SimulationManager();

CitiesEmptyingMod.ThreadingEmptyingMod mod = new CitiesEmptyingMod.ThreadingEmptyingMod();
mod.OnCreated(null); // the mod does not use the threading manager
for (int tick = 0; tick < 1000; tick++)
    mod.OnAfterSimulationTick();

for (int slot = 1; slot <= lines.Count; slot++)
    Console.WriteLine("slot " + slot + ": " + lines[slot - 1] + " -> " + (buffer[slot].m_emptying ? "emptying" : "not emptying"));

