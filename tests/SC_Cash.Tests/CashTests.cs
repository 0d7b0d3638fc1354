using System.Runtime.CompilerServices;
using CashModule.ViewModels;
using Xunit;

namespace SC_Cash.Tests;

// The cash screen's booking rule; the view model is made without its constructor, which needs the WPF views
public class CashTests
{
    [Theory]
    [InlineData(false, 27.5)]
    [InlineData(true, 22.5)]
    public void NewCardValue_AddsPaymentAndBonus_OrReplacesTheValueWhenFixed(bool fixedValue, decimal expected)
    {
        var vm = (CashViewModel)RuntimeHelpers.GetUninitializedObject(typeof(CashViewModel));
        var changed = new List<string>();
        vm.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
        vm.CardValue = 5m;
        vm.Payment = 20.ToString();
        vm.BonusAmount = 2.5m.ToString();
        vm.IsFixedValue = fixedValue;
        Assert.Equal(expected, vm.NewCardValue);
        Assert.Contains(nameof(vm.NewCardValue), changed);
    }
}
