namespace Customizer.Models
{
    /// <summary>
    /// Raw values of the controller's panel state parameter.
    /// </summary>
    public enum PanelHandlerState
    {
        STOP_COMMAND = 0,
        READY_TO_START = 1,
        RUN = 2,
        AUTOSTART_DELAYED = 3,
        AUTOSTART_DLAYD_PRIME = 4,
        DM_EXTERNAL_START = 5,
        POTENTIAL_CONFLICT_DM_PC = 6
    }
}
