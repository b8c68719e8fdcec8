namespace Features
{
    public interface IFeature
    {
    }
}
