/*
 * A markup extension that turns a string name into a one-way binding on the shared
 * TranslationSource indexer, so the text refreshes when the language changes. It finds the
 * ResourceManager through the Translation attached property, looking first at the target element,
 * then the XAML root, then the templated parent. Each manager it finds is registered with
 * TranslationSource so the indexer can resolve its base name.
 */
using System;
using System.Resources;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Xaml;

namespace Contracts.Extensions;

public class LocExtension : MarkupExtension
{
    public string StringName { get; }

    public LocExtension(string stringName)
    {
        StringName = stringName;
    }

    private ResourceManager GetResourceManager(object control)
    {
        if (control is DependencyObject dependencyObject)
        {
            // ReadLocalValue sees only a value set on this element itself, not one inherited from
            // an ancestor.
            var value = dependencyObject.ReadLocalValue(Translation.ResourceManagerProperty);

            if (value != DependencyProperty.UnsetValue)
            {
                if (value is ResourceManager resourceManager)
                {
                    TranslationSource.Instance.AddResourceManager(resourceManager);
                    return resourceManager;
                }
            }
        }

        return null;
    }
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        object targetObject = (serviceProvider as IProvideValueTarget)?.TargetObject;

        if(targetObject?.GetType().Name== "SharedDp") //If the mark-up extended is called from a control template, return itself to be evaluated per control
        {
            return this;
        }

        //generate binding path
        string resourceManagerBaseName = GetResourceManager(targetObject)?.BaseName ?? string.Empty;

        if (string.IsNullOrEmpty(resourceManagerBaseName))
        {
            object rootObject = (serviceProvider as IRootObjectProvider)?.RootObject;
            resourceManagerBaseName = GetResourceManager(rootObject)?.BaseName ?? string.Empty;
        }

        if (string.IsNullOrEmpty(resourceManagerBaseName))
        {
            //Try get ResourceManager from a User Control
            if (targetObject is FrameworkElement frameworkElement)
            {
                resourceManagerBaseName = GetResourceManager(frameworkElement.TemplatedParent)?.BaseName ?? string.Empty;
            }
        }

        // Example: base name "App.Strings" and StringName "Save" give the path
        // "[App.Strings.Save]". If no manager is found, the path is "[.Save]"; the indexer then
        // finds no manager and returns ".Save" itself.
        Binding binding = new()
        {
            Mode = BindingMode.OneWay,
            Path = new PropertyPath($"[{resourceManagerBaseName}.{StringName}]"),
            Source = TranslationSource.Instance,
            FallbackValue = StringName
        };

        return binding.ProvideValue(serviceProvider);
    }
}
