/*
 * Contract that holds a Record and a Create call that reports success as a boolean.
 */
using DomainClasses.Models;
using System.Runtime.CompilerServices;

namespace Contracts.ContentServices.Receipts;

public interface IReceiptModel
{
    Record Record { get; set; }
    bool Create();
}
