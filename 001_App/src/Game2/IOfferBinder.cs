namespace Game2
{
    public interface IOfferBinder
    {
    }
}
