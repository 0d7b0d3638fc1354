using Contracts.Contents;

namespace Contracts.ContentServices.CustomerBase;

public interface ICustomerBaseViewModel : IViewModelFirst
{
    /// <summary>
    /// setzt / erzeugt Kunden, wenn Zeit abgelaufen ist.
    /// </summary>
    void SetCustomer();
    void SetCardNumber(string cardNumber);
    /// <summary>
    /// Unlike SetCardNumber, this reports its outcome as a bool.
    /// </summary>
    bool SetNewCustomerCard(string cardNumber);
}
