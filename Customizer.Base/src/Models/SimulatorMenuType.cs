namespace Customizer.Models
{
    /// <summary>
    /// Pages of the simulator.
    /// </summary>
    public enum SimulatorMenuType
    {
        Engine,
        Tier4,
        Throttle,
        Transducers
    }
}
