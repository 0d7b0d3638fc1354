/*
 * Checks three small helpers: how Data derives Bonus from a booking and a payment, how
 * TranslationSource splits a dotted name and looks it up in the resource managers it holds, and
 * how GetDescription reads an enum member's Description attribute.
 */
using System.ComponentModel;
using Contracts.Extensions;
using DomainClasses.Models;
using Xunit;

namespace SC_Cash.Tests;

public class ContractsTests
{
    /// <summary>
    /// Per the rows, 60 booked and 50 paid gives 10, while a payment above the booking, a negative
    /// one or none gives 0.
    /// </summary>
    [Theory]
    [InlineData(60, 50, 10)]
    [InlineData(50, 60, 0)]
    [InlineData(50, -5, 0)]
    [InlineData(50, null, 0)]
    public void BonusIsTheUnpaidPartOfABooking(int booking, int? payment, int bonus)
    {
        var data = new Data { BookingValue = booking, PaymentValue = payment };

        Assert.Equal(bonus, data.Bonus);
    }

    [Fact]
    public void TranslationSourceLooksUpBaseNameAndKey()
    {
        // The split is at the last dot: the part before it is the resource base name, the rest the
        // key.
        Assert.Equal(Tuple.Create("Contracts.Strings.SR", "Ja"), TranslationSource.SplitName("Contracts.Strings.SR.Ja"));
        // Lookups below depend on this registration; a name no registered manager knows comes back
        // unchanged.
        TranslationSource.Instance.AddResourceManager(Contracts.Strings.SR.ResourceManager);

        Assert.Equal("Nein", TranslationSource.Instance["Contracts.Strings.SR.Nein"]);
        Assert.Equal("Unknown.SR.Key", TranslationSource.Instance["Unknown.SR.Key"]);
    }

    private enum Described
    {
        [Description("de-De")] German,
        Plain
    }

    [Fact]
    public void GetDescriptionReadsTheDescriptionAttribute()
    {
        Assert.Equal("de-De", Described.German.GetDescription());
        Assert.Null(Described.Plain.GetDescription());
    }
}
