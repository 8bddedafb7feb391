/*
 * Loads consumer members and searches them by name through the generic service. The single-record
 * load is overridden so that it makes a live fetch by ID through that generic service. Search
 * returns at most 20 active members whose names contain the text, sorted by name ascending. Errors
 * are logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gartevik.Core.Helpers;
using Gartevik.Core.Models;
using Gartevik.Core.Services;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Extensions;
using Gartevik.MobileConsumer.ViewModels;
using Gartevik.Shared.Enumerations;
using System.Web;
using Gartevik.Models;

namespace Gartevik.MobileConsumer.Services
{
    public class ConsumerMemberService : BaseDataService_V2<ConsumerMember>, IConsumerMemberService
    {
        public ConsumerMemberService(IRequestProvider requestProvider) : base(requestProvider)
        {
        }

        /// <summary>
        /// This override replaces the base GetRecord, so every caller holding this service gets the
        /// generic service's live fetch.
        /// </summary>
        public override async Task<ConsumerMember> GetRecord(int id)
        {
            try
            {
                return await ViewModelLocator.Resolve<IGenericService>().GetItemLiveAsync<ConsumerMember>(id);
            }
            catch (Exception ex)
            {
                Gartevik.Core.Exceptions.ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public async Task<List<ConsumerMember>> Search(string searchText)
        {
            try
            {
                // "%25" is the URL-encoded "%", so the server sees a LIKE '%text%' contains-match.
                // The search text has its quotes doubled and is URL-encoded before it is placed
                // inside the quotes, so it stays a single literal value.
                string filters = $"Name:like:'%25{Uri.EscapeDataString(searchText.SanitizeSearchText())}%25'";
                
                // Only members whose status equals the integer value of Active are matched.
                // Inactive members are left out even when their names match.
                filters += $":and:{nameof(ConsumerMember.SystemConsumerMemberStatusID)}{":equals:"}{(int)SystemConsumerMemberStatus.Active}";

                // Only the first page of 20 is requested, with page left null.
                // nameof(Consumer.Name) yields just "Name", which is the same field the filter
                // matches on.
                var data = await ViewModelLocator.Resolve<IGenericService>().GetItemsLiveAsync_Search<ConsumerMember>(filters, per_page: 20, page: null, sort_by: nameof(Consumer.Name), sort_order: ApiSortOrder.ASC);

                return data;
            }
            catch (Exception ex)
            {
                Gartevik.Core.Exceptions.ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
