using log4net.Core;
using log4net.Repository.Hierarchy;

namespace Mivolin.Common.Utility
{
    /// <summary>
    /// An ILog that drops every message: its logger lives in a repository whose threshold is Off.
    /// Classes start with it and swap in a real logger on first use.
    /// </summary>
    [CoverageEx]
    public class NullLogger : LogImpl
    {
        private static readonly Hierarchy OffRepository = new Hierarchy { Threshold = Level.Off };

        public static readonly NullLogger Instance = new NullLogger();

        public NullLogger() : base(OffRepository.GetLogger("NullLogger"))
        {
        }
    }
}
