/*
 * Contract whose single Create call takes one Record.
 */
using DomainClasses.Models;

namespace Contracts.ContentServices;
public interface ISepa
{
    void Create(Record record);
}
