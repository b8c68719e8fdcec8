/*
 * Event context carrying one map region as its data.
 */
using α = object;
namespace TutorialSteps
{
  public class DataEvent : Core.Context
  {
    public Handlers.MapRegion data;
  }
}
