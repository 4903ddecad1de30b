/*
 * Reports whether the current Windows identity is in the built-in Administrators role, checking
 * afresh on each read.
 */
using System.Security.Principal;

namespace Mivolin.Common.Utility
{
    [CoverageEx]
    public class UserPermissions : IUserPermissions
    {
        public bool IsAdministrator
        {
            get
            {
                var identity = WindowsIdentity.GetCurrent();
                var principal = new WindowsPrincipal(identity);

                return principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
        }
    }
}
