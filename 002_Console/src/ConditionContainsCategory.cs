/// <summary>
/// Condition that returns true if the provided SpatialCollisionCategories
/// has a category matching any of the provided collision categories.
/// </summary>
public sealed class ConditionContainsCategory : LifeViewMonoBehaviour.ConditionContainsCategoryBase
{
}
