/*
 * Region extensions. One removes a view by exact type; the other adds a view to a named region and
 * silently does nothing when the manager, name, view or region is missing.
 */
using Prism.Navigation.Regions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;

namespace Contracts.Prism;

public static class RegionHelper
{
    public static void RemoveViewFromRegion<T>(this IRegion region)
    {
        object viewToRemove = null;

        foreach (var view in region.Views)
        {
            // The type must match exactly, so subclasses are not removed. If several views match,
            // only the last one found is removed.
            if (view.GetType() == typeof(T))
                viewToRemove = view;
        }

        // Remove the view from the region
        if (viewToRemove != null)
        {
            region.Remove(viewToRemove);
        }
    }

    public static void SafeAddViewToRegion(this IRegionManager regionManager, string regionName, object view)
    {
        if (regionManager == null || string.IsNullOrEmpty(regionName) || view == null)
            return;

        if (regionManager.Regions.ContainsRegionWithName(regionName))
        {
            var region = regionManager.Regions[regionName];

            // Überprüfen, ob View schon im Region enthalten ist
            if (!region.Views.Contains(view))
            {
                // Adding only when the view is absent keeps a repeated call from adding the same
                // instance twice.
                region.Add(view);
            }
        }
    }
}
