using System;

namespace Mivolin.Common.Utility
{
    /// <summary>
    /// Marks code that coverage reports leave out, like ExcludeFromCodeCoverage, but usable on
    /// delegates and accessors too.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public class CoverageExAttribute : Attribute
    {
    }
}
