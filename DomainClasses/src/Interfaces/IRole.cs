/*
 * Defines a role contract: a Guid identifier plus a settable role name.
 */
using System;

namespace DomainClasses.Interfaces
{
    public interface IRole
    {
        Guid Id { get; set; }
        string RoleName { get; set; }
    }
}
