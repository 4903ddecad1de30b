/*
 * Contract for listing installed .NET Framework versions, either with no argument or from a
 * supplied registry path.
 */
using System.Collections.Generic;

namespace Mivolin.Integ.Domain.Utilities.TelemetryFactory
{
    public interface ITelemetryUtils
    {
        List<string> GetAvailableDotNetFrameworkVersions();

        List<string> GetAvailableDotNetFrameworkVersions(string registryPathForFrameworkVersions);
    }
}
