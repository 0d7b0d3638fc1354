using DomainClasses.Interfaces;
using MongoDB.Entities;
using System;

namespace DomainClasses.Models
{
    /// <summary>
    /// Takes its ID from a new Guid rather than an ObjectId.
    /// </summary>
    public sealed class AdminRole : Role, IEntity
    {
        /// <summary>
        /// The role name is fixed here, so every new instance starts as "Admin".
        /// </summary>
        public AdminRole()
        {
            RoleName = "Admin";
        }

        public override string RoleName { get; set; }

        public object GenerateNewID()
        {
            return Guid.NewGuid();
        }

        public bool HasDefaultID()
        {
            return Guid.Empty.Equals(Id);
        }
    }
}
