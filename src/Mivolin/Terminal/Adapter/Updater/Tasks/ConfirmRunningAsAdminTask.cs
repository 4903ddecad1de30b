/*
 * Checks through IUserPermissions whether the process has administrator rights. It returns Success
 * if it does and an Error result if it doesn't, so a missing right ends up as a failure rather
 * than a stop. The parameterless constructor keeps a default UserPermissions, and the other
 * constructor takes an injected one.
 */
using System;
using Mivolin.Common.Utility;
using Mivolin.Terminal.Adapter.Install.Framework;

namespace Mivolin.Terminal.Adapter.Updater.Tasks
{
     public class ConfirmRunningAsAdminTask : Task
        {
            /// <summary>
            /// The default used by the parameterless constructor; the other constructor replaces it
            /// with the injected instance.
            /// </summary>
            private readonly IUserPermissions _userPermissions = new UserPermissions();

            public ConfirmRunningAsAdminTask(IUserPermissions userPermissions)
            {
                _userPermissions = userPermissions;
            }

            public ConfirmRunningAsAdminTask()
            {
            }

            public override TaskResult Execute()
            {
                Logger.Info("ConfirmRunningAsAdminTask: started.");

                TaskResult result;
                try
                {
                    if (_userPermissions.IsAdministrator)
                    {
                        Logger.Info("Running as Administrator");
                        result = Success();
                    }
                    else
                    {
                        var message = "Not currently running as administrator, you need administrator rights to proceed.";
                        Logger.Info(message);
                        // Error rather than Stop: lacking administrator rights is treated as a
                        // failure, not as a normal end.
                        result = Error(message);
                    }
                }
                catch (Exception e)
                {
                    result = HandleTaskException("An error occured while checking if the user was an administrator. Please make sure you're running this as an Administrator.", e);
                }
                Logger.Info("ConfirmRunningAsAdminTask completed");

                return result;
            }
        }
}
