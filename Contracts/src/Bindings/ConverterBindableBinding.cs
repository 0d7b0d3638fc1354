using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace Contracts.Bindings;
/* https://www.wpftutorial.net/MarkupExtensionForBinding.html
 * https://stackoverflow.com/questions/31490672/binding-in-xaml-with-multiple-parameters
 * <Button  Command="{Binding CreditetCashCommand}">
                <Button.CommandParameter>
                    <Binding Path="CashBoxTotal.Value" />
                </Button.CommandParameter>
            </Button>

    <Button Command="{Binding CreditetCashCommand}" CommandParameter="{Binding CashBoxTotal.Value,BindsDirectlyToSource=True}"/>
 * */

public class ConverterBindableBinding : MarkupExtension
{
    public Binding Binding { get; set; }
    public IValueConverter Converter { get; set; }

    // You can use the next 2 fields for passing in other parameters / bindings for the Converter
    public Binding ConverterParameterBinding { get; set; }
    public Binding ConverterBinding { get; set; }

    /// <summary>
    /// Slot 0 is Binding, the optional slot 1 is ConverterParameterBinding and the optional slot 2
    /// is ConverterBinding. MultiValueConverterAdapter reads them by these positions, so the order
    /// must stay.
    /// </summary>
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        var multiBinding = new MultiBinding();

        multiBinding.Bindings.Add(Binding);
        if (ConverterParameterBinding != null)
            multiBinding.Bindings.Add(ConverterParameterBinding);
        if (ConverterBinding != null)
            multiBinding.Bindings.Add(ConverterBinding);

        var converterAdapter = new MultiValueConverterAdapter
        {
            Converter = Converter
        };
        multiBinding.Converter = converterAdapter;

        return multiBinding.ProvideValue(serviceProvider);
    }
}
