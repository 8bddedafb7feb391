using System.Collections.Generic;
using System.Threading.Tasks;
using Gartevik.Models;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// Members of the licence, read and searched by name.
    /// </summary>
    public interface IConsumerMemberService
    {
        Task<ConsumerMember> GetRecord(int id);
        Task<List<ConsumerMember>> Search(string searchText);
    }
}
