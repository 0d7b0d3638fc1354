/*
 * Defines the attached property that holds a ResourceManager on any element. LocExtension reads
 * its local value to find which resource set an element's strings come from.
 */
using System.Resources;
using System.Windows;

namespace Contracts.Extensions;

public class Translation : DependencyObject
{
    public static readonly DependencyProperty ResourceManagerProperty =
        DependencyProperty.RegisterAttached("ResourceManager", typeof(ResourceManager), typeof(Translation));

    public static ResourceManager GetResourceManager(DependencyObject dependencyObject)
        => (ResourceManager)dependencyObject.GetValue(ResourceManagerProperty);

    public static void SetResourceManager(DependencyObject dependencyObject, ResourceManager value)
        => dependencyObject.SetValue(ResourceManagerProperty, value);
}
