/*
 * Limits update management to production installations. Execute returns Success only when the
 * configured integration server base URL equals one of three production server constants.
 * Otherwise it returns Stop, so later steps don't run. An exception, such as one from a null URL,
 * becomes an Error result.
 */
using System;
using Mivolin.Common.Settings;
using Mivolin.Integ.Domain.Utilities;
using Mivolin.Terminal.Adapter.Install.Framework;

namespace Mivolin.Terminal.Adapter.Updater.Tasks
{
    public class CheckProductionInstallation : Task
    {
        private readonly IMivolinConfigurationProvider _configurationProvider;

        public CheckProductionInstallation(IMivolinConfigurationProvider configurationProvider)
        {
            _configurationProvider = configurationProvider;
        }

        public override TaskResult Execute()
        {
            Logger.Info("CheckProductionInstallation: started");

            TaskResult result;

            try
            {
                if(IsUsingProductionIntegrationServer())
                {
                    result = Success();
                }     
                else
                {
                    Logger.Info("CheckProductionInstallation: update management disabled for non-production installations");
                    // Stop, not Error, because a non-production installation is an expected state
                    // and not a failure.
                    result = Stop("TTA update management disabled for non-production installations");
                }        
            }
            catch (Exception e)
            {
                result = HandleTaskException("An error occured while checking for a pending update.", e);
            }

            Logger.Info("CheckProductionInstallation completed");            
            return result;
        }

        private bool IsUsingProductionIntegrationServer()
        {
            var integrationServerUrl = _configurationProvider.IntegrationServerBaseURL;
            // Calls Equals against each production constant in turn, and any one match counts as
            // production. A null URL throws here and is caught as an Error.
            return integrationServerUrl.Equals(IntegrationServers.PRE_AUGUST2018_PRODUCTION) || integrationServerUrl.Equals(IntegrationServers.PRODUCTION) || integrationServerUrl.Equals(IntegrationServers.POST_JAN2020_PRODUCTION);
        }
    }
}
