/*
 * Defines the fixed order in which the fetch steps run, and works out from a saved FetchSession
 * the step to restart at. GetOrderedSteps is the only source of that order. Normalize and
 * GetNextStep search it linearly, and GetResumeStepIndex works through GetNextStep. GetDisplayName
 * gives each step a label for progress text. Normalize maps the index 999 to Completed.
 * GetResumeStepIndex treats an index of 0 or below, or of 999 or above, as holding no usable step.
 */
using System;
using System.Collections.Generic;

namespace LiftingGear_Windows.Models
{
    public static class FetchStepHelper
    {
        /// <summary>
        /// Ordered list of all fetch steps.
        /// </summary>
        public static List<FetchStep> GetOrderedSteps()
        {
            // A new list is built on every call, so changing the returned list affects no other
            // caller. A new step needs an entry here and a label in GetDisplayName, and its
            // position here sets both its run order and its resume order.
            return new List<FetchStep>
            {
                FetchStep.SubCategories,
                FetchStep.CorrectiveActionStatus,
                FetchStep.InspectionResultOptions,
                FetchStep.Rigs,
                FetchStep.JobEquipment,
                FetchStep.Jobs,
                FetchStep.Clients,
                FetchStep.InspectionUnits,
                FetchStep.CategoryTypes,
                FetchStep.Categories,
                FetchStep.ItemTypes,
                FetchStep.ItemTypeCategories,
                FetchStep.InspectionPrompts,
                FetchStep.Criticality,
                FetchStep.Sections,
                FetchStep.Manufacturers,
                FetchStep.ItemTypeManufacturers,
                FetchStep.PipeDetails,
                FetchStep.PipeInspectionTools,
                FetchStep.StandardTypes,
                FetchStep.Standards,
                FetchStep.Inspectors,
                FetchStep.SuspectAreas,
                FetchStep.AssetInventory,
                FetchStep.RACategory,
                FetchStep.RAEquipType,
                FetchStep.CraneLiftingMedia,
                FetchStep.InspectionItems,
                FetchStep.Well,
                FetchStep.OrganizationSettings,
                FetchStep.Locations,
                FetchStep.DailyMeetings,
                FetchStep.UTMInspections,
                FetchStep.SOP,
                FetchStep.IRATAHours,
                FetchStep.InternalRigLocations
            };
        }

        /// <summary>
        /// Maps a stored integer back to a step. 999 returns Completed before the search, because
        /// Completed is not in the ordered list. Any other value that matches no listed step falls
        /// back to SubCategories.
        /// </summary>
        public static FetchStep Normalize(int stepIndex)
        {
            if (stepIndex == 999) return FetchStep.Completed;
            var all = GetOrderedSteps();
            foreach (var s in all)
            {
                if ((int)s == stepIndex) return s;
            }
            return FetchStep.SubCategories;
        }

        /// <summary>
        /// Returns 10 for a null session, and also when neither step index lies strictly between 0
        /// and 999.
        /// </summary>
        public static int GetResumeStepIndex(FetchSession session)
        {
            if (session == null) return 10;

            // If the step is in progress (currentStepIndex != lastCompletedStepIndex), use current step
            if (session.CurrentStepIndex > 0 && session.CurrentStepIndex < 999)
            {
                // Equal indices mean the current step finished, so the fetch resumes after it;
                // after the last step GetNextStep returns Completed's value.
                if (session.LastCompletedStepIndex == session.CurrentStepIndex)
                {
                    var next = GetNextStep((FetchStep)session.CurrentStepIndex);
                    return (int)next;
                }
                // The current step started but did not finish, so it runs again; for example,
                // current 15 with last completed 12 returns 15.
                return session.CurrentStepIndex;
            }

            // Fallback based on last completed
            if (session.LastCompletedStepIndex > 0 && session.LastCompletedStepIndex < 999)
            {
                var next = GetNextStep((FetchStep)session.LastCompletedStepIndex);
                return (int)next;
            }

            return 10;
        }

        /// <summary>
        /// Linear search through the ordered list. The last step, InternalRigLocations, leads to
        /// Completed, and any step that is not listed, Completed included, leads back to
        /// SubCategories.
        /// </summary>
        public static FetchStep GetNextStep(FetchStep step)
        {
            var all = GetOrderedSteps();
            for (int i = 0; i < all.Count; i++)
            {
                if (all[i] == step)
                {
                    if (i + 1 < all.Count) return all[i + 1];
                    return FetchStep.Completed;
                }
            }
            return FetchStep.SubCategories;
        }

        /// <summary>
        /// Gives the progress label for a step; any value not matched below, such as an integer
        /// cast to FetchStep that names no member, shows as "Starting fetch".
        /// </summary>
        public static string GetDisplayName(FetchStep step)
        {
            switch (step)
            {
                case FetchStep.SubCategories: return "Sub Categories";
                case FetchStep.CorrectiveActionStatus: return "Corrective Action Status";
                case FetchStep.InspectionResultOptions: return "Inspection Result Options";
                case FetchStep.Rigs: return "Rigs";
                case FetchStep.JobEquipment: return "Job Equipment";
                case FetchStep.Jobs: return "Jobs";
                case FetchStep.Clients: return "Clients";
                case FetchStep.InspectionUnits: return "Inspection Units";
                case FetchStep.CategoryTypes: return "Category Types";
                case FetchStep.Categories: return "Categories";
                case FetchStep.ItemTypes: return "Item Types";
                case FetchStep.ItemTypeCategories: return "Item Type Categories";
                case FetchStep.InspectionPrompts: return "Inspection Prompts";
                case FetchStep.Criticality: return "Criticality";
                case FetchStep.Sections: return "Sections";
                case FetchStep.Manufacturers: return "Manufacturers";
                case FetchStep.ItemTypeManufacturers: return "Item Type Manufacturers";
                case FetchStep.PipeDetails: return "Pipe Details";
                case FetchStep.PipeInspectionTools: return "Pipe Inspection Tools";
                case FetchStep.StandardTypes: return "Standard Types";
                case FetchStep.Standards: return "Standards";
                case FetchStep.Inspectors: return "Inspectors / Job Inspectors";
                case FetchStep.SuspectAreas: return "Suspect Areas";
                case FetchStep.AssetInventory: return "Asset Inventory";
                case FetchStep.RACategory: return "RA Category";
                case FetchStep.RAEquipType: return "RA Equip Type";
                case FetchStep.CraneLiftingMedia: return "Crane Lifting Media";
                case FetchStep.InspectionItems: return "Inspection Items";
                case FetchStep.Well: return "Well";
                case FetchStep.OrganizationSettings: return "Organization Settings";
                case FetchStep.Locations: return "Locations";
                case FetchStep.DailyMeetings: return "Daily Meetings / Work Scope";
                case FetchStep.UTMInspections: return "UTM Inspections";
                case FetchStep.SOP: return "SOP / Reporting Office Options";
                case FetchStep.IRATAHours: return "IRATA Hours";
                case FetchStep.InternalRigLocations: return "Internal Rig Locations";
                case FetchStep.Completed: return "Completed";
                default: return "Starting fetch";
            }
        }
    }
}
