/*
 * Contract for creating a receipt asynchronously from Data and BelegeExtended, with an extended
 * flag that defaults to false.
 */
using DomainClasses.Models;

namespace Contracts.ContentServices.Receipts;

/// <summary>
/// Bezahlvorgang Beleg
/// </summary>
public interface IReceipt
{
    Task Create(Data data, BelegeExtended belegeExtended, bool extended = false);
}
