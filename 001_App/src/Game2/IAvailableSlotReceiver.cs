namespace Game2
{
    public interface IAvailableSlotReceiver
    {
    }
}
