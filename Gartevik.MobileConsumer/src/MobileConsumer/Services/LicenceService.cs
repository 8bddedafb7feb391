/*
 * Loads the app's licence record by licence key and uses it to prompt for app updates. GetRecord
 * fetches the record by parsing App.LicenceKey as a Guid, then runs CheckForUpdate on any record
 * it finds. CheckForUpdate saves today's date, the build number and the update-required flag to
 * settings before it decides, so the next call compares against these values. A required update
 * ends the process; an optional one is offered again only for a new build or after enough days
 * have passed.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Helpers;
using Gartevik.Core.Services;
using Gartevik.Shared.Models;

namespace Gartevik.MobileConsumer.Services
{
    public class LicenceService : BaseDataService_V2<Licence>, ILicenceService
    {
        public LicenceService(IRequestProvider requestProvider)
          : base(requestProvider, "", false)
        {
        }

        public async Task<Licence> GetRecord()
        {
            try
            {
                // new Guid throws if App.LicenceKey is not a valid GUID; that exception is logged
                // and rethrown like any other.
                Licence record = await base.GetRecord(new Guid(App.LicenceKey));
                if (record != null)
                    await this.CheckForUpdate(record);
                return record;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        private async Task CheckForUpdate(Licence licence)
        {
            try
            {
                // The previous values are read before being overwritten below; otherwise the
                // comparison would always see today's check.
                DateTime? previousUpdateCheck = App.SettingsService.LastUpdateCheck;
                var previousUpdateCheckBuild = App.SettingsService.LastUpdateCheckBuild;
                App.SettingsService.LastUpdateCheck = new DateTime?(DateTime.Now.Date);
                App.SettingsService.LastUpdateCheckBuild = licence.ConsumerAppBuildNumber;
                App.SettingsService.LastUpdateCheckUpdateRequired = licence.UpdateRequired;
                if (licence.UpdateRequired)
                {
                    if (await CoreMessageDialog.ConfirmAsync(Translator.Translate("MSG_NewVersionAvailableMandatory"), Translator.Translate("MSG_NewVersionAvailableMandatory_Title")))
                        Functions.OpenAppStorePage(licence.AndroidConsumerAppUrl, licence.IosConsumerAppUrl);
                    // Runs whether or not the user confirmed, so the app never keeps running when
                    // the licence marks an update as required.
                    Process.GetCurrentProcess().Kill();
                }
                else if (licence.UpdateAvailable)
                {
                    bool flag = false;
                    // A stored build of 0 or a build different from the licence's build always
                    // triggers the prompt.
                    if (previousUpdateCheckBuild == 0 || previousUpdateCheckBuild != licence.ConsumerAppBuildNumber)
                    {
                        flag = true;
                    }
                    else
                    {
                        DateTime? lastUpdateCheck = previousUpdateCheck;
                        // The stored check is a date, so a last check on day 1 gives day 2, which
                        // is not earlier than day 2; the prompt returns on day 3. With no stored
                        // date, MinValue is used and the prompt is shown.
                        if ((lastUpdateCheck.HasValue ? lastUpdateCheck.GetValueOrDefault().AddDays(1.0) : DateTime.MinValue) < DateTime.Now.Date)
                            flag = true;
                    }
                    if (flag && await CoreMessageDialog.ConfirmAsync(Translator.Translate("MSG_NewVersionAvailable"), Translator.Translate("MSG_NewVersionAvailable_Title")))
                        Functions.OpenAppStorePage(licence.AndroidConsumerAppUrl, licence.IosConsumerAppUrl);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
