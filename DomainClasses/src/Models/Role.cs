/*
 * Abstract base for roles: subclasses supply RoleName, and Id is a shared Guid.
 */
using DomainClasses.Interfaces;
using System;

namespace DomainClasses.Models
{
    public abstract class Role : IRole
    {
        public abstract string RoleName { get; set; }
        public Guid Id { get; set; }
    }
}
