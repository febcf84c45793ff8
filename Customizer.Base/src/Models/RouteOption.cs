namespace Customizer.Models
{
    /// <summary>
    /// Where a start page tile leads.
    /// </summary>
    public enum RouteOption
    {
        New,
        Open,
        Import,
        Update
    }
}
