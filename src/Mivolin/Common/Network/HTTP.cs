namespace Mivolin.Common.Network
{
    /// <summary>
    /// HTTP method names.
    /// </summary>
    public static class HTTP
    {
        public const string POST = "POST";
    }
}
