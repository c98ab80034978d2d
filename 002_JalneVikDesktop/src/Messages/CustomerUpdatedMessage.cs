using CommunityToolkit.Mvvm.Messaging.Messages;
using JalneVik.Core.Entities;

namespace JalneVik.Desktop.Messages
{
    /// <summary>
    /// Sent after a customer is added or changed; Value is the customer as saved.
    /// </summary>
    public class CustomerUpdatedMessage : ValueChangedMessage<Customer>
    {
        public CustomerUpdatedMessage(Customer customer) : base(customer)
        {
        }
    }
}
