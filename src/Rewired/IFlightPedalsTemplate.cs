namespace Rewired {

    /// <summary>
    /// A Pedals device template interface.
    /// Provides convenient access to elements through strongly-typed/named properties.
    /// </summary>
    public interface IFlightPedalsTemplate : IControllerTemplate {
        /// <summary>
        /// Each pedal and the slide is an axis, not a button.
        /// </summary>
        IControllerTemplateAxis leftPedal { get; }
        IControllerTemplateAxis rightPedal { get; }
        IControllerTemplateAxis slide { get; }
    }
}
