// Stands in for MobileAppTracking's holder of the event types (its name was obfuscated to E);
// lI, the one type the code uses, is the default one.
public class E
{
    public enum MeasureEventType
    {
        lI
    }
}
