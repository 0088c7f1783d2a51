using ICities;
using System;
using System.Linq;
using UnityEngine;
using ColossalFramework;
using ColossalFramework.UI;
using ColossalFramework.Plugins;
using ColossalFramework.Globalization;
using ColossalFramework.IO;
using ColossalFramework.Importers;
using ColossalFramework.Packaging;
using ColossalFramework.Math;
using ColossalFramework.Threading;

namespace CitiesEmptyingMod
{
    /// <summary>
    /// A user mod that starts and stops the emptying of graveyards and garbage
    /// facilities when they are filled up.
    /// </summary>
    public class CitiesEmptyingMod : IUserMod
    {
        /// <summary>
        /// Gets the name of the mod as shown in the content manager.
        /// </summary>
        public string Name { get { return "Automatic Emptying"; } }

        /// <summary>
        /// Gets the description of the mod as shown in the content manager.
        /// </summary>
        public string Description { get { return "Automatically clicks the \"Empty building to another facility\" buttons of your cemeteries and garbages to start emptying when they are almost filled up and stop when empty."; } }
    }

    /// <summary>
    /// A threading extension that starts and stops the emptying of graveyards and garbage
    /// facilities when they are filled up.
    /// </summary>
    public class ThreadingEmptyingMod : ThreadingExtensionBase
    {
        /// <summary>
        /// An index for the building list, to repeatedly walk a different
        /// portion to make sure that we cover all buildings eventually.
        /// </summary>
        private ushort updateIndex = 0;

        /// <summary>
        /// Called upon the creation of this threading extension.
        /// </summary>
        /// <param name="threading">The threading manager.</param>
        public override void OnCreated(IThreading threading)
        {
            Debug.LogWarning("Autoemptyer initialized.");
        }

