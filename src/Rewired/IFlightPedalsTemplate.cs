/*
 * Declares a controller template that adds three read-only axes to the base template interface:
 * left pedal, right pedal and slide.
 */
namespace Rewired
{
    public interface IFlightPedalsTemplate : Rewired.IControllerTemplate
    {
        Rewired.IControllerTemplateAxis leftPedal
        {
            get;
        }
        Rewired.IControllerTemplateAxis rightPedal
        {
            get;
        }
        Rewired.IControllerTemplateAxis slide
        {
            get;
        }
    }
}
