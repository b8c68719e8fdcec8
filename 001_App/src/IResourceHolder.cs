public interface IResourceHolder
{
}