        /// <summary>
        /// Called after every simulation tick.
        /// </summary>
        public override void OnAfterSimulationTick()
        {
            // Starts at -10 and is bumped before each step, so the number reported by the catch
            // block shows how far the tick got before an exception was thrown.
            int lineCount = -10;

            BuildingManager manager;
            SimulationManager simMan;

            ushort building;

            try
            {
                manager = Singleton<BuildingManager>.instance;
                lineCount++;
                simMan = Singleton<SimulationManager>.instance;
                lineCount++;

                // Get out if anything is missing.
                lineCount++;
                if (manager == null)
                    return;

                lineCount++;
                if (simMan == null)
                    return;

                lineCount++;
                // Each tick moves to the next residue class: with updateIndex 7 the walk visits
                // buildings 7, 1007, 2007 and so on. Every buffer slot is therefore checked once
                // per 1000 ticks.
                updateIndex++;

                lineCount++;
                // Keeps updateIndex in 0..999. A tick that wraps to 0 walks from building 0.
                if (updateIndex >= 1000)
                    updateIndex = 0;

                lineCount++;
                // Main loop; go over each real building. Starting walk with updateIndex, increased by
                // 1000 each step.
                for (building = updateIndex; building < manager.m_buildings.m_buffer.Length; building += 1000)
                {
                    lineCount++;
                    // Get out if data is missing.
                    if (manager.m_buildings == null)
                        break;

                    lineCount++;
                    if (manager.m_buildings.m_buffer == null)
                        break;

                    lineCount++;
                    // Get the building and its info.
                    // Structs are returned by-value, so we need a reference to set stuff.
                    Building buildingData = manager.m_buildings.m_buffer[building];

                    lineCount++;
                    // Empty buffer slots have no Info and are skipped.
                    if (buildingData.Info == null)
                        continue;

                    lineCount++;
                    // We're only interested in player building AIs.
                    BuildingAI buildingAI = buildingData.Info.GetComponent<PlayerBuildingAI>();

                    lineCount++;
                    // Buildings whose info has no PlayerBuildingAI component are not landfills or
                    // cemeteries, so they are skipped.
                    if (buildingAI == null)
                        continue;

                    // Landfills
                    lineCount++;
                    if (buildingAI is LandfillSiteAI)
                    {
                        lineCount++;
                        LandfillSiteAI garbageAI = buildingAI as LandfillSiteAI;
                        lineCount++;
                        if (garbageAI == null)
                            continue;

                        // Ignore recyclers.
                        lineCount++;
                        // A landfill with electricity production is treated as a recycler and left
                        // alone.
                        if (garbageAI.m_electricityProduction > 0)
                            continue;

                        // Ignore landfills with no capacity,
                        // these are power plants.
                        lineCount++;
                        if (garbageAI.m_garbageCapacity == 0)
                            continue;

                        lineCount++;
                        // Combines the two buffers as whole thousands plus remainder:
                        // m_customBuffer1 = 3 and m_garbageBuffer = 250 give a load of 3250.
                        int garbageLoad = buildingData.m_customBuffer1 * 1000
                            + buildingData.m_garbageBuffer;
                        lineCount++;
                        // The load is capped at capacity so fillValue never exceeds 1. The earlier
                        // capacity check keeps this division from dividing by zero. With capacity
                        // 4000 and load 3700, fillValue is 0.925.
                        float fillValue = Mathf.Min((float)garbageAI.m_garbageCapacity, (float)garbageLoad)
                            / garbageAI.m_garbageCapacity;

                        // Empty a landfill if load is over 90%.
                        lineCount++;
                        // Only a load above 90% starts emptying, and only an empty landfill stops
                        // it. Between 0 and 90% nothing is changed, so a landfill that started
                        // emptying keeps going until it is empty instead of toggling around the
                        // threshold.
                        if (fillValue > 0.9f)
                        {
                            lineCount++;
                            // Passes the buffer slot by ref rather than the local copy, so the
                            // change is stored on the building itself.
                            garbageAI.SetEmptying(building, ref manager.m_buildings.m_buffer[building], true);
                            lineCount++;
                        }
                        // Stop emptying it if it is now empty.
                        else if (garbageLoad == 0)
                        {
                            lineCount++;
                            garbageAI.SetEmptying(building, ref manager.m_buildings.m_buffer[building], false);
                            lineCount++;
                        }
                    }

                    // Cemeteries
                    lineCount++;
                    if (buildingAI is CemeteryAI)
                    {
                        lineCount++;
                        CemeteryAI cemeteryAI = buildingAI as CemeteryAI;
                        lineCount++;
                        if (cemeteryAI == null)
                            continue;

                        // Get the current build status.
                        lineCount++;
                        bool isFull = cemeteryAI.IsFull(building, ref buildingData);
                        lineCount++;
                        bool canBeRelocated = cemeteryAI.CanBeRelocated(building, ref buildingData);

                        // Ignore mass graves with no capacity.
                        lineCount++;
                        // Also guards the division below against a zero grave count.
                        if (cemeteryAI.m_graveCount == 0)
                            continue;

                        // Get the percentage.
                        lineCount++;
                        // m_customBuffer1 is read here as the number of occupied graves: 950 of
                        // 1000 gives 0.95.
                        float fillValue = (float)buildingData.m_customBuffer1
                            / (float)cemeteryAI.m_graveCount;

                        // Empty a Cemetery if it is > 90% full.
                        lineCount++;
                        // Same band as for landfills. Emptying starts above 90% and stops only
                        // when no graves are occupied.
                        if (fillValue > 0.9f)
                        {
                            lineCount++;
                            // Writes through the buffer slot, not buildingData, so the flag
                            // persists after this iteration.
                            cemeteryAI.SetEmptying(building, ref manager.m_buildings.m_buffer[building], true);
                            lineCount++;
                        }
                        // Stop emptying it if it is now empty.
                        else if (buildingData.m_customBuffer1 == 0)
                        {
                            lineCount++;
                            cemeteryAI.SetEmptying(building, ref manager.m_buildings.m_buffer[building], false);
                            lineCount++;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The message carries the step counter and the original stack trace, because the
                // rethrown exception is a plain Exception and does not keep the original type.
                string errorMessage = "Autoemptyer error!\n" + e.Message + " (line " + lineCount + ")\n" + e.StackTrace.ToString();
                Debug.LogError(errorMessage);
                // Rethrowing passes the failure on to the caller instead of silently skipping the
                // rest of the walk for this tick.
                throw new Exception(errorMessage);
            }
        }
    }
}
