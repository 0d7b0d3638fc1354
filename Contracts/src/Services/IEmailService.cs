/*
 * Emails a Record's receipt asynchronously and returns a bool.
 */
using System.Threading.Tasks;
using DomainClasses.Models;

namespace Contracts.Services
{
    public interface IEmailService
    {
      Task<bool> SendEmailReceiptAsync(Record record);
    }
}
