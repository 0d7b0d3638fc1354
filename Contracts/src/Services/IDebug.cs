/*
 * Debug record holding Kasse, a message, free-form details and a User, plus an async Debug
 * operation.
 */
using DomainClasses.Models;
using System.Threading.Tasks;

namespace Contracts.Services
{
    public interface IDebug
    {
        Task Debug();
       int Kasse { get; set; }
       string Message { set; get; }
       object MessageDetails { set; get; }
       User User { get; set; }

    }
}
